/*
 * While enabled, this moves its object to the last sibling position so it draws above its
 * siblings, and it turns off mouse simulation from touches; disabling sets simulation back to
 * true.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.common
{
    public class BringToFront : MonoBehaviour
    {
        private void OnEnable()
        {
            Input.simulateMouseWithTouches = false;
            transform.SetAsLastSibling();
        }

        private void OnDisable()
        {
            Input.simulateMouseWithTouches = true;
        }
    }
}
