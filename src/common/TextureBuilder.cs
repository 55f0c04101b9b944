/*
 * Holds a queue of encoded images and, on calls to Update, decodes the oldest one into a Texture2D
 * and assigns it to that entry's object. Decoding is paced by a call counter, and only one image
 * is handled per step. Outside teacher mode, one image is decoded on every call.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.common;
using Assets.Teacher.scripts;

namespace Assets.common
{
    public class TextureBuilder
    {
        static TextureBuilder instance = null;

        private int m_updateCnt;

        private List<TextureBuilderData> m_texturesData = new List<TextureBuilderData>();

		/// <summary>
		/// Number of Update calls before the next decode; reset to 2 after each decode step.
		/// </summary>
		private int m_waitFrames = 2;

        public TextureBuilder()
        {

        }
		
		public static TextureBuilder Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new TextureBuilder();
				}
				
				return instance;
			}
		}

        public void AddTexturesData(TextureBuilderData aTextureData)
        {
            m_texturesData.Add(aTextureData);
        }

        public void Reset() {
            m_texturesData.Clear();
        }

        /// <summary>
        /// The next image is decoded on the 101st Update call, after which pacing returns to one
        /// image every six calls.
        /// </summary>
        public void IcnreaseWaitInterval()
        {
            m_updateCnt = 0;
            m_waitFrames = 100; // wait ~1.7 sec, while loading booksList
        }

        public void Update()
        {
			// With m_waitFrames 2, the counter runs 0 to 5 before wrapping, so a decode happens
			// once every six calls.
			if( m_updateCnt >= m_waitFrames + 4)
				m_updateCnt = 0;


			if (!Assets.Teacher.scripts.presentation.IsTeacher()) {
				m_updateCnt = m_waitFrames; // first start
			}


            if (m_updateCnt == m_waitFrames)
            {
				m_waitFrames = 2;
				if(m_texturesData.Count > 0)
                {
                    Texture2D texture = new Texture2D(m_texturesData[0].width, m_texturesData[0].height);
                    texture.LoadImage(m_texturesData[0].textureData);
                    m_texturesData[0].objForSetTexture.texture = texture;
                    
                    m_texturesData.RemoveAt(0);
                }
            }

            m_updateCnt++;
        }

        /// <summary>
        /// Only entries still queued count; decoded entries have been removed.
        /// </summary>
        public bool HasLoadingTextureFor(ushort aSlideNumber)
        {
            for (int i = 0; i < m_texturesData.Count; i++) {
                if (m_texturesData[i].slideNum == aSlideNumber)
                    return true;
            }

            return false;
        }
    }
}
