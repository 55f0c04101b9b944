/*
 * Pairs a texture with the rectangle where drawing occurred in it.
 */
using Assets.common.draw;
using UnityEngine;

namespace Assets.Teacher.scripts
{
    public class TextureDataContainer
    {
        public Texture2DForMultiThread totalTexture;
        public Rect drawedRect;
    }
}
