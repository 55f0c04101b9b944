/*
 * Reads a sticker packet and turns it into the values the board needs. Analyse reads the id, three
 * flags, the text, the author, three position floats and four colour floats. The getters return
 * these values one by one or combined into a Unity Color and Vector3. GetStackerInfo packs them
 * all into a BaseSticker.StickerInfo.
 */
using UnityEngine;


 namespace Assets.Server
{
     
    public class StickerIn : PacketIn
    {
        private string m_stickerID;
        private bool m_isStudent;
        private bool m_isEdited;
        private bool m_isOverlapping;
        private string m_text = string.Empty;
        private float m_colorR, m_colorG, m_colorB, m_colorA;
        private float m_positionX, m_positionY, m_positionZ;
        private string m_author = string.Empty;
        private int m_isShowOnProjector;

        public StickerIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        /// <summary>
        /// Each failed read returns false at once, leaving later fields at their defaults;
        /// EndOfData decides the result after the last colour float.
        /// </summary>
        public override bool Analyse()
        {
            if (!data.ReadUnicode(ref m_stickerID)) return false;
            if (!data.Read(ref m_isStudent)) return false;
            if (!data.Read(ref m_isEdited)) return false;
            if (!data.Read(ref m_isOverlapping)) return false;
            if (!data.ReadUnicode(ref m_text)) return false;
            if (!data.ReadUnicode(ref m_author)) return false;
            
            // The position floats come before the colour floats on the wire, although the colour
            // fields are declared first.
            if (!data.Read(ref m_positionX)) return false;
            if (!data.Read(ref m_positionY)) return false;
            if (!data.Read(ref m_positionZ)) return false;
            

            if (!data.Read(ref m_colorR)) return false;
            if (!data.Read(ref m_colorG)) return false;
            if (!data.Read(ref m_colorB)) return false;
            if (!data.Read(ref m_colorA)) return false;
            return EndOfData();
        }

        public bool IsStudent()
        {
            return m_isStudent;
        }

        public bool IsEdited()
        {
            return m_isEdited;
        }

        public bool IsOverlapping()
        {
            return m_isOverlapping;
        }

        public string GetText()
        {
            return m_text;
        }

        public float GetColorR()
        {
            return m_colorR;
        }
        public float GetColorG()
        {
            return m_colorG;
        }
        public float GetColorB()
        {
            return m_colorB;
        }
        public float GetColorA()
        {
            return m_colorA;
        }
        /// <summary>
        /// The components go into the Color as read, with no range checks.
        /// </summary>
        public Color GetColor()
        {
            return new Color(m_colorR, m_colorG, m_colorB, m_colorA);
        }

        public float GetPositionX()
        {
            return m_positionX;
        }

        public float GetPositionY()
        {
            return m_positionY;
        }

        public float GetPositionZ()
        {
            return m_positionZ;
        }

        public Vector3 GetPosition()
        {
            return new Vector3(m_positionX, m_positionY, m_positionZ);
        }

        public string GetAuthor()
        {
            return m_author;
        }

        public string GetStickerID()
        {
            return m_stickerID;
        }

        public bool IsShowOnProjector()
        {
            return m_isShowOnProjector > 0;
        }

        /// <summary>
        /// Copies the parsed fields into a new StickerInfo; the values are the same whether taken
        /// from the fields directly or through the getters.
        /// </summary>
        public Assets.common.BaseSticker.StickerInfo GetStackerInfo()
        {
            Assets.common.BaseSticker.StickerInfo createSticker = new Assets.common.BaseSticker.StickerInfo()
            {
                stickerId = this.m_stickerID,
                isStudent = this.m_isStudent,
                isEdited = this.m_isEdited,
                isOverlapping = this.IsOverlapping(),
                text = this.GetText(),
                author = this.GetAuthor(),
                pos = new Vector3(this.m_positionX, this.m_positionY, this.m_positionZ),
                color = this.GetColor()
            };
            return createSticker;
        }

    }
}
