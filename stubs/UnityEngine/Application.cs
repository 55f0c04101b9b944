// Stand-in for the game engine's application services: Application, PlayerPrefs, SystemInfo, Debug, WWW, Time, Screen, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.Host;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
		WP8Player = 20, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 21
	}

	public enum SystemLanguage { English = 10, Russian = 30, Unknown = 42 }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static string persistentDataPath => Engine.PersistentDataPath;
		public static string version => Engine.Version;
		public static RuntimePlatform platform => Engine.Platform;
		public static SystemLanguage systemLanguage => Engine.SystemLanguage;

		/// <summary>At the end of the frame: destroys the scene's objects, then runs the builder registered for the name.</summary>
		public static void LoadLevel(string name) => Engine.QueueLoad(name, false);
		public static void LoadLevelAdditive(string name) => Engine.QueueLoad(name, true);

		/// <summary>No browser here: the URL goes to the log and to Engine.OpenedUrls.</summary>
		public static void OpenURL(string url)
		{
			Engine.AddOpenedUrl(url);
			Debug.Log("OpenURL: " + url);
		}
	}

	/// <summary>Kept as JSON in the host's data folder (prefs.json); Save writes it.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		static string s_file;

		internal static void Load(string folder)
		{
			lock (s_values)
			{
				s_values.Clear();
				s_file = Path.Combine(folder, "prefs.json");
				if (!File.Exists(s_file))
					return;
				foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_file)))
				{
					if (p.Value.ValueKind == JsonValueKind.String)
						s_values[p.Key] = p.Value.GetString();
					else if (p.Value.TryGetInt32(out int i))
						s_values[p.Key] = i;
					else
						s_values[p.Key] = p.Value.GetSingle();
				}
			}
		}

		public static bool HasKey(string key) { lock (s_values) return s_values.ContainsKey(key); }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) { lock (s_values) return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) => GetString(key, string.Empty);
		public static string GetString(string key, string defaultValue) { lock (s_values) return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { lock (s_values) s_values[key] = value; }
		public static void SetString(string key, string value) { lock (s_values) s_values[key] = value; }

		public static void Save()
		{
			lock (s_values)
				if (s_file != null)
					File.WriteAllText(s_file, JsonSerializer.Serialize(s_values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public static class SystemInfo
	{
		static string s_id;

		/// <summary>Made once per data folder (a random GUID in hex) and kept there in device-id.txt.</summary>
		public static string deviceUniqueIdentifier => s_id;

		internal static void Load(string folder)
		{
			string file = Path.Combine(folder, "device-id.txt");
			s_id = null;
			if (File.Exists(file))
				s_id = File.ReadAllText(file).Trim();
			if (string.IsNullOrEmpty(s_id))
			{
				s_id = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, s_id);
			}
		}
	}

	/// <summary>Writes to Engine.Log (standard error unless the host sets it); safe from any thread.</summary>
	public static class Debug
	{
		internal static void Write(string level, string text)
		{
			lock (Engine.LoggedErrors)
			{
				if (level == "Error")
					Engine.LoggedErrors.Add(text);
				Engine.Log?.WriteLine((level == "Log" ? string.Empty : level + ": ") + text);
				Engine.Log?.Flush();
			}
		}

		public static void Log(object message) => Write("Log", message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Write("Warning", message?.ToString() ?? "Null");
		public static void LogError(object message) => Write("Error", message?.ToString() ?? "Null");
		public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
		/// <summary>The exception and its stack, without the frames of the reflection call that sent the message.</summary>
		public static void LogException(Exception e)
		{
			var frames = (e.StackTrace ?? string.Empty).Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"));
			Write("Error", e.GetType().Name + ": " + e.Message + Environment.NewLine + string.Join("\n", frames).TrimEnd());
		}
	}

	/// <summary>A real HTTP GET in the background; yield it in a coroutine to wait for it.</summary>
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_task;
		byte[] m_bytes;
		string m_error;

		public WWW(string url)
		{
			this.url = url;
			m_task = Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage r = await s_client.GetAsync(url))
					{
						m_bytes = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode)
							m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					m_error = e.Message;
				}
			});
		}

		public string url { get; }
		public bool isDone => m_task.IsCompleted;
		public override bool keepWaiting => !isDone;
		public string error => isDone ? m_error : null;
		public byte[] bytes => isDone ? m_bytes ?? new byte[0] : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public void Dispose() { }
	}

	/// <summary>Time of the host's frame loop.</summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static float dpi { get; internal set; } = 96;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	/// <summary>Components the scenes carry that do nothing here (nothing is rendered, heard or simulated).</summary>
	public sealed class Camera : Behaviour { }
	public sealed class AudioListener : Behaviour { }
	public class Collider2D : Behaviour { }
	public sealed class BoxCollider2D : Collider2D { }
	public sealed class Collision2D { }

	public sealed class Rigidbody2D : Component
	{
		public bool isKinematic { get; set; }
	}

	/// <summary>No animation clips are in the project: triggers set are kept (triggers) for the host to read, and the
	/// animation event of the clip a trigger plays (events, scene data: the script method it calls) runs at once.</summary>
	public sealed class Animator : Behaviour
	{
		public readonly List<string> triggers = new List<string>();
		public readonly Dictionary<string, Action> events = new Dictionary<string, Action>();
		public void SetTrigger(string name)
		{
			triggers.Add(name);
			if (events.TryGetValue(name, out Action clipEvent))
				clipEvent();
		}
	}
}
