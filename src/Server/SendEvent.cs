/*
 * Wraps an AutoResetEvent so that Set is refused once the event has been closed; Close and Set
 * lock the same object, so a Set cannot land on a handle in the middle of closing. Each Set
 * releases one waiter. WaitOne takes no lock.
 */
using System.Threading;

 namespace Assets.Server
{
    public class SendEvent
    {
        public SendEvent(bool initialState)
        {
            m_event = new AutoResetEvent(initialState);
        }

        public void Close()
        {
            lock ( m_event )
            {
                isClosed = true;
                m_event.Close();
            }
        }

        public bool WaitOne()
        {
            return m_event.WaitOne();
        }
        public bool Set()
        {
            lock (m_event)
            {
                // Returns false rather than touching the closed handle.
                if (isClosed)
                    return false;
                return m_event.Set();
            }
        }
        private AutoResetEvent m_event;
        private bool isClosed;

    }
}
