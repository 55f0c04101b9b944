using AssemblyCSharp;

namespace Assets.Server
{
	/// <summary>
	/// Upload-only role: the teacher's file screen logs in with it to send a presentation to the
	/// server. It joins no lecture, so it has no code and nothing to do per frame.
	/// </summary>
	public class Uploader : IParticipator
	{
		public void Login(TestsSession session)
		{
			session.LoginAsUploader();
		}

		/// <summary>
		/// The upload session always logs in with code 0 (TestsSession.LoginAsUploader), so a key
		/// the server sends is not kept.
		/// </summary>
		public void SetCode(int code)
		{
		}

		public void Update()
		{
		}
	}
}
