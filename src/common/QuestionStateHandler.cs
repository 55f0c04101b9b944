/*
 * Buffers question start and end notifications from Participator and passes them on to subscribers
 * during Update. SetHandlersToParticipator must be called first to connect the two. After that,
 * OnQuestionStarted and OnQuestionEnded each add a QuestionState and make it current, under the
 * list lock. Update takes out the pending list and raises the start or end event for each entry in
 * arrival order, under eventLock. Subscribe immediately sends the new handlers the latest state,
 * so a late subscriber still learns whether a question is open. Two locks are used: the list lock
 * for pending and current state, and eventLock for the delegate fields.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;
using System;

namespace Assets.common
{
    public class QuestionStateHandler
    {
        private static QuestionStateHandler instance = null;

        public static QuestionStateHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new QuestionStateHandler();
                }

                return instance;
            }

        }

        /// <summary>
        /// Reports whether Instance has been read at least once, without creating the instance.
        /// </summary>
        public static bool Created
        {
            get
            {
                if (instance == null)
                {
                    return false;
                }
                return true;
            }

        }

        EventHandler evOnQuestionStarted;
        EventHandler evOnQuestionEnded;
        QuestionState m_currentQuestionState;

        object eventLock = new object();

        List<QuestionState> m_listOfQuestionStates = new List<QuestionState>();

        public void SetHandlersToParticipator()
        {
            // Uses plain assignment, so anything those Participator fields held before is
            // replaced.
            AssemblyCSharp.Participator.Instance.evOnQuestionStarted = OnQuestionStarted;
            AssemblyCSharp.Participator.Instance.evOnQuestionEnded = OnQuestionEnded;
        }

        /// <summary>
        /// After this, SendMeCurrentState sends nothing until a new notification arrives.
        /// </summary>
        public void Clear()
        {
            lock (m_listOfQuestionStates)
            {
                m_listOfQuestionStates.Clear();
            }

            m_currentQuestionState = null;
        }

        public void Subscribe(EventHandler anEventHandlerStart, EventHandler anEventHandlerEnd = null)
        {
            // Removing the handlers first keeps each one registered only once when Subscribe is
            // repeated.
            Unsubscribe(anEventHandlerStart, anEventHandlerEnd);

            lock (eventLock)
            {
                if (anEventHandlerStart != null)
                {
                    evOnQuestionStarted += anEventHandlerStart;
                }

                if (anEventHandlerEnd != null)
                {
                    evOnQuestionEnded += anEventHandlerEnd;
                }
            }
            // Sends the latest state only to the handlers just passed in, not to every subscriber.
            SendMeCurrentState(anEventHandlerStart, anEventHandlerEnd);
        }

        public void Unsubscribe(EventHandler anEventHandlerStart, EventHandler anEventHandlerEnd = null)
        {
            lock (eventLock)
            {
                if (anEventHandlerStart != null)
                {
                    evOnQuestionStarted -= anEventHandlerStart;
                }
                if (anEventHandlerEnd != null)
                {
                    evOnQuestionEnded -= anEventHandlerEnd;
                }
            }
        }

        public void SendMeCurrentState(EventHandler anEventHandlerStart, EventHandler anEventHandlerEnd)
        {
            bool bIsQuestionStarted = false;
            object questionObject = null;

            // The state is copied under the lock and the handler is called after the lock is
            // released, so the handler does not hold the list lock.
            lock (m_listOfQuestionStates)
            {
                if (m_currentQuestionState == null)
                {
                    return;
                }
                bIsQuestionStarted = m_currentQuestionState.isStarted;
                questionObject = m_currentQuestionState.eventObject;
            }

            // Only the handler for the latest kind is called. If the last notification was an end,
            // a caller that gave only a start handler gets nothing.
            if (bIsQuestionStarted)
            {
                if (anEventHandlerStart != null)
                {
                    anEventHandlerStart(questionObject, null);
                }
            }
            else
            {				
                if (anEventHandlerEnd != null)
                {
                    anEventHandlerEnd(questionObject, null);
                }
            }
        }

        public void Update()
        {
            List<QuestionState> cacheList = new List<QuestionState>();

            // Copying and then clearing under the lock means notifications that arrive during
            // dispatch wait for the next Update and are not lost.
            lock (m_listOfQuestionStates)
            {
                for (int i = 0; i < m_listOfQuestionStates.Count; i++)
                {
                    cacheList.Add(m_listOfQuestionStates[i]);
                }
                m_listOfQuestionStates.Clear();
            }

            // Handlers run while eventLock is held, so a Subscribe on another thread waits until
            // dispatch finishes. For example, a start and then an end arriving between two Updates
            // both fire, in that order, in the next Update.
            lock (eventLock)
            {
                for (int i = 0; i < cacheList.Count; i++)
                {
                    if (cacheList[i].isStarted == true)
                    {
                        if (evOnQuestionStarted != null)
                        {
                            evOnQuestionStarted(cacheList[i].eventObject, null);
                        }
                    }
                    else
                    {
                        if (evOnQuestionEnded != null)
                        {
                            evOnQuestionEnded(cacheList[i].eventObject, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The sender is stored and later passed to subscribers as their sender; the EventArgs are
        /// discarded.
        /// </summary>
        protected void OnQuestionStarted(object sender, EventArgs e)
        {
            QuestionState currentQuestionState = new QuestionState();
            currentQuestionState.isStarted = true;
            currentQuestionState.eventObject = sender;

            lock (m_listOfQuestionStates)
            {
                m_listOfQuestionStates.Add(currentQuestionState);
                m_currentQuestionState = currentQuestionState;
            }
        }

        /// <summary>
        /// Mirrors OnQuestionStarted with isStarted false, so the end becomes the current state a
        /// new subscriber receives.
        /// </summary>
        protected void OnQuestionEnded(object sender, EventArgs e)
        {	
			QuestionState currentQuestionState = new QuestionState();
			currentQuestionState.isStarted = false;
			currentQuestionState.eventObject = sender;
			
			lock (m_listOfQuestionStates)
			{
				m_listOfQuestionStates.Add(currentQuestionState);
				m_currentQuestionState = currentQuestionState;
			}
        }
    }
}
