// Stands in for the scene files every role loads: the additive "disconnectWindowScene".
using Assets.common;
using UnityEngine;
using UnityEngine.Host;
using static Player.Kit;

namespace Player
{
	public static class CommonScenes
	{
		public const string DisconnectWindow = "disconnectWindowScene";

		public static void Register()
		{
			Engine.RegisterScene(DisconnectWindow, BuildDisconnectWindow);
		}

		/// <summary>Loaded on top of the running scene when the link drops: the "Connecting." popup (drawn by the
		/// running scene's window manager).</summary>
		static void BuildDisconnectWindow()
		{
			Obj("DisconnectWindow").AddComponent<DisconnectWindow>();
		}
	}
}
