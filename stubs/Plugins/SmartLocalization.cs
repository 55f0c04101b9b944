// Stand-in for the Smart Localization plugin (LanguageManager, SmartCultureInfo). No language data is in the project,
// so no text value is ever found and the callers (common/Translate.cs) show their keys.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
		public string englishName;
		public string nativeName;

		public SmartCultureInfo(string languageCode, string englishName, string nativeName)
		{
			this.languageCode = languageCode;
			this.englishName = englishName;
			this.nativeName = nativeName;
		}
	}

	public class LanguageManager
	{
		static LanguageManager s_instance;
		public static LanguageManager Instance => s_instance ?? (s_instance = new LanguageManager());

		public string defaultLanguage = "en";
		/// <summary>The languages that have data; none is in the project.</summary>
		readonly List<SmartCultureInfo> m_available = new List<SmartCultureInfo>();
		readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();
		string m_loadedLanguage;

		/// <summary>The culture of the system language when data for it exists, else null.</summary>
		public SmartCultureInfo GetSupportedSystemLanguage()
		{
			string code = SystemLanguageCode(Application.systemLanguage);
			return m_available.Find(c => c.languageCode == code);
		}

		public bool IsLanguageSupported(SmartCultureInfo cultureInfo) => cultureInfo != null && IsLanguageSupported(cultureInfo.languageCode);
		public bool IsLanguageSupported(string languageCode) => m_available.Exists(c => c.languageCode == languageCode);

		public void ChangeLanguage(SmartCultureInfo cultureInfo) => ChangeLanguage(cultureInfo?.languageCode);

		/// <summary>Loads the texts of the language; without its data the table stays empty (and says so once).</summary>
		public void ChangeLanguage(string languageCode)
		{
			if (languageCode == m_loadedLanguage)
				return;
			m_loadedLanguage = languageCode;
			m_texts.Clear();
			if (!IsLanguageSupported(languageCode))
				Debug.LogWarning("SmartLocalization: no language data for \"" + languageCode + "\"");
		}

		public string GetTextValue(string key) => key != null && m_texts.TryGetValue(key, out string value) ? value : null;

		static string SystemLanguageCode(SystemLanguage language)
		{
			foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
				if (c.EnglishName == language.ToString())
					return c.TwoLetterISOLanguageName;
			return "en";
		}
	}
}
