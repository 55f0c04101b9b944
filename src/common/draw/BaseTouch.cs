/*
 * A component that holds a slide's scale and offset, set together by SetSlideScaleAndDelta and
 * read through its public fields; it has no behaviour of its own.
 */
using UnityEngine;

namespace Assets.common.draw
{
    public class BaseTouch : MonoBehaviour
    {
        public float m_slideScale = 1;
        public Vector3 m_slideDelta = new Vector3(0, 0);

        public void SetSlideScaleAndDelta(float aSlideScale, Vector3 aSlideDelta)
        {
            m_slideScale = aSlideScale;
            m_slideDelta = aSlideDelta;
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
