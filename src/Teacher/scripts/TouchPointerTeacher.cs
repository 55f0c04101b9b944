using AssemblyCSharp;
using Assets.common.draw;

namespace Assets.Teacher.scripts
{
	/// <summary>
	/// The teacher's laser pointer: BaseTouchPointer follows the mouse and reports the position
	/// as fractions of the slide; this sends it to the lecture (OUT 13), which the projector
	/// draws as its cursor.
	/// </summary>
	public class TouchPointerTeacher : BaseTouchPointer
	{
		protected override void SendChangePointer(bool isVisible, float x, float y)
		{
			Participator.Instance.GetTestsSession().SendChangePointer(isVisible, x, y);
		}
	}
}
