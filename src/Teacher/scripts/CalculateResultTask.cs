/*
 * Task that checks one student answer. It renders the student's drawing into an offscreen texture
 * the size of the right-answer texture, compares it with the right answer and records the outcome
 * in ResultKeeper. The caller must call one of the SetDrawHandlerForCheck overloads before Start,
 * or Start does nothing. Multi-choice mode needs the overload that also takes byte textures.
 */
using Assets.common.draw;
using UnityEngine;
using System.Collections.Generic;
using Assets.common;
using System;

namespace Assets.Teacher.scripts
{
    public class CalculateResultTask : TaskBase
    {
		DrawHandler m_drawHandler;
        TextureDataContainer m_rightDataContainer;
		private HidedResultDrawer m_resultDrawer;

        private int m_curQuestionID;

        private int m_answerOrderNum;

        private string m_studentName = String.Empty;
        private bool m_rightZonesSelected = true;

        private byte[,] m_RightTextureContainerByte;
        List<byte[,]> m_byteTextures = new List<byte[,]>();

        /// <summary>
        /// Full overload, for multi-choice mode: it also stores the right answer's byte texture and
        /// the list of byte textures that the multi-choice comparison uses.
        /// </summary>
        public void SetDrawHandlerForCheck(DrawHandler aState, TextureDataContainer aDataContainer, 
            bool aRightSelected, String studentName, int curQuestionID, int anAnswerOrderNum, 
            byte[,] aRightTextureContainerByte, List<byte[,]> byteTextures)
        {
            m_drawHandler = aState;
            m_rightZonesSelected = aRightSelected;
            m_rightDataContainer = aDataContainer;
            m_studentName = studentName;
            m_curQuestionID = curQuestionID;
            m_answerOrderNum = anAnswerOrderNum;
            m_RightTextureContainerByte = aRightTextureContainerByte;
            m_byteTextures = byteTextures;
        }

        /// <summary>
        /// This overload leaves the byte fields untouched. If they were never set, the right-answer
        /// bytes stay null and the texture list stays empty.
        /// </summary>
        public void SetDrawHandlerForCheck(DrawHandler aState, TextureDataContainer aDataContainer, 
            bool aRightSelected, String studentName, int curQuestionID, int anAnswerOrderNum)
        {
            m_drawHandler = aState;
            m_rightZonesSelected = aRightSelected;
            m_rightDataContainer = aDataContainer;
            m_studentName = studentName;
            m_curQuestionID = curQuestionID;
            m_answerOrderNum = anAnswerOrderNum;
        }

        public override void Start()
        {
            // Without a draw handler no check runs and no result is recorded.
            if(m_drawHandler == null)
            {
                return;
            }

            m_resultDrawer = new HidedResultDrawer();
            // The student's strokes are replayed at the size of the right answer's texture, so the
            // two textures can be compared pixel for pixel.
            m_resultDrawer.InitWithDrawHandler(
                m_drawHandler,
                m_rightDataContainer.totalTexture.GetWidth(),
                m_rightDataContainer.totalTexture.GetHeight());
            m_resultDrawer.DrawWithUsedDrawHandler();
            
            // Создаем текстуру
            Texture2DForMultiThread resultTexture = m_resultDrawer.GetResultTexture();
            // Запоминаем области рисования текстуры, чтобы не перебирать всю текстуру в поиске нарисоованных участков
            Rect resultRealDrawRect = m_resultDrawer.GetRealDrawedBounds();

            TextureDataContainer resultData = new TextureDataContainer();
            resultData.totalTexture = resultTexture;
            resultData.drawedRect = resultRealDrawRect;

            ResultChecker resultChecker = new ResultChecker();
            bool correctAnswer;
            // The global presentation mode chooses the comparison: the multi-choice one also uses
            // the byte textures, the other compares the two textures alone.
            if (presentation.multiChoiceMode)
            {
                correctAnswer = resultChecker.Compare2Textures(m_rightDataContainer, m_RightTextureContainerByte, m_byteTextures, resultData, m_rightZonesSelected);
            }
            else
            {
                correctAnswer = resultChecker.Compare2Textures(m_rightDataContainer, resultData, m_rightZonesSelected);
            }
            // The result is keyed by student name, question id and answer order number.
            ResultKeeper.Instance.AddResult(m_studentName, m_curQuestionID, m_answerOrderNum, correctAnswer);
        }

        public override void Stop()
        {

        }
    }
}
