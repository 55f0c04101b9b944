/*
 * Projector-side ratings view driven by the teacher's packets. Each frame it checks the slots in
 * ProektorManager that hold the latest panel-change and race-student packets, applies them, and
 * empties the slots so each packet takes effect once. It also moves the race area down by a start
 * offset and enlarges the score fonts.
 */
using System;
using UnityEngine;

using Assets.common;

using Assets.Server;
using Assets.Student;

namespace Assets.Proektor
{
    public class RatingsProektor : Teacher.scripts.Ratings
    {
     
        protected override void Start()
        {
            // Set before base.Start so the offset is already in place while the base start runs.
            m_beginY = 135;
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
            if (ProektorManager.Instance.m_panelRatingIn != null)
            {
                OnRatingPanel(ProektorManager.Instance.m_panelRatingIn, null);
                // Emptied after handling, otherwise the same packet would be reapplied every
                // frame.
                ProektorManager.Instance.m_panelRatingIn = null;
            }
            if (ProektorManager.Instance.m_showRaceStudentIn != null)
            {
                OnShowRaceStudent(ProektorManager.Instance.m_showRaceStudentIn, null);
                ProektorManager.Instance.m_showRaceStudentIn = null;
            }
        }

        protected void OnRatingPanel(object sender, EventArgs e)
        {
            Debug.Log("____________OnRatingPanel____________");
            RatingPanelIn packetIn = (RatingPanelIn)sender;
            // Writes the shared static panel index, which OnChangeRatingPanel then applies.
            RatingsBase.m_curPanel = packetIn.GetPanelNum();
            OnChangeRatingPanel();
        }
        
        protected void OnShowRaceStudent(object sender, EventArgs e)
        {
            Debug.Log("____________OnRatingPanel____________");
            ShowRaceStudentIn packetIn = (ShowRaceStudentIn)sender;
            m_selectedStudent = packetIn.GetStudentName();
        }

        /* коррекци€ размера окон и координат в Teacher.Ratings */
        protected override void GuiCorrector()
        {
            // The height shrinks as the start moves down. With m_beginY 135 the rect starts at y
            // 223 and is 426 tall, so it ends at 649.
            m_raceRect = new Rect(0, m_beginY + 88, 1024, 561 - m_beginY); //положение фонового окна с гонкой	//-1
            m_raceStatRect = new Rect(0, 709, 1024, 41); //положение окна со статистикой под гонкой
            base.GuiCorrector();
            m_slcr.ScaledStyle(ScrollRatingScoreSkin.label, 36);
            m_slcr.ScaledStyle(ScrollRatingScoreSkinAct.label, 36);
        }
    }
}
