// Stand-in for the Smart Localization plugin (LanguageManager, SmartCultureInfo). No language data is in the project,
// so no language is supported, no text value is ever found and the callers (common/Translate.cs) show their keys.
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
	}

	public class LanguageManager
	{
		static LanguageManager s_instance;
		public static LanguageManager Instance => s_instance ?? (s_instance = new LanguageManager());

		public string defaultLanguage = "en";
		string m_loadedLanguage;

		/// <summary>The culture of the system language when data for it exists: none does.</summary>
		public SmartCultureInfo GetSupportedSystemLanguage() => null;

		public bool IsLanguageSupported(SmartCultureInfo cultureInfo) => false;

		public void ChangeLanguage(SmartCultureInfo cultureInfo) => ChangeLanguage(cultureInfo?.languageCode);

		/// <summary>Without the language's data there is nothing to load (and it says so once).</summary>
		public void ChangeLanguage(string languageCode)
		{
			if (languageCode == m_loadedLanguage)
				return;
			m_loadedLanguage = languageCode;
			Debug.LogWarning("SmartLocalization: no language data for \"" + languageCode + "\"");
		}

		public string GetTextValue(string key) => null;
	}
}
