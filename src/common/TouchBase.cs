/*
 * Turns touch input inside a screen rectangle into a pan offset and a zoom scale for a drawing
 * area. Its owner calls Update each frame, which reads one or two touches. With two, the change in
 * finger distance scales the zoom; with one, mouse-button drag events move the offset, divided by
 * the scale. Afterwards the scale is clamped to 1–3 and the offset is limited so the zoomed
 * content cannot move past the edges of DrawSizeShared's area. The offset getter returns the
 * stored value multiplied by the scale.
 */
using Assets.common.draw;
using UnityEngine;
using UnityEngine.Events;


namespace Assets.common {
    public class TouchBase
    {
        private float m_scale;
        private Vector3 m_delta;
        private Touch m_myTouch;
        private Touch m_myTouch2;
        private float m_distanceOld;
        private float m_distance;

        private float m_minScale;
        private float m_maxScale;

        public bool m_draggedNow;
        private Vector3 m_lastMousePos = new Vector3(0, 0);
        private Rect m_activeRect;


        public TouchBase(Rect aActiveRect)
        {
            m_activeRect = aActiveRect;
            m_scale = 1f;
            m_minScale = 1f;
            m_maxScale = 3f;
            m_delta = new Vector3(0, 0);
            m_distance = 0;
        }

        public void Update()
        {
            // No touches, or three or more, leave the state unchanged.
            if (Input.touchCount < 1 || Input.touchCount > 2)
            {
                return;
            }

            m_myTouch = Input.GetTouch(0);
            // Every touch in use must lie inside the rectangle. One outside skips the whole frame,
            // including the clamps.
            if (!IsInsideActiveRect((Vector3)m_myTouch.position))
                return;

            if (Input.touchCount > 1)
            {
                m_myTouch2 = Input.GetTouch(1);
                if (!IsInsideActiveRect((Vector3)m_myTouch2.position))
                    return;

                if ((m_myTouch.phase == TouchPhase.Moved || m_myTouch.phase == TouchPhase.Stationary) &&
                    (m_myTouch2.phase == TouchPhase.Moved || m_myTouch2.phase == TouchPhase.Stationary))
                {

                    // m_distance holds the previous distance, and 0 means there is none yet, so
                    // the first frame of a pinch only records a distance. For example, fingers
                    // going from 200 to 300 pixels apart turn scale 1 into 1.5.
                    m_distanceOld = m_distance;
                    m_distance = Vector2.Distance(m_myTouch.position, m_myTouch2.position);
                    if (m_distanceOld != 0)
                    {
                        m_scale = m_scale * m_distance / m_distanceOld;
                    }
                }
                else
                {
                    // The reset makes a new pinch start fresh instead of comparing against an old
                    // spread.
                    m_distance = 0;
                }
            }
            else
            {
                // Reads the mouse API, which Unity by default also drives from the first touch.
                var mousePos = Input.mousePosition;

                if (Input.GetMouseButtonDown(0))
                {
                    m_draggedNow = true;
                    m_lastMousePos = mousePos;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    m_draggedNow = false;
                }

                if (m_draggedNow)
                {
                    // Dividing by the scale stores the offset in unzoomed units;
                    // GetOneFingerTouchDelta multiplies it back.
                    m_delta += (mousePos - m_lastMousePos) / m_scale;
                    m_lastMousePos = mousePos;
                }
            }

            if (m_scale > m_maxScale)
            {
                m_scale = m_maxScale;
            }
            else if (m_scale < m_minScale)
            {
                m_scale = m_minScale;
            }

            // At scale s the content overhangs width*(s-1)/2 on each side, and the scaled offset
            // is kept within that. For example, width 800 at scale 2 limits stored delta.x to
            // ±200. At scale 1 the offset is forced to 0.
            if (DrawSizeShared.Instance.GetWidth() * (m_scale - 1) / 2 < m_delta.x * m_scale)
            {
                m_delta.x = DrawSizeShared.Instance.GetWidth() * (m_scale - 1) / 2 / m_scale;
            }
            else if (-DrawSizeShared.Instance.GetWidth() * (m_scale - 1) / 2 > m_delta.x * m_scale)
            {
                m_delta.x = -DrawSizeShared.Instance.GetWidth() * (m_scale - 1) / 2 / (m_scale);
            }

            if (DrawSizeShared.Instance.GetHeight() * (m_scale - 1) / 2 < m_delta.y * m_scale)
            {
                m_delta.y = DrawSizeShared.Instance.GetHeight() * (m_scale - 1) / 2 / m_scale;
            }
            else if (-DrawSizeShared.Instance.GetHeight() * (m_scale - 1) / 2 > m_delta.y * m_scale)
            {
                m_delta.y = -DrawSizeShared.Instance.GetHeight() * (m_scale - 1) / 2 / (m_scale);
            }

        }

        private bool IsInsideActiveRect(Vector3 aCoord)
        {
            // Touch y counts from the bottom of the screen and the rectangle from the top, so y is
            // flipped. Points exactly on an edge count as outside.
            float yCoord = Screen.height - aCoord.y;

            if (yCoord > m_activeRect.y && yCoord < m_activeRect.y + m_activeRect.height &&
                aCoord.x > m_activeRect.x && aCoord.x < m_activeRect.x + m_activeRect.width)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Takes unzoomed units, unlike the getter, which returns scaled ones.
        /// </summary>
        public void SetOneFingerTouchDelta(Vector3 aDelta)
        {
            m_delta = aDelta;
        }

        public Vector3 GetOneFingerTouchDelta()
        {
            return m_delta * m_scale;
        }

        /// <summary>
        /// Not clamped until the next Update that gets past the touch checks.
        /// </summary>
        public void SetTwoFingerScale(float aScale)
        {
            m_scale = aScale;
        }

        public float GetTwoFingerScale()
        {
            return m_scale;
        }
    }
}
