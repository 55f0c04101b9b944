/*
 * Projector role that stores the code, updated by SetCode, which Login sends to the session's
 * projector login; Update does nothing.
 */
using AssemblyCSharp;

namespace Assets.Server
{
    public class Projecter:IParticipator
    {
        private int m_code;

        public Projecter(int code) {
            m_code = code;
        }

        public void Login(TestsSession session) {
            session.LoginAsProjecter(m_code);
        }

        public void SetCode(int code) {
            m_code = code;
        }

        public void Update() { }
    }
}
