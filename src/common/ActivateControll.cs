/*
 * Applies configured changes to other objects whenever this component is enabled or disabled: each
 * entry's onEnable state is applied on enable and its onDisable state on disable. A state can
 * switch the target on or off, overwrite chosen local position axes, set a UI Text string and set
 * an Image sprite. With isNeedHide set, enabling also starts a timed coroutine that deactivates
 * this object after timeToHide seconds. That deactivation runs OnDisable, which stops pending
 * coroutines and applies the onDisable states.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.common
{
    [AddComponentMenu("MyScripts/ActivateControll")]
    public class ActivateControll : MonoBehaviour
    {
        [HideInInspector]
        public bool isNeedHide;
        [HideInInspector]
        public float timeToHide;
        /// <summary>
        /// Entries are applied in array order, so a later entry that targets the same object
        /// overrides an earlier one.
        /// </summary>
        public ObjToChange[] objectsToChange;

        [System.Serializable]
        public struct Active
        {
            public bool isNeedChange;
            public bool isActive;
        }

        [System.Serializable]
        public struct Img
        {
            public bool isNeedChange;
            public Sprite sprite;
        }

        [System.Serializable]
        public struct ObjToChange
        {
            public GameObject gameObject;
            public State onEnable;
            public State onDisable;
        }

        [System.Serializable]
        public struct Pos
        {
            /// <summary>
            /// Only flagged axes are overwritten; unflagged axes keep the target's current local
            /// position.
            /// </summary>
            public bool isX;
            public bool isY;
            public bool isZ;
            public Vector3 position;
        }

        [System.Serializable]
        public struct State
        {
            public Active activeToChange;
            public Pos posToChange;
            public Txt textToChange;
            public Img imageToChange;
        }

        [System.Serializable]
        public struct Txt
        {
            public bool isNeedChange;
            public string text;
        }

        private void OnEnable()
        {
            ChangeState(true);

            if (isNeedHide)
            {
                // WaitForSeconds uses scaled game time, and the SetActive(false) at the end
                // triggers OnDisable below.
                StartCoroutine(WaitAndDo(timeToHide, delegate () {
                    gameObject.SetActive(false);
                }));
            }
        }

        private void OnDisable()
        {
            // Cancels an auto-hide that has not fired yet before the disable states are applied.
            StopAllCoroutines();
            ChangeState(false);
        }

        public void ChangeActive()
        {
            // Toggling activity runs OnEnable or OnDisable, so each toggle also applies the
            // matching states.
            gameObject.SetActive(!gameObject.activeSelf);
        }

        IEnumerator WaitAndDo(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }

        private void ChangeState(bool isEnable)
        {
            foreach (ObjToChange obj in objectsToChange)
            {
                // The same entry carries both states, and the enable flag picks which one is
                // applied.
                State state = isEnable ? obj.onEnable : obj.onDisable;
                // The on/off change is applied only when a target object is assigned.
                if (state.activeToChange.isNeedChange && obj.gameObject)
                {
                    obj.gameObject.SetActive(state.activeToChange.isActive);
                }

                // Example: with isX only, position (5,0,0) and a current local position of
                // (1,2,3), the result is (5,2,3).
                if (state.posToChange.isX || state.posToChange.isY || state.posToChange.isZ)
                {
                    var currentPos = obj.gameObject.transform.localPosition;

                    Vector3 pos = new Vector3(
                        state.posToChange.isX ? state.posToChange.position.x : currentPos.x,
                        state.posToChange.isY ? state.posToChange.position.y : currentPos.y,
                        state.posToChange.isZ ? state.posToChange.position.z : currentPos.z
                    );

                    obj.gameObject.transform.localPosition = pos;
                }

                if (state.textToChange.isNeedChange)
                {
                    obj.gameObject.GetComponent<Text>().text = state.textToChange.text;
                }

                if (state.imageToChange.isNeedChange)
                {
                    obj.gameObject.GetComponent<Image>().sprite = state.imageToChange.sprite;
                }
            }
        }
    }
}
