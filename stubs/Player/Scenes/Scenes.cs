// Stands in for the engine's build settings: the scenes by the names the scripts load, and each role's first scene.
namespace Player
{
	/// <summary>
	/// The scene builders, one file per role. Tests build a scene through the player as the engine loads it:
	/// Engine.Init(folder); Scenes.RegisterAll(); Engine.LoadScene("login"); then Engine.Step/RunUntil.
	/// (Calling a builder outside LoadScene would wake each component before its fields are filled.)
	/// </summary>
	public static class Scenes
	{
		/// <summary>The scene a role starts on; null for an unknown role.</summary>
		public static string First(string role)
		{
			switch (role)
			{
				case "student": return StudentScenes.Login;
				case "teacher": return TeacherScenes.TeacherKey;
				case "projector": return ProjectorScenes.ProectorKey;
				default: return null;
			}
		}

		public static void RegisterAll()
		{
			CommonScenes.Register();
			StudentScenes.Register();
			TeacherScenes.Register();
			ProjectorScenes.Register();
		}
	}
}
