/*
 * Shows one slide image on the GameObject's GUITexture, from raw JPEG bytes handed in by
 * SetSlideData. The bytes are held under a lock until the next Update. That Update sizes the
 * on-screen rect from the JPEG header, passes a TextureBuilderData bundle to TextureBuilder and
 * drops the payload. TextureBuilder.Instance.Update is then called every frame. Replaced textures
 * are kept in m_textureForRemove and destroyed at the start of a later Update. Static helpers read
 * width and height from JPEG or PNG headers without decoding the image.
 */
using System;
using System.Linq;
using UnityEngine;
using Assets.common.draw;

namespace Assets.common
{
    /// <summary>
    /// Bundles a target GUITexture with its raw image bytes, its size and its slide number, for
    /// TextureBuilder.AddTexturesData.
    /// </summary>
    public class TextureBuilderData
    {
        public GUITexture objForSetTexture;
        public byte[] textureData;
        public int width;
        public int height;
        public ushort slideNum;
        public TextureBuilderData(
                                    GUITexture anObjForSetTexture,
                                    byte[] aTextureData,
                                    int aWidth,
                                    int aHeight,
                                    ushort aSlideNum
                                 )
        {
            objForSetTexture = anObjForSetTexture;
            textureData = aTextureData;
            width = aWidth;
            height = aHeight;
            slideNum = aSlideNum;
        }
    }
    public class SlideImage : MonoBehaviour
    {
        /// <summary>
        /// Pending image bytes; a non-null value means Update still has to pass them on. Guarded by
        /// lockTextureDataChange together with slideNumber.
        /// </summary>
        private byte[] textureData;
        private ushort slideNumber;
        private volatile bool clearTexture;
        private object lockTextureDataChange = new object();
        private GUITexture renderer1;
        private int originWidth;
        private int originHeight;
        /// <summary>
        /// Computed from the first payload only. Once it has a nonzero size, later slides reuse it.
        /// </summary>
        private Rect rectSlideInScreen;
        private Texture m_textureForRemove;
        
        
        void Awake()
        {
            renderer1 = this.gameObject.GetComponent<GUITexture>();
            // Until a slide arrives, the inset fits a 1024 by 768 area to the screen.
            Rect rect = DrawSizeShared.Instance.InscribeToScreen(1024, 768, true);
            renderer1.pixelInset = rect;
            m_textureForRemove = null;
        }

