/*
 * Hands out fill colours for zones through a single lazily created instance. A counter raises the
 * alpha by one for each zone. Each drawing colour maps to a fixed fill, and any other colour gets
 * opaque dark grey. Reset and NotNeedCurrentZoneColor adjust the counter.
 */
using UnityEngine;

namespace Assets.common.draw.buttonlist {
    public class CZonesColor {
        private static CZonesColor m_instance = null;
        private byte m_zonesCount;

        public CZonesColor() {
        }

        public static CZonesColor GetInstance() {
            if (m_instance == null) m_instance = new CZonesColor();


            return m_instance;
        }

        public void Reset() {
            m_zonesCount = 0;
        }

        public void NotNeedCurrentZoneColor() {
            // Gives back a zone's step, without going below zero.
            if (m_zonesCount >= 1)
                m_zonesCount--;
        }

        public Color32 GetNextZoneColor(Color32 aColor) {
            // The counter rises before the colour is chosen, so the first zone after Reset gets
            // alpha 154. It rises even when the fallback colour is returned. The byte cast wraps,
            // so a count of 103 gives alpha 0.
            m_zonesCount++;

            if (GlobalManager.CompareColors(ref aColor, ref DrawColors.DRAW_RED_COLOR))
                return new Color32(0xe5, 0x4f, 0x3e, (byte)(153 + m_zonesCount));
            if (GlobalManager.CompareColors(ref aColor, ref DrawColors.DRAW_YELLOW_COLOR))
                return new Color32(0xe6, 0xcb, 0x40, (byte)(153 + m_zonesCount));
            if (GlobalManager.CompareColors(ref aColor, ref DrawColors.DRAW_GREEN_COLOR))
                return new Color32(0x8d, 0xd4, 0x5a, (byte)(153 + m_zonesCount));
            if (GlobalManager.CompareColors(ref aColor, ref DrawColors.DRAW_BLUE_COLOR))
                return new Color32(0x72, 0xb9, 0xe3, (byte)(153 + m_zonesCount));
            if (GlobalManager.CompareColors(ref aColor, ref DrawColors.DRAW_BLACK_COLOR))
                return new Color32(0x33, 0x33, 0x33, (byte)(153 + m_zonesCount));

            // This fallback ignores the counter and is fully opaque.
            return new Color32(0x33, 0x33, 0x33, 255);
        }
    }
}
