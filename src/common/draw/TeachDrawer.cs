/*
 * A touch drawer that starts disabled, clears its target in cycle mode and sets up a width-2 pen,
 * with ShowFilledArea as the touch-up callback that refreshes the drawing texture. It also holds a
 * select-zone mode, reports whether touch state was recorded, wraps the full state for binary
 * output and replays another handler's drawing.
 */
using UnityEngine;
using Assets.common.draw;

namespace Assets.common.draw {
	public class TeachDrawer : BaseTouchDrawer{

		private byte m_selectZonesMode = DrawSelectMode.CORRECT_SELECT;

		protected virtual void Start() {
			SetEnabled(false);

			InitTextureAndTarget();

			m_drawingTarget.SetCycleMode(true);
			m_drawingTarget.ClearTexture();
			m_drawingTexture.Apply();

			m_drawHandler.SetWidth(2);
			m_drawHandler.SetInstrument(DrawInfo.INSTRUMENT_PEN_STATE);

			TouchUp = ShowFilledArea;
		}

		public override void Update()
		{
			if (bEnabled) {
				// Painting runs only while the attached GUITexture is shown.
				if (gameObject.GetComponent<GUITexture>().enabled) {
					HandlePaintTouch();
				}
			}
		}

		public void Apply() {
			m_drawingTexture.Apply();
		}

		public void ShowFilledArea(BaseTouchDrawer aCaller) {
			m_drawingTarget.UpdateDrawingTexture();
		}

		public byte SelectMode {
			get {
				return m_selectZonesMode;
			}
			set {
				m_selectZonesMode = value;
			}
		}

		public bool HasAnyDrawed() {
			return m_drawHandler.HasTouchState();
		}

		public BinaryStateGenerator GetFullBinaryState() {
			return new BinaryStateGenerator(m_drawHandler.GetFullState());
		}

		public void DrawAnswer(DrawHandler aDrawHandler) {
			m_drawingTarget.ChangeAndUpdateDrawHandler(aDrawHandler);
		}

		void OnGUI() {
		}
	}
}
