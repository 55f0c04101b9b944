/*
 * Left popup menu offering three translated ways to add a presentation. The press callback is
 * handed to the PopupList that BaseMenu draws.
 */
using Assets.common;
using System;
using System.Collections.Generic;
using UnityEngine;



namespace Assets.Teacher.scripts
{
    public class LeftMenu : BaseMenu
    {

        public LeftMenu(Action<int> aPressCallback)
        {
            List<String> strList = new List<String>();
            strList.Add(Translate.Instance.T("Add from Dropbox"));
            strList.Add(Translate.Instance.T("Add from File System"));
            strList.Add(Translate.Instance.T("Add Demo Presentation"));
            m_popupList = new PopupList(aPressCallback, strList, true, 40);
        }
    }
}
