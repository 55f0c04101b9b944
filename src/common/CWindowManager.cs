/*
 * A shared registry of popup windows drawn from one OnGUI call. It hands out window ids and draws
 * the background of the first window that wants one. It then draws every shown window, except that
 * only the first modal window in list order is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.common
{
	public class CWindowManager
	{
		static private CWindowManager m_instance = null;

		List<PopupWndBase> m_wndList = new List<PopupWndBase>();
		/// <summary>
		/// GetNextWndID increments before returning, so the first id handed out is 11.
		/// </summary>
		int m_wndID = 10;

		public static CWindowManager GetInstance()
		{
			if(m_instance == null)
			{
				m_instance = new CWindowManager();
			}
			return m_instance;
		}

		public int GetNextWndID()
		{
			m_wndID ++;
			return m_wndID;
		}

		public void AddWnd(PopupWndBase aWnd)
		{
			m_wndList.Add(aWnd);
		}

		public void RemoveWnd(PopupWndBase aWnd)
		{
			m_wndList.Remove(aWnd);
		}

		public void OnGUI()
		{
			int initDepth = GUI.depth;

			for(int i = 0; i < m_wndList.Count; i++)
			{
				if (m_wndList[i].NeedShowFon())
				{
					m_wndList[i].ShowFon();
					break;
				}
			}

			bool modalWndShowed = false;
			for(int i = 0; i < m_wndList.Count; i++)
			{
				if(m_wndList[i].IsShow())
				{
					if(m_wndList[i].IsModal())
					{
						if(modalWndShowed)
						{
							continue;
						}
						modalWndShowed = true;
					}

					m_wndList[i].OnGUI();
				}
			}
			
			// Puts back the depth as it was before any window drew.
			GUI.depth = initDepth;
		}

	}
}
