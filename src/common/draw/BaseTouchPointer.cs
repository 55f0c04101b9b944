/*
 * Tracks the mouse pointer over the slide and passes its slide-relative position to
 * SendChangePointer, which subclasses override. Position changes are batched: the first change
 * starts a coroutine, and after 0.066 s it reports the latest position. Further changes made
 * before then only update lastMousePos. When the pointer is disabled, one last forced report goes
 * out with isVisible false. OnGUI draws a cursor box at the pointer position while enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.common.draw
{

	public class BaseTouchPointer : BaseTouch {
		protected bool m_isNewTap = true;
		protected bool m_tappedNow = false;
		protected bool bEnabled = true;
		protected int m_width;
		protected int m_height;

		protected Rect rectCursor = new Rect( 0, 0, 36, 44);
		public GUISkin	guiSkinCursor;
		protected Vector3 lastMousePos = Vector3.zero;

		public System.Action<BaseTouchPointer> TouchUp;

		protected void Start()
		{
			DrawSizeShared.Instance.evOnChangeInscribeRect += OnChangeInscribeRect;

			InitTarget();
		}

		protected void OnDestroy()
		{
			DrawSizeShared.Instance.evOnChangeInscribeRect -= OnChangeInscribeRect;
		}

		public void OnChangeInscribeRect(object sender, System.EventArgs e )
		{
			InitTarget();
		}

		protected void InitTarget()
		{
			m_width = (int)(DrawSizeShared.Instance.GetWidth() * TextureDrawer.SCALE_TEXTURE_DRAW_KOEF);
			m_height = (int)(DrawSizeShared.Instance.GetHeight() * TextureDrawer.SCALE_TEXTURE_DRAW_KOEF);
		}

		/// <summary>
		/// Set by the disabling frame, so the pending report goes out even when the pointer is
		/// outside the slide.
		/// </summary>
		volatile bool bForceSend;
		public virtual void Update () 
		{
			if (bEnabled)
			{
				HandlePaintTouch(false);
			}
			// Disabled this frame but enabled the frame before: a single forced pass reports the
			// hidden state.
			if (!bEnabled && bLastFrameEnabled)
			{
				HandlePaintTouch(true);
			}
			bLastFrameEnabled = bEnabled;
		}

		bool bLastFrameEnabled;

		public void SetEnabled( bool aEnabled )
		{
			bEnabled = aEnabled;
			if (!bEnabled)
			{
				m_isNewTap = false;
				m_tappedNow = false;
			}
		}

		void HandlePaintTouch(bool aForceSend)
		{
			// Frames with an unchanged mouse position send nothing unless forced.
			if (lastMousePos == Input.mousePosition && !aForceSend) return;
			lastMousePos = Input.mousePosition;


			if (aForceSend)  bForceSend = true;

			// Only one report is ever waiting at a time; later moves within the wait are sent
			// together as one.
			if (!m_needSendStateWorking)
			{
				m_needSendStateWorking = true;
				StartCoroutine(NeedSendPointerPosition());
			}

		}

		bool m_needSendStateWorking;

		IEnumerator NeedSendPointerPosition()
		{
			float waitTime = 0.066f;
            // The wait caps reports at about 15 a second, and the position is read after it, so
            // the newest one is sent.
            yield return new WaitForSeconds(waitTime);
			m_needSendStateWorking = false;

			float textureX = (lastMousePos.x - (DrawSizeShared.Instance.GetX() + m_slideDelta.x - DrawSizeShared.Instance.GetWidth() * (m_slideScale - 1) / 2)) / (DrawSizeShared.Instance.GetWidth() * m_slideScale);
			float textureY = (lastMousePos.y - (DrawSizeShared.Instance.GetY() + m_slideDelta.y - DrawSizeShared.Instance.GetHeight() * (m_slideScale - 1) / 2)) / (DrawSizeShared.Instance.GetHeight() * m_slideScale);
			
			//чтобы не начинать новые рисунки когда действия рисующего человека вне области экрана
			if (textureX < 0 || textureX > 1 || textureY < 0 || textureY > 1)
			{
				// A position outside the slide is not reported unless the send is forced.
				if (!bForceSend)
				{
					yield break;
				}
			}
			// A forced send is used once, in or out of the slide.
			bForceSend = false;
			rectCursor.x = lastMousePos.x;
			// rectCursor uses GUI top-down coordinates, so y is flipped from the mouse's bottom-up
			// value.
			rectCursor.y = Screen.height - lastMousePos.y;
			SendChangePointer(bEnabled, textureX, textureY);
			yield break;
		}

		protected virtual void SendChangePointer(bool isVisible, float x, float y)
		{

		}

		void OnGUI()
		{
			if (bEnabled)
			GUI.Box(rectCursor, string.Empty, guiSkinCursor.box);
		}
	}


}
