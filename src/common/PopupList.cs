/*
 * Shows a dropdown menu of translated items in its own GUI window, anchored to the left or right
 * screen edge. The constructor sizes the window from the item count and builds a local scale for
 * styles. DrawList is called on every GUI pass: it creates styles lazily and returns false when
 * the mouse is pressed outside the window, so the caller can close the menu. WndFunc draws the
 * background, one button per item with dividers between them, and a corner tab, and passes the
 * pressed item's index to the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Teacher.scripts;
using System;

namespace Assets.common
{
	public class PopupList
	{
		int m_wndID;

		GUIStyle m_wndStyle;
		GUIStyle m_itemBtnStyle;

		Rect m_wndRect;
		ScaleCoordinates m_scaleLocal;

		Action<int> m_itemsCallback;
		List<string> m_items;

		Rect m_cornerRect;
		GUIImage m_topCornerImg = new GUIImage();
		GUIBox m_fonImg = new GUIBox();
		GUIImage m_lineImg = new GUIImage();

		int m_itemHeight;
		int m_menuOffset = 7;
		public PopupList(Action<int> aPressCallback, List<string> anItems, bool aLeftCorner, int aY)
		{
			m_itemsCallback = aPressCallback;
			m_items = anItems;

			m_wndID = CWindowManager.GetInstance().GetNextWndID();

			Assets.Teacher.scripts.ScaleCoordinates2 sc2 = ScaleCoordinates2.Instance;

			m_itemHeight = sc2.GetScaleH(50, true);

			int w = 450;
			// Unscaled design height, used only as the reference size for m_scaleLocal; for
			// example, 3 items give 50 * 3 + 7 * 2 = 164.
			int h = 50 * m_items.Count + m_menuOffset * 2;

			int x = 0;

			// When anchored right, the window's right edge meets the screen's right edge.
			if(!aLeftCorner)
				x = Screen.width - sc2.GetScaleW(w, true);

			m_wndRect = new Rect(x, sc2.GetScaleY(ANCHOR.TOP, aY), sc2.GetScaleW(w, true), m_itemHeight * m_items.Count + sc2.GetScaleH(12, true) + m_menuOffset * 2);
			// The corner tab sits 5% of the width in from the anchored side, measured to its left
			// edge for a left anchor and to its right edge for a right anchor.
			if(aLeftCorner)
				m_cornerRect = new Rect(m_wndRect.width * 0.05f, 0, sc2.GetScaleW(30, true), sc2.GetScaleH(15, true)); 
			else
				m_cornerRect = new Rect(m_wndRect.width * 0.95f - sc2.GetScaleW(30, true), 0, sc2.GetScaleW(30, true), sc2.GetScaleH(15, true));

			m_scaleLocal = new ScaleCoordinates(w, h, (int)m_wndRect.width, (int)m_wndRect.height);
		}

		private void CreateGuiElements()
		{
			if(m_wndStyle == null)
				m_wndStyle = GlobalManager.CreateWindowStyle();
			
			if(m_itemBtnStyle == null)
				m_itemBtnStyle = GlobalManager.CreateButtonStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Thin"), 18, new Color32(0, 0, 0, 255), GlobalManager.MakeTex(1, 1, new Color32(0, 0, 0, 0)), TextAnchor.MiddleLeft, m_scaleLocal);
		}
		public bool DrawList()
		{
			if(Input.GetMouseButtonDown(0))
			{
				// Input.mousePosition has its origin at the bottom-left while GUI rects use the
				// top-left, hence Screen.height minus y; a press anywhere outside the window
				// returns false before anything is drawn.
				if(	Input.mousePosition.x < m_wndRect.x ||
				   	Input.mousePosition.x > m_wndRect.x + m_wndRect.width ||
					Screen.height - Input.mousePosition.y < m_wndRect.y ||
				   	Screen.height - Input.mousePosition.y > m_wndRect.y + m_wndRect.height)
				{	
					return false;
				}
			}

			CreateGuiElements();

			GUI.Window(m_wndID, m_wndRect, WndFunc, string.Empty, m_wndStyle);
			return true;
		}

		void WndFunc(int anID)
		{
			// The group is shifted down by the corner height, less m_menuOffset - 1, so the
			// background starts just under the tab.
			GUI.BeginGroup(new Rect(0, m_cornerRect.height - m_menuOffset + 1, m_wndRect.width, m_wndRect.height));
			m_fonImg.DrawBox(new Rect(0, 0, m_wndRect.width, m_wndRect.height - m_cornerRect.height), new RectOffset(m_menuOffset, m_menuOffset, m_menuOffset, m_menuOffset), "Teacher/img/popupBack");

			for(int it = 0; it < m_items.Count; it++)
			{
				// Rows are indented by 10% of the width, and the callback fires in the same pass
				// as the click, with the zero-based item index.
				bool press = GUI.Button(new Rect(m_wndRect.width * 0.1f, m_menuOffset + it * m_itemHeight, m_wndRect.width, m_itemHeight), Translate.Instance.T(m_items[it]), m_itemBtnStyle);
				if(press)
					m_itemsCallback(it);

				// Dividers go only between items, at each row's bottom edge, so none follows the
				// last item.
				if(it != m_items.Count - 1)
					m_lineImg.DrawImage(new Rect(m_menuOffset, m_menuOffset + m_itemHeight * (it + 1), m_wndRect.width - m_menuOffset * 2, 1), new Color32(205, 205, 205, 255));
			}

			GUI.EndGroup();

			// Drawn after EndGroup in window coordinates, so the tab stays at the window's top
			// edge and is not shifted with the group.
			m_topCornerImg.DrawImage(m_cornerRect, "Teacher/img/popupCorner");
		}

	}
}
