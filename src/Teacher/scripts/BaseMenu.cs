/*
 * Wraps a PopupList with a visibility flag. Subclasses must assign m_popupList, and the
 * constructors here do nothing, including with the callback.
 */
using Assets.common;
using UnityEngine;

namespace Assets.Teacher.scripts
{
    public class BaseMenu 
    {
        protected PopupList m_popupList;
        protected bool m_visible;

        public BaseMenu()
        {
            
        }

       public BaseMenu(System.Action<int> aPressCallback)
        {
            
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        public void Draw()
        {
            if (!m_visible)
            {   
                return;
            }

            // The list's return value becomes the new visibility, so the list itself can close the
            // menu.
            m_visible = m_popupList.DrawList();
            
        }
    }
}
