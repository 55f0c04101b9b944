using System;
using UnityEngine;

namespace Assets.common
{
	/// <summary>
	/// Sends the quiz results by e-mail. The app has no mail server of its own: it hands a
	/// prepared message (address, subject, the short and the full CSV table in the body) to the
	/// device's mail program through a mailto: link.
	/// </summary>
	public class CMailer
	{
		private static CMailer m_instance;

		public static CMailer GetInstance()
		{
			if (m_instance == null)
			{
				m_instance = new CMailer();
			}
			return m_instance;
		}

		public void SendMailTo(string anAddress, string aCSV, string aCSVShort)
		{
			string subject = GlobalConsts.APP_COMPLEX_NAME + " " + Translate.Instance.T("Results");
			string body = aCSVShort + "\r\n\r\n" + aCSV;
			Application.OpenURL("mailto:" + anAddress
				+ "?subject=" + Uri.EscapeDataString(subject)
				+ "&body=" + Uri.EscapeDataString(body));
		}
	}
}
