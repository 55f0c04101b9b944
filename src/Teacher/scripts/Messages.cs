/*
 * Collects messages students send to the teacher. A packet handler queues the work to the main
 * thread. There a template row is cloned into the list and filled with time, author and text, and
 * a StudentMessage copy is kept for OneMessageController to rotate through. The lists are static
 * but created anew in each Start, so every instance shares them and a new Start drops earlier
 * messages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Server;
using Assets.common;

namespace Assets.Teacher.scripts
{
    public class Messages : MonoBehaviour
    {
		private const int _AUTHOR_NAME_LENGHT = 10;
        public GameObject oneMessage;
        public GameObject backgroundaAllMessages;
        public GameObject message;

        /// <summary>
        /// Static and shared by every instance; the clones and the stored messages are added in the
        /// same order, so index i refers to the same message in both.
        /// </summary>
        private static List<GameObject> _messages;
        private static List<StudentMessage> _studentMessages;

        void Start()
        {
            _messages = new List<GameObject>();
            _studentMessages = new List<StudentMessage>();
        }

        public List<StudentMessage> GetStudentMessages()
        {
            return _studentMessages;
        }

        public StudentMessage GetStudentMessageByIndex(int index)
        {
            return _studentMessages[index];
        }

        public int GetStudentMessagesLength()
        {
            return _studentMessages.Count;
        }

        public void OnSendMessageToTeacher(object sender, System.EventArgs e)
        {
            MessageToTeacherIn packetIn = (MessageToTeacherIn)sender;

			DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
			{
				OnSendMessageToTeacherAction(packetIn);
			});
		}

		private void OnSendMessageToTeacherAction(MessageToTeacherIn packetIn)
		{
			// Locks on the shared clone list while a row and its StudentMessage are added
			// together.
			lock (_messages)
			{
				string author = packetIn.GetAuthor();
				string time = packetIn.GetTime();
				string txt = packetIn.GetText();

				// An author of "ABCDEFGHIJKL" (12 characters) becomes "ABCDEFGHIJ." and then
				// "ABCDEFGHIJ.:"; a name of 10 characters or fewer only gets the colon.
				if (author.Length > _AUTHOR_NAME_LENGHT)
				{
					author = author.Substring(0, _AUTHOR_NAME_LENGHT) + ".";
				}

				author += ":";

				GameObject messageClone = Instantiate(message) as GameObject;

				if (messageClone != null)
				{
					// Places the clone beside the template; false keeps its local layout rather
					// than its world position.
					messageClone.transform.SetParent(message.transform.parent, false);
					messageClone.SetActive(true);
					messageClone.transform.Find("PnlLeft").Find("Time").GetComponent<Text>().text
									= time;
					messageClone.transform.Find("PnlLeft").Find("Author").GetComponent<Text>().text
									= author;
					messageClone.transform.Find("PnlRight").Find("Text").GetComponent<Text>().text
									= txt;

					_messages.Add(messageClone);
					// The stored author is the shortened one with the colon, as shown in the row.
					StudentMessage m = new StudentMessage(packetIn.GetTime(),
														  author,
															packetIn.GetText());
					_studentMessages.Add(m);
					// The single-message banner shows this message at once.
					oneMessage.GetComponent<OneMessageController>().OnNewMessage(m);
				}
			}
		}

        public struct StudentMessage
        {
            public string time;
            public string author;
            public string text;

            public StudentMessage(string time, string author, string text)
            {
                this.time = time;
                this.author = author;
                this.text = text;
            }
        }
    }
}
