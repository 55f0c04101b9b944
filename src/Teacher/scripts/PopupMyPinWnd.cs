/*
 * Popup that shows the teacher's own key in large type above two translated description lines.
 * LoginControllerTeacher fills the key through SetMyKey. Styles are created on the first visible
 * frame, after Initialize has set m_scale. A left click outside the window's rectangle hides it
 * before anything is drawn. Yes only hides the window and calls functionByYes.
 */
using UnityEngine;
using Assets.common;

namespace Assets.Teacher.scripts
{
	public class PopupMyPinWnd : PopupWnd
	{
        private ScaleCoordinates m_scale;

        private Rect m_keyRect;
		private Rect m_firstDescRect;
		private Rect m_secondDescRect;
        private Rect m_orRect;

		private GUIStyle m_keyStyle;
		private GUIStyle m_descStyle;
		private GUIStyle m_secondDescStyle;

        /// <summary>
        /// Empty until SetMyKey is called, and then drawn as an empty label.
        /// </summary>
        private string m_myKey = string.Empty;

		public PopupMyPinWnd()
		{
		}

		public void SetMyKey(string aMyKey)
		{
			m_myKey = aMyKey;
		}


		public string GetMyKey()
		{
			return m_myKey;
		}		
		
		/// <summary>
		/// Each style is created once and reused; they need m_scale, so they cannot be built in the
		/// constructor.
		/// </summary>
		private void InitStyles()
		{
			if (m_keyStyle == null)
			{
				m_keyStyle = GlobalManager.CreateLabelStyle(null,
																55,
																new Color32(22, 176, 241, 255),
                                                                TextAnchor.MiddleCenter,
                                                                m_scale);														
			}

			if (m_descStyle == null)
			{
                m_descStyle = GlobalManager.CreateLabelStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Light"),
                                                                24,
																new Color32(51, 51, 51, 255),
                                                                TextAnchor.MiddleCenter,
                                                                m_scale);
			}

			if (m_secondDescStyle == null)
			{
                m_secondDescStyle = GlobalManager.CreateLabelStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Light"),
                                                                    18,

																new Color32(119, 119, 119, 255),
                                                                TextAnchor.MiddleLeft,
                                                                m_scale);
			}
		}

		protected override ScaleCoordinates Initialize()
		{
            m_scale = base.Initialize();

            // Rectangles are given in unscaled layout units and each is scaled against the centre
            // horizontally and the top vertically.
            m_keyRect = new Rect(210, 90, 125, 50);
			m_firstDescRect = new Rect(85, 158, 370, 60);
			m_secondDescRect = new Rect(35, 262, 250, 80);
			m_orRect = new Rect(242, 226, 45, 28);

            m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_keyRect);
			m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_firstDescRect);
			m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_secondDescRect);
			m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_orRect);
            
			// The sender is empty, so this window passes no text on Yes.
			sender = string.Empty;

			return m_scale;
		}

		public override void OnGUI()
		{
			// The outside-click check runs before the visibility test, so a closing click also
			// skips drawing in that same frame.
			if (Input.GetMouseButtonDown(0))
			{
				if (Input.mousePosition.x < popupWndRect.x
					|| Input.mousePosition.x > popupWndRect.x + popupWndRect.width
					|| Input.mousePosition.y < popupWndRect.y
					|| Input.mousePosition.y > popupWndRect.y + popupWndRect.height)
				{
					bWndVisible = false;
				}
			}
			if (bWndVisible == false)
			{
				return;
			}

			InitStyles();
			base.OnGUI();
		}

		protected override void buttonYesFunc()
		{
			bWndVisible = false;
			if (functionByYes != null)
			{
				functionByYes();
			}
		}

		protected override void popupWndFunc(int id)
		{
			base.popupWndFunc(id);

			// The key is drawn in the large blue style, with the two translated descriptions below
			// it.
			GUI.Label(m_keyRect, m_myKey, m_keyStyle);
			GUI.Label(m_firstDescRect, Translate.Instance.T("KeyDesc1"), m_descStyle);
			GUI.Label(m_secondDescRect, Translate.Instance.T("KeyDesc2"), m_secondDescStyle);
		}
	}
}
