/*
 * A lazily created singleton that looks up localized text through SmartLocalization's
 * LanguageManager. Each lookup first checks whether the loaded level has changed. If it has, it
 * switches to the supported system language, or to the default when there is none or it is
 * unsupported. Reset forces that check to run again. Missing or empty translations fall back to
 * the key itself.
 */
using UnityEngine;
using SmartLocalization;

namespace Assets.common {
    internal class Translate {
        private static Translate m_instance;
        private string m_lastLoadedLevelName = string.Empty;

        private string res;

        public Translate()
        {
        }

        public static Translate Instance {
            get {
                if (m_instance == null) {
                    m_instance = new Translate ();
                    m_instance.CheckCurrentLanguage ();
                }

                return m_instance;
            }
        }

        public void Reset () {
            m_lastLoadedLevelName = string.Empty;
        }

        private void CheckCurrentLanguage () {
            // Compares by level name, so reloading the same level does not apply the language
            // again; Reset clears the stored name to force it.
            if (Application.loadedLevelName == m_lastLoadedLevelName) {
                return;
            }

            m_lastLoadedLevelName = Application.loadedLevelName;

            SmartCultureInfo sSCI = LanguageManager.Instance.GetSupportedSystemLanguage ();
            if (sSCI != null) {
                LanguageManager.Instance.ChangeLanguage (sSCI);
                if (!LanguageManager.Instance.IsLanguageSupported (sSCI)) {
                    LanguageManager.Instance.ChangeLanguage (LanguageManager.Instance.defaultLanguage);
                }
            } else { 
                LanguageManager.Instance.ChangeLanguage (LanguageManager.Instance.defaultLanguage);
            }
        }

        public string T (string aText) {
            CheckCurrentLanguage ();
            res = LanguageManager.Instance.GetTextValue(aText);
            // For example, a key with no entry comes back unchanged.
            if (res == null || res == string.Empty)
            {
                res = aText;
            }
            return res;
        }
    }

}
