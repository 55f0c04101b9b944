/*
 * Cross-fades textures in immediate-mode GUI. When the texture passed in changes, the previous one
 * is drawn underneath while the new one's alpha rises from 0 to 1 over the change time, one second
 * by default.
 */
using UnityEngine;

namespace Assets.common {
    public class TextureContainer
    {
        private Texture2D m_currTexture;
        private Texture2D m_oldTexture;
        private float m_startTime;
        private float m_changeTextureTime = 1;

        public TextureContainer()
        {
        }

        public void DrawTexture(Rect aRect, Texture2D aTexture)
        {
            DrawTexture(aRect, aTexture, m_changeTextureTime);
        }

        public void DrawTexture(Rect aRect, Texture2D aTexture, float aChangeTextureTime)
        {
            if (m_currTexture != aTexture)
            {
                m_oldTexture = m_currTexture;
                m_currTexture = aTexture;
                m_startTime = Time.time;
            }

            var color = GUI.color;
            if (Time.time < m_startTime + aChangeTextureTime)
            {
                if (m_oldTexture != null)
                {
                    GUI.DrawTexture(aRect, m_oldTexture);
                }
                // For example, 0.25 s into a 1 s change gives alpha 0.25.
                color.a = (Time.time - m_startTime) / aChangeTextureTime;
                GUI.color = color;
            }

            GUI.DrawTexture(aRect, aTexture);
            // GUI.color is global, so alpha is set to 1 for the GUI drawing that follows.
            color.a = 1;
            GUI.color = color;
        }
    }

}
