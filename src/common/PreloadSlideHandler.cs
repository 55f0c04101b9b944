/*
 * Keeps the latest slide number to preload that arrived in a packet, and passes it to subscribed
 * handlers on the next Update call instead of when the packet arrives. OnPreloadSlide stores a
 * changed number and raises a flag. Update clears the flag and raises the event once, passing the
 * number as the sender. Subscribe replays the current number to the new handler. One lock object
 * guards all of this state, and zero means there is no slide to preload.
 */
using UnityEngine;
using System;
using Assets.Server;

namespace Assets.common
{
    public class PreloadSlideHandler
    {

        private static PreloadSlideHandler instance = null;

        public static PreloadSlideHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PreloadSlideHandler();
                }

                return instance;
            }

        }

        EventHandler evOnPreloadSlide;
        object eventLock = new object();
        int m_currentSlideNumToPreload;
        bool m_updatedSlideNum;

        public void Clear()
        {
            lock (eventLock)
            {
                m_currentSlideNumToPreload = 0;
                m_updatedSlideNum = false;
            }
        }

        public void Subscribe(EventHandler anEventHandlerStart)
        {
            // Removing the handler first means it stays registered only once, even if Subscribe is
            // called again with the same handler.
            Unsubscribe(anEventHandlerStart);

            lock (eventLock)
            {
                if (anEventHandlerStart != null)
                {
                    evOnPreloadSlide += anEventHandlerStart;
                }
            }
            SendMeCurrentState(anEventHandlerStart);
        }

        public void Unsubscribe(EventHandler anEventHandlerStart)
        {
            lock (eventLock)
            {
                if (anEventHandlerStart != null)
                {
                    evOnPreloadSlide -= anEventHandlerStart;
                }
            }
        }

        public void SendMeCurrentState(EventHandler anEventHandlerStart)
        {
            lock (eventLock)
            {
                // Zero counts as nothing to preload, so a new subscriber gets no call until a
                // packet has set a nonzero number.
                if (m_currentSlideNumToPreload != 0)
                {
                    if (anEventHandlerStart != null)
                    {
                        anEventHandlerStart(m_currentSlideNumToPreload, null);
                    }
                }
            }
        }

        public void Update()
        {
            lock (eventLock)
            {
                // The flag makes each change go out only once; handlers run inside the lock, on
                // whichever thread calls Update.
                if (m_currentSlideNumToPreload != 0 && m_updatedSlideNum)
                {
                    m_updatedSlideNum = false;
                    if (evOnPreloadSlide != null)
                    {
                        evOnPreloadSlide(m_currentSlideNumToPreload, null);
                    }
                }
            }
        }

        public void OnPreloadSlide(PreloadSlideIn aPacket)
        {
            lock (eventLock)
            {
                // Only a different number sets the flag. For example, packets carrying 3, 3 and
                // then 5 before one Update produce a single event with 5.
                if (aPacket.GetPreloadSlideNum() != m_currentSlideNumToPreload)
                {
                    m_updatedSlideNum = true;
                    m_currentSlideNumToPreload = aPacket.GetPreloadSlideNum();
                }
            }
        }
    }
}
