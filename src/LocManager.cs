using System;
using UnityEngine;

public class LocManager : Singleton<LocManager>
{
	[Serializable]
	public class FontSet
	{
		public UIFont title;
		public UIFont header;
		public UIFont general;
		public UIFont button;
		public UIFont name;
		public UIFont numbers;
	}

	[Serializable]
	public class LanguageFontData
	{
		public string languageName;
		public FontSet fontOverrides;
	}

	public FontSet fontReferences;
	public LanguageFontData[] fontMap;

	public static Action LanguageChanged;

	FontSet m_fontDefaults = new FontSet();

	public bool IsCurrentLanguage (string languageName) {
		return I2.Loc.LanguageSource.AreTheSameLanguage(I2.Loc.LocalizationManager.CurrentLanguage, languageName);
	}

	/// <summary>
	/// Sets the current language and changes the UI fonts if needed.
	/// </summary>
	/// <param name="languageName">Language name.</param>
	public void SetLanguage (string languageName) {
		string oldLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
		I2.Loc.LocalizationManager.CurrentLanguage = languageName;
		// Comparing after assignment means fonts and listeners are updated only when the language
		// really changed.
		if (I2.Loc.LocalizationManager.CurrentLanguage != oldLanguage) {
			SetUpLanguageFonts();
			if (LanguageChanged != null)
				LanguageChanged();
		}
	}

	void InitFont (UIFont fontRef, ref UIFont fontDefault) {
		// Records the replacement each font reference had at startup, so OnDestroy can restore it
		// and languages without an override can fall back to it.
		fontDefault = fontRef.replacement;
	}

	protected override void Awake () {
		base.Awake();

		InitFont(fontReferences.title, ref m_fontDefaults.title);
		InitFont(fontReferences.header, ref m_fontDefaults.header);
		InitFont(fontReferences.general, ref m_fontDefaults.general);
		InitFont(fontReferences.button, ref m_fontDefaults.button);
		InitFont(fontReferences.name, ref m_fontDefaults.name);
		InitFont(fontReferences.numbers, ref m_fontDefaults.numbers);
	}

	void Start () {
		SetUpLanguageFonts();
	}

	/// <summary>
	/// Replacements are set on shared font assets, so they are put back here rather than left set
	/// to the last language.
	/// </summary>
	protected override void OnDestroy () {
		base.OnDestroy();

		fontReferences.title.replacement = m_fontDefaults.title;
		fontReferences.header.replacement = m_fontDefaults.header;
		fontReferences.general.replacement = m_fontDefaults.general;
		fontReferences.button.replacement = m_fontDefaults.button;
		fontReferences.name.replacement = m_fontDefaults.name;
		fontReferences.numbers.replacement = m_fontDefaults.numbers;
	}

	/// <summary>
	/// Looks in the set of overrides equivalent/similar to the current language and sets up the UI fonts
	/// according to the overrides.
	/// </summary>
	void SetUpLanguageFonts () {
		string currentLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
		// An exact name match, ignoring case, is preferred; the similar-language search runs only
		// when there is none.
		var data = Array.Find(fontMap,
			elem => string.Equals(elem.languageName, currentLanguage, StringComparison.OrdinalIgnoreCase));
		if (data == null) {
			// If we cannot find the exact same language, accept languages which are equivalent/similar. The first
			// match in the list is returned.
			data = Array.Find(fontMap,
				elem => I2.Loc.LanguageSource.AreTheSameLanguage(elem.languageName, currentLanguage));
		}
		// When no entry matches, the current replacements are left unchanged rather than reset to
		// defaults.
		if (data != null) {
			// A missing override in the set falls back to the startup default for that slot.
			fontReferences.title.replacement = (bool)data.fontOverrides.title ? data.fontOverrides.title : m_fontDefaults.title;
			fontReferences.header.replacement = (bool)data.fontOverrides.header ? data.fontOverrides.header : m_fontDefaults.header;
			fontReferences.general.replacement = (bool)data.fontOverrides.general ? data.fontOverrides.general : m_fontDefaults.general;
			fontReferences.button.replacement = (bool)data.fontOverrides.button ? data.fontOverrides.button : m_fontDefaults.button;
			fontReferences.name.replacement = (bool)data.fontOverrides.name ? data.fontOverrides.name : m_fontDefaults.name;
			fontReferences.numbers.replacement = (bool)data.fontOverrides.numbers ? data.fontOverrides.numbers : m_fontDefaults.numbers;
		}
	}
}
