using System;
using UnityEngine;

namespace Assets.common
{
	/// <summary>
	/// One unit of work that TaskManager runs on its worker thread. Start does the work; IsDone
	/// turns true once Start has returned (or thrown), so the main thread can poll for the end.
	/// </summary>
	public abstract class TaskBase
	{
		private volatile bool m_done = false;
		private volatile bool m_stopped = false;

		public abstract void Start();

		/// <summary>
		/// Asks the task not to run: a task stopped before its turn comes is skipped and counts as
		/// done. A task that cannot be interrupted may override this to ignore the request.
		/// </summary>
		public virtual void Stop()
		{
			m_stopped = true;
		}

		public bool IsDone()
		{
			return m_done;
		}

		/// <summary>
		/// Called by TaskManager on its worker thread. An exception is logged, and the task still
		/// counts as done, so nobody waits for it for ever.
		/// </summary>
		internal void Run()
		{
			try
			{
				if (!m_stopped)
				{
					Start();
				}
			}
			catch (Exception e)
			{
				Debug.Log("TaskBase " + GetType().Name + " failed: " + e);
			}
			finally
			{
				m_done = true;
			}
		}
	}
}
