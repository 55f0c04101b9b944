/*
 * Pointer on the projector that follows pointer packets instead of local input, which is why
 * Update is empty. Each packet sets visibility and places the cursor by scaling its coordinates to
 * the drawing area.
 */
using Assets.common.draw;
using Assets.Server;
using AssemblyCSharp;
using System;
using UnityEngine;

namespace Assets.Proektor
{
    public class TouchPointerProjector : BaseTouchPointer
    {
        private Participator m_participator;

        void Start()
        {
            m_participator = Participator.Instance;
            // Hidden until the first packet arrives.
            SetEnabled(false);
            
            base.Start();
            m_participator.evOnChangePointer += OnChangePointer;
        }

        void OnDestroy()
        {
            base.OnDestroy();
            m_participator.evOnChangePointer -= OnChangePointer;
        }
        
        override public void Update()
        { } 
        
        private void OnChangePointer(object sender, EventArgs e)
        {
            ChangePointerIn packetIn = (ChangePointerIn)sender;
            bEnabled= packetIn.IsVisible();

            float marginY = DrawSizeShared.Instance.GetY();
            float marginX = DrawSizeShared.Instance.GetX();
            rectCursor.x = packetIn.GetX() * DrawSizeShared.Instance.GetWidth() + marginX;
            // Y is measured from the opposite screen edge. For example, y 0.25, height 600, margin
            // 20 and screen 768 give 768 - 170 = 598.
            rectCursor.y = Screen.height - (packetIn.GetY() * DrawSizeShared.Instance.GetHeight() + marginY);
        }
    }
}
