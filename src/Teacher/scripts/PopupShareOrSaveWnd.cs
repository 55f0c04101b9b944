/*
 * Popup window that keeps the scale from the base window's initialization and draws the base
 * window content unchanged.
 */
using UnityEngine;
using Assets.common;

namespace Assets.Teacher.scripts
{
    public class PopupShareOrSaveWnd : Assets.common.PopupWnd
    {
        private GUIStyle m_backStyle ,
                         m_textFieldStyle ;

        private Assets.common.ScaleCoordinates m_scale;

        public PopupShareOrSaveWnd()
            :base()
        {
 
        }

        protected override ScaleCoordinates Initialize()
        {
            var result = base.Initialize();
            m_scale = result;
            return result;
        }

        /// <summary>
        /// Protected, so subclasses that override popupWndFunc can still reach the base drawing.
        /// </summary>
        protected void DrawBase(int id)
        {
            base.popupWndFunc(id);
        }
    
        protected override void popupWndFunc(int id)
        {
            DrawBase(id);
        }
    }

}
