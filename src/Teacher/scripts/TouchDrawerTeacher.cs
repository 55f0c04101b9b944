using System.Collections.Generic;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;

namespace Assets.Teacher.scripts
{
	/// <summary>
	/// The teacher's pen on the slide ("touchDraw"). Whenever the drawing has changed and no line
	/// is being drawn (a line or dot finished, a clear), the whole drawing is sent to the lecture
	/// as a binary state for receiver 1, which the projector and the students show as the
	/// teacher's ink. The whole state is sent, as the student sends an answer, so each packet
	/// replays on its own and its clear steps wipe the old ink.
	/// </summary>
	public class TouchDrawerTeacher : TouchDrawer
	{
		private const string INK_NAME = "teacher_ink";

		private int m_sentStatesCount = 0;
		private DrawState m_lastSentState = null;

		public override void Update()
		{
			base.Update();
			SendBinStateIfChanged();
		}

		private void SendBinStateIfChanged()
		{
			if (m_tappedNow || !m_drawHandler.HasTouchState())
			{
				return;
			}

			List<DrawState> states = m_drawHandler.GetFullState();
			DrawState lastState = states[states.Count - 1];
			if (states.Count == m_sentStatesCount && lastState == m_lastSentState)
			{
				return;
			}
			m_sentStatesCount = states.Count;
			m_lastSentState = lastState;

			BinaryStateGenerator binaryStateBuilder = new BinaryStateGenerator(states);
			Participator.Instance.GetTestsSession().SendBinaryStateOperation(
				binaryStateBuilder.GetBuffer(),
				binaryStateBuilder.GetBufferSize(),
				false, INK_NAME, TestsSession.RECEIVER_PROJECTOR);
		}
	}
}
