/*
 * Builds the right-side popup menu with the translated entries Tour and Help, and stores it in
 * m_popupList with the caller's int callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.common;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// меню для правой стороны
    /// </summary>
	public class RightMenu : BaseMenu
	{
		public RightMenu(System.Action<int> aPressCallback)
		{
			List<string> list = new List<string>();
			list.Add(Translate.Instance.T("Tour"));
			list.Add(Translate.Instance.T("Help"));
			
			m_popupList = new PopupList(aPressCallback, list, false, 40);
		}
		
	}
}
