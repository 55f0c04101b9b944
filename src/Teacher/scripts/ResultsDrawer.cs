/*
 * A display-only drawing surface: Start prepares and clears its texture, DrawAnswer swaps in a
 * given DrawHandler, and the empty Update and HandlePaintTouch overrides replace the base
 * per-frame and touch handlers with no-ops.
 */
using UnityEngine;
using Assets.common.draw;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// Вспомогательный рисователь результатов
    /// </summary>
	public class ResultsDrawer : BaseTouchDrawer
    {
        protected virtual void Start()
        {
            InitTextureAndTarget();
            m_drawingTarget.ClearTexture();
            m_drawingTexture.Apply();
        }

        public void DrawAnswer( DrawHandler aDrawHandler )
        {
            m_drawingTarget.ChangeAndUpdateDrawHandler(aDrawHandler);
        }

        public override void Update() { }

        public override void HandlePaintTouch() { }
	}
}
