/*
 * Shows one student message at a time in an animated banner. A new message is shown at once and
 * restarts a five-second idle timer. While the object is enabled, a coroutine steps through the
 * list Messages keeps every five seconds, but only when it holds more than one message, and tells
 * the tests session which index is shown. SetNewMessage only stores the text and fires the
 * animator trigger; ApplyNewMessage is public and not called here, and it copies that text into
 * the labels.
 */
using Assets.Server;
using AssemblyCSharp;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Teacher.scripts
{
    public class OneMessageController : MonoBehaviour
    {
        private const string _TRIGGER_NAME = "action";
        private const float _TIME = 5f; //seconds

        [SerializeField]
        private Messages _messages;
        [SerializeField]
        private Text _txtTime;
        [SerializeField]
        private Text _txtAuthor;
        [SerializeField]
        private Text _txtText;
        [SerializeField]
        private Animator _animator;

        private float _timer;
        private Coroutine _cor;
        private int _index;

        private string _newTime;
        private string _newAuthor;
        private string _newText;

        // Update is called once per frame
        void Update()
        {
            // The idle timer is frozen while the rotation coroutine runs.
            if (_cor != null)
            {
                return;
            }
            if (_timer < _TIME)
            {
                _timer += Time.deltaTime;
            }
            else
            {
                // After _TIME seconds without a new message, rotation starts again.
                _cor = StartCoroutine(WaitAndChandeMessage(_TIME));
            }
        }

        public void ApplyNewMessage()
        {
            _txtTime.text = _newTime;
            _txtAuthor.text = _newAuthor;
            _txtText.text = _newText;
        }

        private void SetNewMessage(Messages.StudentMessage message)
        {
            _newTime = message.time;
            _newAuthor = message.author;
            _newText = message.text;

            _animator.SetTrigger(_TRIGGER_NAME);
        }

        /// <summary>
        /// Stopping the rotation keeps a new message up for at least _TIME seconds before Update
        /// restarts it.
        /// </summary>
        public void OnNewMessage(Messages.StudentMessage message)
        {
            SetNewMessage(message);
            _timer = 0f;
            if (_cor != null)
            {
                StopCoroutine(_cor);
                _cor = null;
            }
        }

        private void ChangeMessage(int index)
        {
            Messages.StudentMessage m = _messages.GetStudentMessageByIndex(index);
            SetNewMessage(m);
            // Tells the session which stored message index is now shown.
            Participator.Instance.GetTestsSession().SendEnqueueMessageNumber(index);
        }

        private IEnumerator WaitAndChandeMessage(float time)
        {
			while (gameObject.activeSelf)
			{
				yield return new WaitForSeconds(time);

				int len = _messages.GetStudentMessagesLength();
				if (len > 1)
				{
					// With 3 messages the index runs 0, 1, 2, 0 and so on; a new message does not
					// reset it.
					if (_index >= len)
					{
						_index = 0;
					}
					ChangeMessage(_index);
					_index++;
				}
			}

			// The loop exits only when the object is inactive, and the handle is cleared so Update
			// can start a new coroutine.
			_cor = null;
		}

        void OnDisable()
        {
            StopCoroutine(WaitAndChandeMessage(_TIME));
            _cor = null;
        }

        void OnEnable()
        {
            // Moves the banner to the front among its siblings, then starts rotating at once.
            this.transform.SetAsLastSibling();
            _cor = StartCoroutine(WaitAndChandeMessage(_TIME));
        }
    }
}
