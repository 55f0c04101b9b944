using System.Collections.Generic;
using System.Threading;

namespace Assets.common
{
	/// <summary>
	/// Runs tasks off the main thread, one after another in the order they were added, on one
	/// background worker thread that starts with the first task.
	/// </summary>
	public class TaskManager
	{
		private static TaskManager instance = null;
		private static readonly object instanceLock = new object();

		private readonly Queue<TaskBase> m_tasks = new Queue<TaskBase>();
		private Thread m_worker = null;

		public static TaskManager Instance
		{
			get
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						instance = new TaskManager();
					}
					return instance;
				}
			}
		}

		public void AddTask(TaskBase aTask)
		{
			lock (m_tasks)
			{
				m_tasks.Enqueue(aTask);
				if (m_worker == null)
				{
					m_worker = new Thread(RunTasks);
					m_worker.IsBackground = true;
					m_worker.Name = "TaskManager";
					m_worker.Start();
				}
				Monitor.Pulse(m_tasks);
			}
		}

		private void RunTasks()
		{
			while (true)
			{
				TaskBase task;
				lock (m_tasks)
				{
					while (m_tasks.Count == 0)
					{
						Monitor.Wait(m_tasks);
					}
					task = m_tasks.Dequeue();
				}
				task.Run();
			}
		}
	}
}
