// Stand-in for I2 Localization: a source of languages and translated terms. A source in the
// scene registers itself with LocalizationManager when it wakes; the game's files hold none.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	[Serializable]
	public class LanguageData
	{
		public string Name;
		public string Code;
	}

	/// <summary>
	/// A term and its translation per language, in the order of the source's languages.
	/// </summary>
	[Serializable]
	public class TermData
	{
		public string Term;
		public string[] Languages;
	}

	/// <summary>
	/// Languages and the translations of terms into them.
	/// </summary>
	public class LanguageSource : MonoBehaviour
	{
		public List<LanguageData> mLanguages = new List<LanguageData>();
		public List<TermData> mTerms = new List<TermData>();

		private void Awake()
		{
			LocalizationManager.AddSource(this);
		}

		/// <summary>
		/// Languages match when their names agree without the region part, ignoring case:
		/// "English (Canada)" is the same language as "English".
		/// </summary>
		public static bool AreTheSameLanguage(string Language1, string Language2)
		{
			return string.Equals(GetCodelessLanguageName(Language1), GetCodelessLanguageName(Language2), StringComparison.OrdinalIgnoreCase);
		}

		private static string GetCodelessLanguageName(string language)
		{
			int index = language.IndexOfAny(new char[] { '(', '[', '/', '\\' });
			return index < 0 ? language.Trim() : language.Substring(0, index).Trim();
		}

		/// <summary>
		/// The language of the source named language: exactly, else the same language in another
		/// region; null when it has neither.
		/// </summary>
		internal LanguageData FindLanguage(string language)
		{
			LanguageData data = mLanguages.Find(l => string.Equals(l.Name, language, StringComparison.OrdinalIgnoreCase));
			return data ?? mLanguages.Find(l => AreTheSameLanguage(l.Name, language));
		}

		/// <summary>
		/// The term's non-empty translation into language, or null.
		/// </summary>
		internal string GetTranslation(string term, string language)
		{
			int index = mLanguages.FindIndex(l => l.Name == language);
			TermData data = mTerms.Find(t => t.Term == term);
			if (index < 0 || data == null || data.Languages == null || index >= data.Languages.Length || string.IsNullOrEmpty(data.Languages[index]))
			{
				return null;
			}
			return data.Languages[index];
		}
	}
}
