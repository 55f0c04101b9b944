/*
 * Shows one toast message at a time on a fading panel and queues up to three more. Show either
 * queues behind the visible message, cutting its remaining time to the short timer, or replaces
 * everything at once. Update counts _timer down, fades alpha over the last 0.3 s, then shows the
 * next queued text or deactivates the object. When _noFadedId reaches 0 the countdown stops and
 * the message stays until Show or Clear.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace App.Component
{
    [AddComponentMenu("UI/Notify")]
    public class Notify : UIBehaviour
    {
        public Image background;
        public Image imgIcon;
        public Text message;
        public CanvasGroup canvasGroup;

        private const float _SHOW_TIMER = 3f;
        private const float _SHOW_TIMER_SHORT = .8f;
        private const float _FADE_TIMER = .3f;
        private const int _MAX_MESSAGE_QUEUE = 3;

        /// <summary>
        /// Seconds left for the visible message; zero or less means nothing is showing and Update
        /// returns at once.
        /// </summary>
        private float _timer;
        /// <summary>
        /// -1 means every message fades; 0 freezes the timer on the current message; N&gt;0 counts
        /// the dequeues left until the non-fading message is shown.
        /// </summary>
        private int _noFadedId = -1;
        private readonly Queue<string> _messagesQueue = new Queue<string>();

        protected Notify()
        {
        }

        protected override void Start()
        {
            base.Start();
            // A message shown before Start (the object started inactive) stays on.
            if (_timer <= 0)
            {
                canvasGroup.alpha = 0;
                gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            if (_timer <= 0)
            {
                return;
            }

            if (_noFadedId != 0)
            {
                _timer -= Time.deltaTime;
            }

            if (_timer > 0)
            {
                if (_timer < _FADE_TIMER)
                {
                    // Example: with 0.15 s left, alpha is 0.15 / 0.3 = 0.5.
                    SetAlpha(_timer / _FADE_TIMER);
                }
            }
            else if (_messagesQueue.Count > 0)
            {
                message.text = DequeueMessage();
                // Messages with more still queued behind them get 0.8 s each so the queue drains
                // quickly; the last one gets the full 3 s.
                _timer = _messagesQueue.Count > 0 ? _SHOW_TIMER_SHORT : _SHOW_TIMER;
                SetAlpha(1f);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void Show(string mess, bool fade = true)
        {
            // Queue only while a fading message is on screen; a frozen or pending non-fading
            // message is replaced instead.
            if (_timer > 0 && _noFadedId < 0)
            {
                if (_messagesQueue.Count >= _MAX_MESSAGE_QUEUE)
                {
                    DequeueMessage();
                }
                _messagesQueue.Enqueue(mess);
                if (_timer > _SHOW_TIMER_SHORT)
                {
                    _timer = _SHOW_TIMER_SHORT;
                }
            }
            else
            {
                _messagesQueue.Clear();
                _noFadedId = -1;
                message.text = mess;
                _timer = _SHOW_TIMER;
                SetAlpha(1);
                gameObject.SetActive(true);
            }

            if (!fade)
            {
                _noFadedId = _messagesQueue.Count;
            }
        }

        public void Clear()
        {
            if (_timer > 0)
            {
                // Restarting at the fade length fades the panel out over 0.3 s; with the queue
                // cleared, Update then deactivates it.
                _timer = _FADE_TIMER;
            }
            else
            {
                gameObject.SetActive(false);
            }

            _noFadedId = -1;
            _messagesQueue.Clear();
        }

        private string DequeueMessage()
        {
            if (_noFadedId > 0)
            {
                _noFadedId--;
            }
            return _messagesQueue.Count > 0 ? _messagesQueue.Dequeue() : null;
        }

        private void SetAlpha(float value)
        {
            canvasGroup.alpha = value;
        }
    }
}
