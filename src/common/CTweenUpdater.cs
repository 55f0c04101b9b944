/*
 * Holds running tweens. Each UpdateTweens call advances every tween once and drops those that
 * report completion, building a fresh list instead of removing items in place.
 */
using UnityEngine;
using System.Collections;

namespace Assets.common
{
    public class CTweenUpdater
    {
        protected ArrayList m_tweens = new ArrayList();

        public void AddTween(CTween aTween)
        {
            m_tweens.Add(aTween);
        }

        public void StopAllTweens()
        {
            m_tweens.Clear();
        }

        public void UpdateTweens()
        {
            ArrayList activeTweens = new ArrayList();
			for (int i = 0; i < m_tweens.Count; i++)
            {
                CTween tween = (CTween)m_tweens[i];
                tween.Update();

                if (!tween.IsCompleted())
                {
                    activeTweens.Add(tween);
                }
            }

            m_tweens = activeTweens;
        }
    }
}
