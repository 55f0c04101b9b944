/*
 * A single shared countdown driven by Unity's game time. RestartTimer records the start and
 * SetTimeLimit gives the length in whole seconds. The owner must call Update each frame, since
 * this is not a component, and Update fires TimerCompleted once the time runs out. GetMinutes and
 * GetSeconds split the time left for display.
 */
using UnityEngine;

namespace Assets.common
{
	public class CTimer
	{
		static private CTimer m_instance = null;
		
		private bool m_playing;
		private float m_startTime;
		private int m_timeLimit;
		public System.Action<CTimer> TimerCompleted;
		
		public static CTimer GetInstance()
		{
			if(m_instance == null)
			{
				m_instance = new CTimer();
			}
			return m_instance;
		}
		
		public void RestartTimer()
		{
			m_playing = true;
			m_startTime = Time.time;
		}
		
		public void StopTimer()
		{
			m_playing = false;
		}

		public void SetTimeLimit(int aSeconds)
		{
			m_timeLimit = aSeconds;
		}

		public int GetSeconds()
		{
			// With a limit of 90, 5.5 s after a restart 84.5 s are left: minutes is 1 and this
			// returns 24. A stopped or expired timer gives 0.
			float deltaTime = m_timeLimit- (Time.time - m_startTime);			
			if (deltaTime <= 0 || !m_playing)
			{
				return 0;
			}
			int minutes = Mathf.FloorToInt(deltaTime/60);
			int seconds = Mathf.FloorToInt(deltaTime - minutes * 60);
			
			return seconds;
		}

	    public int GetMinutes()
	    {
	        float deltaTime = m_timeLimit - (Time.time - m_startTime);
	        if (deltaTime <= 0 || !m_playing)
	        {
	            return 0;
	        }
	        int minutes = Mathf.FloorToInt(deltaTime / 60);

	        return minutes;
	    }

		public void Update()
		{
			if (!m_playing)
			{
				return;
			}
			float deltaTime = Time.time - m_startTime;
			if (deltaTime > m_timeLimit)
			{
				// StopTimer runs only when a handler exists, and runs after it, so a handler that
				// calls RestartTimer is stopped again; with no handler, the timer stays playing.
				if (TimerCompleted != null)
				{
					TimerCompleted(this);
					StopTimer();
				}
			}
		}
	}
}
