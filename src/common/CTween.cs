/*
 * Animates the position and size of a shared RectRef from a start rect to an end rect over a fixed
 * time, using Time.time whenever its owner calls Update. SetTween takes copies of both rects and
 * keeps aStart as the object it writes into each step. PlayBack replays the same span in reverse.
 * At the end, motion stops, the TweenCompleted callback fires, and IsCompleted then returns true.
 */
using System;
using UnityEngine;

namespace Assets.common {
    public class CTween
    {
        private Rect m_startPos;
        private Rect m_endPos;
        private RectRef m_movingPos;
        private float m_startTime;
        private float m_totalTime;
        private bool m_movingNow;
        private bool m_backPlay;

        public Action<CTween> TweenCompleted;
        private bool m_completed;

        public CTween()
        {
        }

        public void SetTween(RectRef aStart, RectRef aEnd, float aTotalTime)
        {
            m_startTime = Time.time;
            m_totalTime = aTotalTime;
            // A copy is needed because aStart is the object being moved; without it, the start
            // point would drift every frame.
            m_startPos = new Rect(aStart.rect);
            m_movingPos = aStart;
            m_endPos = new Rect(aEnd.rect);
            m_movingNow = true;
            m_completed = false;
            m_backPlay = false;
        }

        /// <summary>
        /// Reuses the rects from the last SetTween. Call SetTween first, since before that the
        /// target is null.
        /// </summary>
        public void PlayBack()
        {
            m_startTime = Time.time;
            m_movingNow = true;
            m_completed = false;
            m_backPlay = true;
        }

        public bool IsCompleted()
        {
            return m_completed;
        }

        public void Update()
        {
            if (!m_movingNow)
                return;

            // Elapsed time divided by total time, clamped to 1. For example, 0.5 s into a 2 s
            // tween gives 0.25.
            float phase = (Time.time - m_startTime) / m_totalTime;
            if (phase > 1f)
            {
                phase = 1f;
            }

            Vector2 start = new Vector2(m_startPos.x, m_startPos.y);
            Vector2 end = new Vector2(m_endPos.x, m_endPos.y);

            Vector2 startSize = new Vector2(m_startPos.width, m_startPos.height);
            Vector2 endSize = new Vector2(m_endPos.width, m_endPos.height);

            Vector2 p = Vector2.Lerp(start, end, phase);
            Vector2 s = Vector2.Lerp(startSize, endSize, phase);

            if (m_backPlay)
            {
                p = Vector2.Lerp(end, start, phase);
                s = Vector2.Lerp(endSize, startSize, phase);
            }

            m_movingPos.rect.x = p.x;
            m_movingPos.rect.y = p.y;

            m_movingPos.rect.width = s.x;
            m_movingPos.rect.height = s.y;

            // Scale is relative to the start size, so in reverse play it begins at end/start and
            // returns to 1.
            m_movingPos.scale.x = m_movingPos.rect.width / m_startPos.width;
            m_movingPos.scale.y = m_movingPos.rect.height / m_startPos.height;

            // Exact equality holds because of the clamp above.
            if (phase == 1f)
            {
                m_movingNow = false;
                OnTweenCompleted();
            }
        }

        private void OnTweenCompleted()
        {
            if (TweenCompleted != null )
            {
                TweenCompleted(this);
            }
            m_completed = true;
        }
    }

}
