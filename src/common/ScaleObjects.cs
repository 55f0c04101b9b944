/*
 * Applies a pinch scale and a one-finger pan, read from a TouchBase over the shared drawing area,
 * to each MonoBehaviour in m_objectsList. Update runs once per frame. It first advances the touch
 * tracker. It then rewrites each listed object's position and its GUITexture inset, and passes the
 * scale and delta to BaseTouch objects. SetNullScale resets the tracker, so the next Update puts
 * objects back in their unscaled layout.
 */
using UnityEngine;
using System.Collections;

namespace Assets.common {
    public class ScaleObjects
    {
        public TouchBase m_tb;
        /// <summary>
        /// The list is untyped, and any entry that is not a MonoBehaviour is skipped during
        /// scaling.
        /// </summary>
        public ArrayList  m_objectsList;
        public ScaleObjects()
        {
            m_objectsList = new ArrayList();
            m_tb = new TouchBase(new Rect(Assets.common.draw.DrawSizeShared.Instance.GetX(),
                                          Assets.common.draw.DrawSizeShared.Instance.GetY(),
                                          Assets.common.draw.DrawSizeShared.Instance.GetWidth(),
                                          Assets.common.draw.DrawSizeShared.Instance.GetHeight())
                                 );
        }

        void Start()
        {
        }

        public void Update()
        {
            // The tracker is updated before objects are moved, so they use this frame's scale and
            // delta.
            m_tb.Update();
            ScaleObjectsFromList();
            
        }
        public bool IsNormalSize()
        {
            // Anything below 1.01 counts as normal, so a pinched-in scale of 0.5 also returns
            // true.
            if (m_tb.GetTwoFingerScale()<1.01f)
            {
                return true;
            }
            return false;
        }
        public Vector3 GetOneFingerTouchDelta()
        {
            return m_tb.GetOneFingerTouchDelta();
        }
        public float GetTwoFingerScale()
        {
            return m_tb.GetTwoFingerScale();
        }
        public void SetNullScale()
        {
            // With scale 1 and a zero delta, the next Update moves objects to position (0,0) and
            // gives them the plain DrawSizeShared inset.
            m_tb.SetTwoFingerScale(1.0f);
            m_tb.SetOneFingerTouchDelta(new Vector3(0, 0));
        }
        private void ScaleObjectsFromList()
        {
            for(int i =0;m_objectsList.Count>i;++i)
            {
                // The pixel delta is divided by the screen size to give a viewport position. A 480
                // px pan on a 960 px wide screen gives x = 0.5, and z is kept.
                if (m_objectsList[i] is MonoBehaviour)
                {
                    ((MonoBehaviour)m_objectsList[i]).transform.position = new Vector3(GetOneFingerTouchDelta().x / Screen.width,
                                                                                 GetOneFingerTouchDelta().y / Screen.height,
                                                                                 ((MonoBehaviour)m_objectsList[i]).transform.position.z);
                    GUITexture guiFor_i = ((MonoBehaviour)m_objectsList[i]).GetComponent<GUITexture>();
                    if (guiFor_i != null)
                    {
                        // The inset grows about its centre. At scale 2 its origin moves left and
                        // up by half the width and height, and its size doubles.
                        guiFor_i.pixelInset = new Rect(
                                        Assets.common.draw.DrawSizeShared.Instance.GetX() - Assets.common.draw.DrawSizeShared.Instance.GetWidth() * (GetTwoFingerScale() - 1) / 2,
                                        Assets.common.draw.DrawSizeShared.Instance.GetY() - Assets.common.draw.DrawSizeShared.Instance.GetHeight() * (GetTwoFingerScale() - 1) / 2,
                                        Assets.common.draw.DrawSizeShared.Instance.GetWidth() * GetTwoFingerScale(),
                                        Assets.common.draw.DrawSizeShared.Instance.GetHeight() * GetTwoFingerScale()
                                    );
                    }
                    if (m_objectsList[i] is draw.BaseTouch)
                    {
                        ((draw.BaseTouch)m_objectsList[i]).SetSlideScaleAndDelta(GetTwoFingerScale(), GetOneFingerTouchDelta());
                    }

                }
            }

        }
    }
}
