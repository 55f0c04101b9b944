/*
 * Contract for objects that log into a TestsSession, update, and accept an integer code.
 */
using AssemblyCSharp;

namespace Assets.Server
{
    public interface IParticipator
    {
        void Login(TestsSession session);

        void Update();

        void SetCode(int code);
    }
}
