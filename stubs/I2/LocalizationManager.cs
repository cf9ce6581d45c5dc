// Stand-in for I2 Localization: the current language and term translation over the sources.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// Holds the current language (kept in PlayerPrefs) and translates terms with the sources.
	/// </summary>
	public static class LocalizationManager
	{
		private const string LanguageKey = "I2 Language";

		public static List<LanguageSource> Sources = new List<LanguageSource>();

		private static string s_language;
		private static string s_code;

		/// <summary>
		/// Names the current language. With sources, a language none of them has is refused and a
		/// regional variant resolves to the one they have.
		/// </summary>
		public static string CurrentLanguage
		{
			get
			{
				EnsureLanguage();
				return s_language;
			}
			set
			{
				if (SetLanguage(value))
				{
					PlayerPrefs.SetString(LanguageKey, s_language);
				}
			}
		}

		/// <summary>
		/// ISO code of the current language, such as "en".
		/// </summary>
		public static string CurrentLanguageCode
		{
			get
			{
				EnsureLanguage();
				return s_code;
			}
		}

		/// <summary>
		/// The term in the current language; a term without a translation comes back as given.
		/// </summary>
		public static string GetTermTranslation(string Term)
		{
			string language = CurrentLanguage;
			foreach (LanguageSource source in Sources)
			{
				string translation = source.GetTranslation(Term, language);
				if (translation != null)
				{
					return translation;
				}
			}
			return Term;
		}

		/// <summary>
		/// Adds a source; the first one of a scene (the others gone) has the language chosen again
		/// from the languages it holds.
		/// </summary>
		public static void AddSource(LanguageSource source)
		{
			Sources.RemoveAll(s => !s);
			if (Sources.Count == 0)
			{
				s_language = null;
			}
			Sources.Add(source);
		}

		/// <summary>
		/// The first use takes the language stored by an earlier run, else the device's
		/// (Application.systemLanguage), else the first language of the sources, else English.
		/// </summary>
		private static void EnsureLanguage()
		{
			if (s_language == null && !SetLanguage(PlayerPrefs.GetString(LanguageKey, null)) && !SetLanguage(Application.systemLanguage.ToString())
				&& !(Sources.Count > 0 && Sources[0].mLanguages.Count > 0 && SetLanguage(Sources[0].mLanguages[0].Name)))
			{
				s_language = "English";
				s_code = "en";
			}
		}

		private static bool SetLanguage(string language)
		{
			if (string.IsNullOrEmpty(language))
			{
				return false;
			}
			string code = null;
			if (Sources.Count > 0)
			{
				LanguageData data = null;
				foreach (LanguageSource source in Sources)
				{
					data = data ?? source.FindLanguage(language);
				}
				if (data == null)
				{
					return false;
				}
				language = data.Name;
				code = data.Code;
			}
			s_language = language;
			s_code = code ?? CodeOf(language);
			return true;
		}

		/// <summary>
		/// ISO 639-1 code of a language name, from its part before any region.
		/// </summary>
		private static string CodeOf(string language)
		{
			foreach (KeyValuePair<string, string> pair in s_codes)
			{
				if (LanguageSource.AreTheSameLanguage(pair.Key, language))
				{
					return pair.Value;
				}
			}
			return "";
		}

		private static readonly Dictionary<string, string> s_codes = new Dictionary<string, string>
		{
			{ "English", "en" }, { "French", "fr" }, { "German", "de" }, { "Spanish", "es" },
			{ "Italian", "it" }, { "Portuguese", "pt" }, { "Dutch", "nl" }, { "Russian", "ru" },
			{ "Polish", "pl" }, { "Turkish", "tr" }, { "Swedish", "sv" }, { "Danish", "da" },
			{ "Norwegian", "no" }, { "Finnish", "fi" }, { "Japanese", "ja" }, { "Korean", "ko" },
			{ "Chinese", "zh" }, { "Arabic", "ar" }, { "Thai", "th" }, { "Indonesian", "id" },
			{ "Vietnamese", "vi" }, { "Czech", "cs" }, { "Hungarian", "hu" }, { "Greek", "el" }
		};
	}
}