        void Update()
        {
            // A texture swapped out in an earlier frame or by SetSlideData is destroyed here.
            if (m_textureForRemove != null)
            {
                Destroy(m_textureForRemove);
                m_textureForRemove = null;
            }
            lock (lockTextureDataChange)
            {
                try
                {
                    if (textureData != null && textureData.Length > 0)
                    {
                        // The header is parsed only while the rect is empty. For a non-JPEG
                        // payload, GetJPGTextureSize leaves both sizes at -1, and these go into
                        // InscribeToScreen.
                        if (rectSlideInScreen.width == 0 || rectSlideInScreen.height == 0)
                        {
                            GetJPGTextureSize(textureData, out originWidth, out originHeight);
                            rectSlideInScreen = DrawSizeShared.Instance.InscribeToScreen(originWidth, originHeight, true);
                        }

                        
                        TextureBuilderData dataIn = new TextureBuilderData(renderer1, textureData, originWidth, originHeight, slideNumber);
                        TextureBuilder.Instance.AddTexturesData(dataIn);
                        // The current texture is queued for destruction at the next Update.
                        m_textureForRemove = renderer1.texture;
                        renderer1.pixelInset = rectSlideInScreen;
                        renderer1.enabled = true;
                        // Clearing the payload makes each SetSlideData call produce at most one
                        // builder request.
                        textureData = null;
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("SlifeImage exception==" + e.Message);
                    // A payload that cannot be read is dropped, not tried again every frame.
                    textureData = null;
                }

               
            } 
            // Runs every frame outside the lock, whether or not new data arrived.
            TextureBuilder.Instance.Update();
        }
        public void Clear()
        {
            // Only drops the texture reference. Pending bytes, the slide number and
            // m_textureForRemove are left as they are.
            var ren1 = gameObject.GetComponent<GUITexture>();
            ren1.texture = null;
        }
        /// <summary>
        /// WARNING: this method was created for reload scene.If try clean slidImage after acceptSlide
        /// you will get unnecessary and poorly solved problems in future.
        /// </summary>
        public void SetSlideData(byte[] aData, ushort aNum, bool aClearTexture)
        {
            Debug.Log("SetSlideData aNum==" + aNum);
        
            // The lock keeps Update from seeing bytes and a slide number that come from different
            // calls.
            lock (lockTextureDataChange)
            {
                if (aData != null)
                {
                    textureData = aData;
                    slideNumber = aNum;
                }
                else
                {
                    // A null payload cancels pending bytes but keeps the old slide number.
                    textureData = null;
                }

                clearTexture = aClearTexture;
                // clearTexture never stays true after this call. The shown texture is removed at
                // once and destroyed by the next Update.
                if (clearTexture)
                {
                    // Удаление текстуры слайда из памяти для уменьшения потребления памяти
                    slideNumber = 0;
                    clearTexture = false;
                    m_textureForRemove = renderer1.texture;
                    renderer1.texture = null;
                }
            }
        }

        public ushort GetSlideNumber()
        {
            return slideNumber;
        }
        
        public static void GetJPGTextureSize(byte[] bytes, out int width, out int height)
        {
            width = -1;
            height = -1;
            // The status code is discarded, so callers see failure only as a width of -1.
            var size = GetJPGSize(bytes, out width, out height);
            if (width == -1)
            {
                Debug.Log("Error! Texture os NOT jpg format!");
            }
            else
            {
                Debug.Log("Loaded texture size: width = " + width + "; height = " + height);
            }
        }


        private static int GetJPGSize(byte[] pData, out int width, out int height)
        {
            int ind = 0;
            width = -1;
            height = -1;

            // Only data starting with the JPEG start marker, followed directly by an APP0 block
            // whose identifier is JFIF and a zero byte, is read. Other data returns -5 or -4.
            if (pData[ind] == 0xFF && pData[ind + 1] == 0xD8 && pData[ind + 2] == 0xFF && pData[ind + 3] == 0xE0)
            {
                ind += 4;

                if (pData[ind + 2] == 'J' && pData[ind + 3] == 'F' && pData[ind + 4] == 'I' && pData[ind + 5] == 'F' && pData[ind + 6] == 0x00)
                {
                    // ind now points at the APP0 length field, and that length counts from the
                    // field itself. So ind plus the length lands on the next marker: a length of
                    // 16 moves ind from 4 to 20.
                    Int32 block_length = (Int32)pData[ind] * 256 + (Int32)pData[ind + 1];
                    while (ind < pData.Length)
                    {
                        ind += block_length;         // Increase the file index to get to the next block
                        if (ind >= pData.Length)
                            return -1;   // Check to protect against segmentation faults
                        if (pData[ind] != 0xFF)
                            return -2;

                        // A 0xC0 block holds height and then width, as big-endian 16-bit values
                        // five to eight bytes past the marker.
                        if (pData[ind + 1] == 0xC0)
                        {
                            height = pData[ind + 5] * 256 + (Int32)pData[ind + 6];
                            width = pData[ind + 7] * 256 + (Int32)pData[ind + 8];
                            return 0;
                        }
                        else
                        {
                            // Skips the two marker bytes; the next length is again added from its
                            // own position.
                            ind += 2;                                     // Move another 2 bytes to the block length
                            block_length = (Int32)pData[ind] * 256 + (Int32)pData[ind + 1];      // Read the block length
                        }
                    }
                    // Return codes are 0 found, -1 ran past the end, -2 no marker where one was
                    // expected, -3 loop ended, -4 not JFIF and -5 wrong start bytes.
                    return -3;
                }
                else
                {
                    return -4;
                }
            }
            return -5;
        }

        public static void GetPNGTextureSize(byte[] bytes, out int width, out int height)
        {
            width = -1;
            height = -1;

            byte[] header = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

            var buf = bytes;

            // Data of 30 bytes or fewer returns with both sizes at -1, as does a failed signature
            // check.
            if (buf.Length <= 30)
            {
                return;
            }

            if (header.Where((t, i) => buf[i] != t).Any())
            {
                Debug.Log("Error! Texture os NOT png format!");
                return;
            }

            // Width and height are the big-endian 32-bit values at bytes 16 to 23, the first
            // fields of the PNG header chunk.
            width = (buf[16] << 24) | (buf[17] << 16) | (buf[18] << 8) | (buf[19]);
            height = (buf[20] << 24) | (buf[21] << 16) | (buf[22] << 8) | (buf[23]);
            Debug.Log("Loaded texture size: width = " + width + "; height = " + height);
        }
    }
}
