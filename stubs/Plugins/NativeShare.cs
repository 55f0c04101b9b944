// Stand-in for the NativeShare plugin (the OS share sheet): Share logs what would be shared.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	readonly List<string> m_files = new List<string>();
	string m_subject = string.Empty, m_text = string.Empty;

	public NativeShare AddFile(string filePath, string mime = null)
	{
		if (!string.IsNullOrEmpty(filePath))
			m_files.Add(mime == null ? filePath : filePath + " (" + mime + ")");
		return this;
	}

	public NativeShare SetSubject(string subject)
	{
		m_subject = subject ?? string.Empty;
		return this;
	}

	public NativeShare SetText(string text)
	{
		m_text = text ?? string.Empty;
		return this;
	}

	public void Share()
	{
		string what = "subject: " + m_subject + "\nfiles: " + string.Join(", ", m_files) + "\ntext: " + m_text;
		Debug.Log("NativeShare: " + what);
	}
}
