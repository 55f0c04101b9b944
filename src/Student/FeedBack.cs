/*
 * Sends a student's typed message to the teacher through the current tests session, stamped with
 * the hour and minute and with the name cached in Start, then clears the field.
 */
using UnityEngine;
using AssemblyCSharp;
using UnityEngine.UI;

namespace Assets.Student
{
	public class FeedBack : MonoBehaviour 
	{
		public GameObject canvas;

		public InputField textField;

		private string m_author;

		void Start () 
		{
			m_author = Participator.Instance.GetStudent().GetName();
		}

		public void SendMessageToTeacher()
		{
			// Empty text is dropped without sending anything.
			if (textField.text.Length == 0)
			{
				return;
			}

			Participator.Instance.GetTestsSession().SendMessageToTeacher (
			        System.DateTime.Now.ToString("HH:mm"),
			        m_author,
			        textField.text);

			textField.text = string.Empty;
		}
	}
}
