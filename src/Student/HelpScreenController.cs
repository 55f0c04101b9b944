/*
 * Handles the help screen buttons: "?" toggles the help panel, the examples button prepares and
 * shows the Help component on the same object, and the site and store buttons open translated
 * addresses. Update keeps the back button disabled while that Help component is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.common;

namespace Assets.Student
{
    public class HelpScreenController : MonoBehaviour
    {
        public GameObject objHelpScreen;
        public Button btnBack;

        private void Update()
        {
            // Writes the button only when it disagrees with the rule, that is, when it is visible
            // and interactable or hidden and disabled.
            if (gameObject.GetComponent<Help>().isVisible == btnBack.interactable)
            {
                btnBack.interactable = !gameObject.GetComponent<Help>().isVisible;
            }
        }

        /*
		 * 
		 * Функция - обработчик для кнопки "?".
		 * 
		 */

        public void OnBtnHelp()
        {
            objHelpScreen.SetActive(!objHelpScreen.activeSelf);
        }

        /*
		 * 
		 * Функция - обработчик для кнопки "примеры".
		 * 
		 */

        public void OnHelpVideoShow()
        {
            gameObject.GetComponent<Help>().PrepareForShow();
            gameObject.GetComponent<Help>().isVisible = true;
        }

        const string _ADDRESS_SITE = "http://www.classroom-app.example/?lang=";
        const string _ADDRESS_APP_STORE_STUDENT = "https://itunes.apple.com/us/app/classroom-student/idAPP_ID_STUDENT?ls=1&mt=8";
        const string _ADDRESS_APP_STORE_TEACHER = "https://itunes.apple.com/us/app/classroom-teacher/idAPP_ID_TEACHER?ls=1&mt=8";

        const string _STR_RU = "ru";
        const string _STR_EN = "en";

        /*
		 * 
		 * Функция - обработчик для кнопки "сайт".
		 * 
		 */

        public void OnGoToSite()
        {
            // Appends ru for a Russian system language and en for any other, before Translate sees
            // the address.
            var adress = IsRussLang() ? _ADDRESS_SITE + _STR_RU : _ADDRESS_SITE + _STR_EN;
            Application.OpenURL(Translate.Instance.T(adress));
        }

        public static bool IsRussLang()
        {
            return Application.systemLanguage == SystemLanguage.Russian;
        }

        /*
		 * 
		 * Функция - обработчик для кнопки "AppStore".
		 * 
		 */

        public void OnGoToStore()
        {
            // A student build opens the teacher app's store page, and any other build opens the
            // student app's page.
            string adressAppStore = Teacher.scripts.presentation.IsStudent() ? _ADDRESS_APP_STORE_TEACHER : _ADDRESS_APP_STORE_STUDENT;
            Application.OpenURL(Translate.Instance.T(adressAppStore));
        }
    }
}
