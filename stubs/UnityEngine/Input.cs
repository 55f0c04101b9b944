// Stand-in for the game engine's Input: mouse, touches and buttons come from the host's typed commands (Engine.Click, Touch, Drag, Key).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>The state of one frame; positions in the engine's screen pixels, origin bottom-left, y up.</summary>
	public static class Input
	{
		internal static Vector3 s_mouse;
		internal static readonly bool[] s_down = new bool[3], s_up = new bool[3];
		internal static readonly List<Touch> s_touches = new List<Touch>();
		internal static readonly HashSet<string> s_buttons = new HashSet<string>();

		public static Vector3 mousePosition => s_mouse;
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_down[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_up[button];
		public static int touchCount => s_touches.Count;
		public static Touch GetTouch(int index) => s_touches[index];

		/// <summary>When true (the default) a touch also moves and presses the mouse, and clicks the GUI.</summary>
		public static bool simulateMouseWithTouches { get; set; } = true;

		/// <summary>Virtual buttons of the default input settings: "Cancel" (escape), "Submit" (return), or a name given to Engine.Key.</summary>
		public static bool GetButtonDown(string buttonName) => s_buttons.Contains(buttonName);

		internal static void Reset()
		{
			for (int i = 0; i < 3; i++)
				s_down[i] = s_up[i] = false;
			s_touches.Clear();
			s_buttons.Clear();
		}
	}
}
