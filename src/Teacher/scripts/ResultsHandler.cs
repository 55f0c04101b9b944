/*
 * Collects students' drawn answers on the teacher side and drives the check and rating buttons.
 * OnBinaryStateChanged only queues packets addressed to the teacher, under a lock. Update drains
 * that queue, and ApplyIncomingPacket parses each packet, derives the question ID from the file
 * name and merges the strokes into a per-question, per-student StudentResult. Update then passes
 * changed answers for the current question to its ResultAnalyser; outside the checking and rating
 * states, it resends the serialized rating once ResultKeeper changes have waited over
 * RESEND_RATING_TIMEOUT seconds. OnGUI shows the Check button or the Show Rating button depending
 * on presentation.state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.common.draw;
using Assets.Server;
using Assets.Teacher.scripts;
using Assets.common;
using AssemblyCSharp;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// Контейнер всех ответов всех учеников по вопросу
    /// </summary>
    public class TestAnswerContainer
    {
        /// <summary>
        /// Keyed by student name; each value is that student's StudentResult for one question.
        /// </summary>
        public Hashtable usersResults = new Hashtable();
        public ResultAnalyser resultAnalizer = new ResultAnalyser();
    }

    /// <summary>
    /// Сохраняем результаты. и отображаем
    /// </summary>
    public class ResultsHandler : MonoBehaviour
    {
        /// <summary>
        /// Seconds that unsent ResultKeeper changes wait before Update resends the rating.
        /// </summary>
        private const int RESEND_RATING_TIMEOUT = 2;

        /// <summary>
        /// Maps a question ID to its TestAnswerContainer; entries are created on demand by
        /// FindCurrentAnswerContainer and ApplyIncomingPacket.
        /// </summary>
        private Hashtable m_userResultDrawHandlers = new Hashtable();

        /// <summary>
        /// Filled by OnBinaryStateChanged and drained in Update, in both cases under its own lock.
        /// </summary>
        private List<BinaryStateChangedIn> m_incomingPacketList = new List<BinaryStateChangedIn>();

        public GUISkin guiSkinQuestionsStart;
        public GUISkin guiSkinQuestionsShowResultsRu;
        public GUISkin guiSkinQuestionsShowResultsEn;

        Rect rectBtnCalculate = new Rect(418, 590, 158, 60);
        Rect rectBtnShowRating = new Rect(402, 590, 220, 60);

        NeedUpdateRatingInfo m_needReSendRatingInfo = new NeedUpdateRatingInfo();

        void Start()
        {
            BinaryStateManager.Instance.Subscribe(OnBinaryStateChanged);
            // The designed rects are scaled to the screen once here, and OnGUI uses the scaled
            // values.
            ScaleCoordinates2.Instance.GetScaleRect(
                ANCHOR.RIGHT, ANCHOR.BOTTOM,
                ref rectBtnCalculate, true);
            ScaleCoordinates2.Instance.GetScaleRect(
                ANCHOR.CENTER, ANCHOR.BOTTOM,
                ref rectBtnShowRating);
        }

        void OnDestroy()
        {
            BinaryStateManager.Instance.Unsubscribe(OnBinaryStateChanged);
        }

        void OnGUI()
        {
            // While the rating panel is active, nothing else is drawn or registered here.
            if (presentationLeftPanel.bActRating)
            {
                return;
            }

            // Both button rects are passed to both drawers' SetIgnoreRect on every GUI pass,
            // whether or not the buttons are shown.
            GameObject.Find("teachDraw").GetComponent<Assets.common.draw.TeachDrawer>().SetIgnoreRect(rectBtnCalculate);
            GameObject.Find("touchForCheckDraw").GetComponent<Assets.common.draw.TouchDrawer>().SetIgnoreRect(rectBtnCalculate);

            GameObject.Find("teachDraw").GetComponent<Assets.common.draw.TeachDrawer>().SetIgnoreRect(rectBtnShowRating);
            GameObject.Find("touchForCheckDraw").GetComponent<Assets.common.draw.TouchDrawer>().SetIgnoreRect(rectBtnShowRating);

            // The two language branches differ only in the skin used for the Check button.
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                if (presentation.state == presentation.testingResult)
                {
                    if (presentationLeftPanel.bActHelp)
                    {
                    }
                    else
                    {
                        ShowReminderMessage();

                        if (GUI.Button(rectBtnCalculate, "", guiSkinQuestionsShowResultsRu.button))
                        {
                            // Runs the analyser of the current question, creating an empty
                            // container first if the question has none yet.
                            TestAnswerContainer answerContainer = FindCurrentAnswerContainer();
                            answerContainer.resultAnalizer.Check();
                        }
                    }
                }
            }
            else
            {
                if (presentation.state == presentation.testingResult)
                {
                    if (presentationLeftPanel.bActHelp)
                    {
                    }
                    else
                    {
                        ShowReminderMessage();

                        if (GUI.Button(rectBtnCalculate, "", guiSkinQuestionsShowResultsEn.button))
                        {
                            TestAnswerContainer answerContainer = FindCurrentAnswerContainer();
                            answerContainer.resultAnalizer.Check();
                        }
                    }
                }
            }


            if (presentation.state == presentation.drawRating)
            {
                if (presentationLeftPanel.bActHelp)
                {
                }
                else
                {
                    // Sends the full serialized ResultKeeper and the current panel, then switches
                    // to testingShowResult, so this button is not drawn on later passes;
                    // ToByteArray also clears HaveChanges.
                    if (GUI.Button(rectBtnShowRating, Translate.Instance.T("Show Rating"), guiSkinQuestionsStart.button))
                    {
                        byte[] data = ResultKeeper.Instance.ToByteArray();
                        Participator.Instance.GetTestsSession().SendShowRating(data, presentation.questionID);
                        Participator.Instance.GetTestsSession().SendChangeRatingPanel(RatingsBase.m_curPanel);
                        presentation.state = presentation.testingShowResult;
                    }
                }
            }
        }

        void Update()
        {
            UpdateIncomingPacket();

            // Nothing is analysed until at least one answer container exists.
            if (m_userResultDrawHandlers.Count > 0)
            {
                int QuestionNumber = presentation.questionID;

                TestAnswerContainer answerContainer = FindCurrentAnswerContainer();
                if (answerContainer != null)
                {
                    // Обновление текстур
                    IDictionaryEnumerator iter = answerContainer.usersResults.GetEnumerator();
                    ResultAnalyser resultAnalizer = answerContainer.resultAnalizer;
                    while (iter.MoveNext())
                    {
                        // Only answers changed since the last frame are re-analysed;
                        // ApplyIncomingPacket sets the flag again when more strokes arrive.
                        if (((StudentResult)iter.Value).needUpdate)
                        {
                            resultAnalizer.UpdateStudentAnswer((StudentResult)iter.Value);
                            ((StudentResult)iter.Value).needUpdate = false;
                        }
                    }

                    resultAnalizer.Update();
                }
            }

            // Resending is held back while answers are being checked or the rating is being drawn.
            if (ResultKeeper.Instance.HaveChanges && presentation.state != presentation.testingResult && presentation.state != presentation.drawRating)
            {
                // The timer starts on the first frame with pending changes and is not reset by
                // later changes. With changes at t=0 and more at t=1.5, the send happens on the
                // first frame after t=2.
                if (!m_needReSendRatingInfo.isNeedUpdate)
                {
                    m_needReSendRatingInfo.needSendStartTime = DateTime.Now;
                }
                m_needReSendRatingInfo.isNeedUpdate = true;
                if ((System.DateTime.Now - m_needReSendRatingInfo.needSendStartTime).TotalSeconds > RESEND_RATING_TIMEOUT)
                {
                    m_needReSendRatingInfo.isNeedUpdate = false;
                    // ToByteArray clears HaveChanges, so the next frame starts no new wait unless
                    // new results arrive.
                    byte[] data = ResultKeeper.Instance.ToByteArray();
                    Participator.Instance.GetTestsSession().SendShowRating(data, presentation.questionID);
                    Participator.Instance.GetTestsSession().SendChangeRatingPanel(RatingsBase.m_curPanel);
                }
            }
        }

        TestAnswerContainer FindCurrentAnswerContainer()
        {
            int QuestionNumber = presentation.questionID;

            // Creates an empty container for the current question on first access, so callers
            // never get null.
            if (!m_userResultDrawHandlers.Contains(QuestionNumber))
            {
                m_userResultDrawHandlers[QuestionNumber] = new TestAnswerContainer();
            }
            return (TestAnswerContainer)m_userResultDrawHandlers[QuestionNumber];
        }

        private void ShowReminderMessage()
        {
            // Shows ReminderMessage while TeachDrawer reports nothing drawn, and hides it
            // otherwise.
            if (!GameObject.Find("teachDraw").GetComponent<Assets.common.draw.TeachDrawer>().HasAnyDrawed())
            {
                GameObject.Find("ReminderMessage").GetComponent<ReminderMessage>().Show(true);
            }
            else
            {
                GameObject.Find("ReminderMessage").GetComponent<ReminderMessage>().Show(false);
            }        
        }

        /// <summary>
        /// Unknown question IDs are ignored.
        /// </summary>
        public void DeleteAnswerContainer(int aQuestionID)
        {
            if (m_userResultDrawHandlers.Contains(aQuestionID))
            {
                Debug.Log("DeleteAnswerContainer");
                m_userResultDrawHandlers.Remove(aQuestionID);
            }
        }

        public void StartSelectZones()
        {
            TestAnswerContainer answerContainer = FindCurrentAnswerContainer();
            answerContainer.resultAnalizer.StartSelectZones();
        }

        /// <summary>
        /// Same lookup as StartSelectZones, but calls HardCheck on the current question's analyser.
        /// </summary>
        public void CheckAgain()
        {
            TestAnswerContainer answerContainer = FindCurrentAnswerContainer();
            answerContainer.resultAnalizer.HardCheck();
        }

        private void UpdateIncomingPacket()
        {
            // Packets are copied out and the queue cleared under the lock, then applied without
            // it, so the lock is held only for the copy.
            List<BinaryStateChangedIn> ackPackets = new List<BinaryStateChangedIn>();
            lock (m_incomingPacketList)
            {
                for (int iInput = 0; iInput < m_incomingPacketList.Count; iInput++)
                {
                    ackPackets.Add(m_incomingPacketList[iInput]);
                }
                m_incomingPacketList.Clear();
            }

            for (int iAck = 0; iAck < ackPackets.Count; iAck++)
            {
                ApplyIncomingPacket(ackPackets[iAck]);
            }
        }

        private void ApplyIncomingPacket(BinaryStateChangedIn incoming)
        {
            BinaryStateParser stateParser = new BinaryStateParser(incoming.GetData(), 0, (int)incoming.GetSize());
            // Packets that fail parsing are logged and dropped.
            if (!stateParser.Analyse())
            {
                Debug.Log("OnBinaryStateChanged StatesChangedPacketIn alanyle is false");
                return;
            }

            string userName = incoming.GetSenderName();
            string filename = incoming.GetInternalName();
            List<DrawState> states = stateParser.GetStates();


            // The question ID is the text after "test_", then the part after its last underscore
            // if there is one: "a_test_3_7" gives "3_7" and then 7. A name without "test_" gives
            // 0, and a non-numeric remainder makes Convert.ToInt32 throw.
            string test = "test_";
            int firstTest = filename.IndexOf(test);
            int testID = 0;
            if (firstTest > -1)
            {
                string trimQuestionStr = filename.Substring(firstTest + test.Length);
                int lastUnderLine = trimQuestionStr.LastIndexOf('_');
                if (lastUnderLine > -1)
                {
                    trimQuestionStr = trimQuestionStr.Substring(lastUnderLine + 1);
                }
                testID = System.Convert.ToInt32(trimQuestionStr);
            }
            // Packets for the question last aborted are ignored.
            if (presentation.lastAbortedQuestionID == testID)
            {
                // чужой ответ
                return;
            }

            Debug.Log("testID = " + testID);

            // An answer to a later question advances presentation.questionID.
            if (testID > presentation.questionID)
            {
                presentation.questionID = testID;
            }

            // Taken before the student is added, so the first student to answer a question gets 0,
            // the second gets 1, and so on. A returning student keeps the number from their first
            // packet.
            int answerOrderNum = GetAnswerOrderNum(testID);

            TestAnswerContainer answerContainer = null;
            if (m_userResultDrawHandlers.Contains(testID))
            {
                answerContainer = (TestAnswerContainer)m_userResultDrawHandlers[testID];
            }
            else
            {
                answerContainer = new TestAnswerContainer();
                m_userResultDrawHandlers[testID] = answerContainer;
            }

            answerContainer.resultAnalizer.SetQuestionID(testID);

            StudentResult studentResult = null;
            if (answerContainer.usersResults.Contains(userName))
            {
                studentResult = (StudentResult)answerContainer.usersResults[userName];
            }
            else
            {
                studentResult = new StudentResult();
                studentResult.studentName = userName;
                studentResult.answerOrderNum = answerOrderNum;
                answerContainer.usersResults[userName] = studentResult;
            }

            studentResult.needUpdate = true;

            // The first packet creates the student's DrawHandler; later packets append their
            // states to it.
            if ( studentResult.drawedAnswer == null )
            {
                studentResult.drawedAnswer = new DrawHandler(states);
            }
            else
            {
                studentResult.drawedAnswer.AddUpdate(states);
            }
        }

        int GetAnswerOrderNum(int aTestID)
        {
            if (m_userResultDrawHandlers.Contains(aTestID))
            {
                // The number of students who have already answered, used as the next answer order;
                // unknown questions start at 0.
                return ((TestAnswerContainer)m_userResultDrawHandlers[aTestID]).usersResults.Count;
            }
            return 0;
        }

        public void OnBinaryStateChanged(object sender, EventArgs e)
        {
            BinaryStateChangedIn incoming = (BinaryStateChangedIn)sender;

            // Packets for other receiver types are ignored; the rest are only queued here and
            // applied later in Update.
            if (incoming.GetReceiverType() != BNT.BNT_TEACHER)
            {
                return;
            }

            lock (m_incomingPacketList)
            {
                m_incomingPacketList.Add(incoming);
            }
        }
    }
}
