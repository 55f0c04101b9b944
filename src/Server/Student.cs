/*
 * Holds a student's code and name and logs in with them through session.LoginAsStudent. The
 * setters change the values the next Login sends. Update does nothing.
 */
using AssemblyCSharp;

 namespace Assets.Server
{
    /// <summary>
    /// Holds the identity used by Login; nothing is sent until Login is called with a session.
    /// </summary>
    public class Student : IParticipator
    {
        public Student(int code, string name)
        {
            m_code = code;
            m_name = name;
        }
        public void Login(TestsSession session)
        {
            session.LoginAsStudent(m_code, m_name);
        }
        public string GetName()
        {
            return m_name;
        }

        public int GetCode()
        {
            return m_code;
        }
        public void SetCode(int code)
        {
            m_code = code;
        }

        public void SetName(string aName)
        {
            m_name = aName;
        }

        public void Update()
        {
            
        }

        private int m_code;
        private string m_name;
    }
}
