/*
 * Opens the serialized _url through Application.OpenURL when the required Button on the same
 * object is clicked; the click listener is added once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.common
{
    [RequireComponent(typeof(Button))]
    public class BrowserBtn : MonoBehaviour
    {
        [SerializeField]
        private string _url;

        private void Awake()
        {
            var button = GetComponent<Button>();
            button.onClick.AddListener(OpenUrl);
        }

        public void OpenUrl()
        {
            Application.OpenURL(_url);
        }
    }
}
