/*
 * Sends the student's drawing to the teacher and projector, and swaps in drawings received from
 * the server. SendBinState serializes the whole current draw state with BinaryStateGenerator and
 * sends it as one named binary state. OnBinaryStateChanged handles incoming binary-state packets:
 * it parses them with BinaryStateParser into a fresh DrawHandler and replaces the drawing target's
 * handler. The Participator singleton is cached in Start and supplies the session used for
 * sending.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;

namespace Assets.Student
{
    /// <summary>
    /// Student drawing surface: sends the student's strokes to the server. The teacher's ink
    /// (receiver type 1, for the projector) is not taken onto it: RemoteDrawHandler draws that on
    /// its own layer, and here it would replace the student's own strokes for good.
    /// </summary>
    public class TouchDrawerStudent : TouchDrawer
    {
        Participator m_participator;

        protected override void Start()
        {
            m_participator = Participator.Instance;
            
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            BinaryStateManager.Instance.Unsubscribe(OnBinaryStateChanged);
        }

        /// <summary>
        /// Nothing is sent when the handler has no touch state. Otherwise the full state is sent,
        /// not only the changes.
        /// </summary>
        public void SendBinState(String aQuestion, int aQuestionID)
        {
            if (m_drawHandler.HasTouchState() == false)
                return;

            List <DrawState> changedStates = m_drawHandler.GetFullState();

            TestsSession testsSession = m_participator.GetTestsSession();
            BinaryStateGenerator binaryStateBuilder = new BinaryStateGenerator(changedStates);

            // The state is named from the question and answer id, e.g. question "q1" with id 3
            // gives "test_q1_answer_3". It is addressed to both projector and teacher.
            testsSession.SendBinaryStateOperation(
                binaryStateBuilder.GetBuffer(),
                binaryStateBuilder.GetBufferSize(),
                false, "test_" + aQuestion + "_answer_" + aQuestionID, TestsSession.RECEIVER_PROJECTOR_AND_TEACHER);

        }

        public void OnBinaryStateChanged(object sender, EventArgs e)
        {
            Server.BinaryStateChangedIn packetIn = (Server.BinaryStateChangedIn)sender;
            // Only packets whose receiver type equals RECEIVER_PROJECTOR are processed; every
            // other packet returns at once.
            if (packetIn.GetReceiverType() != TestsSession.RECEIVER_PROJECTOR)
            {
                return;
            }

            Update();

            BinaryStateParser parser = new BinaryStateParser(packetIn.GetData(), 0, (int)packetIn.GetSize());
            // When parsing fails, the current drawing is left as it was and a log line is written.
            bool res = parser.Analyse();
            if (res == false)
            {
                UnityEngine.Debug.Log("TouchDrawerStudent OnBinaryStateChanged analyse is false");
                return;
            }
            List<DrawState> states = parser.GetStates();
            DrawHandler newHandler = new DrawHandler();
		    newHandler.AddUpdate(states);

            // The new handler is built from the parsed states alone, so it replaces the previous
            // drawing rather than adding to it.
            m_drawingTarget.ChangeAndUpdateDrawHandler(newHandler);
        }
    }
}
