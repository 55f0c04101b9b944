using System;

namespace AssemblyCSharp
{
    // Класс хранит информацию о проблемах в соединении с сервером
	public class NetProblemInfo
	{
		public bool isNetProblem = false;
		/// <summary>
		/// Set when the object is created, so it holds the creation time until reassigned.
		/// </summary>
		public DateTime netProblemStartTime = DateTime.Now;
	}
}
