// Stand-in for the game engine's host side: the frame loop, scene loading, typed input and the screen list that the player and the tests drive.
/*
 HOST API: UnityEngine.Host.Engine (static). Call it from one thread, the frame loop's (input commands and ClickText may
 come from another thread: they only queue). Engine state is global: tests that use it must not run in parallel.

 Set-up
   Init(dataFolder, width = 1024, height = 768)  resets everything: objects, scenes, time, input, GUI focus, loaded assets,
       logs; creates dataFolder; loads PlayerPrefs (prefs.json) and the device id (device-id.txt) from it;
       Application.persistentDataPath = dataFolder/persistent. Platform, SystemLanguage, Version go back to their defaults.
   Platform (RuntimePlatform.LinuxPlayer), SystemLanguage (English), Version ("1.0"): settable, read by Application.
   SetScreen(width, height, dpi = 96)            Screen.width/height/dpi.
   Log (TextWriter, default Console.Error)        where Debug.Log/LogError/LogException write; Errors: the errors logged.
   RegisterScene(name, Action builder)            the builder creates the scene's GameObjects (Application.LoadLevel(name));
                                                  Awake/OnEnable wait until it returns, so it may fill fields after AddComponent.
   LoadScene(name)                                Application.LoadLevel: at once outside a frame, else at the end of it.
   CreatePrefab(name)                             a GameObject outside the scene (no messages, not found) to Instantiate.
   Layout(gameObject, x, y, w, h)                 places a uGUI object on the screen (GUI coordinates), since no canvas
                                                  layout runs; then Click(x, y) reaches it and the screen list shows its rect.
   Quit()                                         OnApplicationQuit, PlayerPrefs.Save, destroys every object.
 Frames
   Step(deltaTime = 1/30)   one frame: the next queued input, Start, Update, coroutines, Invoke, LateUpdate, OnGUI passes
                            (the screen list), then deferred Destroy and level loads.
   RunFor(seconds, dt)      steps through simulated time (no waiting). RunUntil(condition, timeoutSeconds, dt) steps,
                            pacing to real time (for network replies), until condition is true; false on timeout.
 Input (GUI coordinates: origin top-left, y down; Input.mousePosition is the engine's y up). Each command queues frames;
 each Step takes the next one.
   Click(x, y)              frame 1: mouse down (GetMouseButtonDown) and the GUI press; frame 2: mouse up and the
                            release. As in the engine, a GUI.Button/Toggle/SelectionGrid cell answers at the release over
                            the control pressed, a uGUI Button/Toggle/pointer-click handler at the release over the object
                            pressed; a text field or InputField takes the keyboard at the press. The topmost uGUI
                            graphic under the point takes the press for the control at or above it, and blocks what lies behind
                            (not under a CanvasGroup whose blocksRaycasts is off).
   ClickText(text)          the first clickable item of the current screen list, in click order, whose text (or uGUI
                            object name) equals text, else contains it, else whose image name contains it: a uGUI Button
                            is pressed, then released (onClick), else it is clicked at its centre. False if none.
   Type(text)               typed into the focused field (a GUI.TextField or uGUI InputField that a click focused).
   Key(name)                "backspace" (to the focused field), "return" (Submit; ends a uGUI edit), "escape" (Cancel);
                            any name is also a button for Input.GetButtonDown.
   Touch(x, y)              frame 1: touch Began (and mouse down if Input.simulateMouseWithTouches) and the GUI press;
                            frame 2: Ended (mouse up) and the release.
   Drag(x1, y1, x2, y2, steps = 5)  down (the press), steps moves, up (the release); as touches on Android/IPhonePlayer
                            (and mouse when simulated), as the mouse elsewhere; uGUI IBeginDragHandler/IDragHandler under the
                            start point get it (a drag handler other than the pressed object takes the click away).
   FingerDrag(x1, y1, x2, y2)  the same drag as one finger's touch, whatever the platform.
   Pinch(x, y, startDistance, endDistance, steps = 5)  two touches about (x, y) moving apart (zoom) or together.
   Scroll(x, y, dy)         scrolls the GUI scroll view under the point by dy pixels.
   AnswerFileDialog(path)   the answer of the next save-file dialog (SFB); FileDialog (Func<string,string>, title in,
                            path out) is asked when none is queued; neither: the dialog is cancelled ("").
   InputPending             true while queued input frames remain.
 Output
   Screen                   the last frame's screen list (ScreenItem: Kind, Text, Image, X, Y, W, H, Depth, Clickable,
                            On, Focused, Owner), back to front: legacy GUITexture/GUIText, uGUI, then OnGUI controls.
   Dump()                   one line per item, e.g. button "Login" [412,300 200x40] img=Teacher/img/b_join
                            (img: the texture's asset path, or WxH for one made at run time; [-]: uGUI not laid out;
                            a GUITexture layer made at run time: its object and how many pixels are drawn).
   Find(text)               the first item whose text equals (else contains) text, or null.
   OpenedUrls               URLs given to Application.OpenURL.
   ShownPixels(texture)     the pixels of the texture's last Apply (what the screen would show).
 Clicks go as in the engine: a shown modal window alone takes them; else windows (BringWindowToFront first), then
 OnGUI scripts from the lowest GUI.depth (drawn on top), in one script the first control in code order; then uGUI.
 Errors (what was logged as an error, exceptions in messages included).
 Kinds: button, toggle, grid (SelectionGrid cell), textfield, box, label, texture, window, modalwindow, scrollview,
        guitexture, guitext, ui-button, ui-toggle, ui-input, ui-scrollbar, ui-text, ui-image.
*/
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[assembly: InternalsVisibleTo("Plugins")]

namespace UnityEngine.Host
{
	/// <summary>One thing on the screen. Rect in GUI coordinates (top-left origin).</summary>
	public sealed class ScreenItem
	{
		internal ScreenItem(string kind, string text, string image, Rect rect)
		{
			Kind = kind;
			Text = text;
			Image = image;
			X = rect.x; Y = rect.y; W = rect.width; H = rect.height;
			Visible = rect;
		}

		public string Kind { get; }
		public string Text { get; }
		public string Image { get; }
		public float X { get; }
		public float Y { get; }
		public float W { get; }
		public float H { get; }
		public int Depth { get; internal set; }
		public bool Clickable { get; internal set; }
		public bool? On { get; internal set; }
		public bool Focused { get; internal set; }
		/// <summary>The script that drew it (OnGUI), or the GameObject (uGUI and legacy items).</summary>
		public string Owner { get; internal set; }

		internal Rect Visible;
		internal int Window = -1, WindowSeq = -1, ScriptOrder;
		internal bool Modal;
		internal (MonoBehaviour, int) Key;
		internal Component Ui;
		// A legacy layer's texture made at run time: the dump tells how many of its shown pixels are drawn.
		internal Texture2D Layer;

		public override string ToString()
		{
			var sb = new StringBuilder(Kind);
			if (On.HasValue)
				sb.Append(On.Value ? " [x]" : " [ ]");
			if (!string.IsNullOrEmpty(Text))
				sb.Append(" \"").Append(Text.Replace("\n", "\\n")).Append('"');
			if (Ui != null && W <= 0 && H <= 0)
				sb.Append(" [-]");
			else
				sb.Append(string.Format(CultureInfo.InvariantCulture, " [{0:0},{1:0} {2:0}x{3:0}]", X, Y, W, H));
			if (Image != null)
				sb.Append(" img=").Append(Image);
			if (Layer != null)
				sb.Append(" on ").Append(Owner).Append(", drawn ").Append(Layer.m_applied?.Count(p => p.a > 0) ?? 0).Append(" px");
			if (Focused)
				sb.Append(" focused");
			if (Ui != null)
				sb.Append(" on ").Append(Owner);
			if (Window >= 0 && Kind != "window" && Kind != "modalwindow")
				sb.Append(" in window ").Append(Window);
			return sb.ToString();
		}
	}

	internal sealed class InputFrame
	{
		public Vector2? pointer, second;
		// press: the GUI press (the control under it becomes the pressed one); release: it is let go of.
		public bool down, up, press, release, touchInput, isScroll;
		public TouchPhase phase;
		public string text, key;
		public ScreenItem uiItem;
		public Vector2 scroll;
		public int drag;
	}

	public static class Engine
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Queue<(string, bool)> s_loads = new Queue<(string, bool)>();
		static readonly List<(Object, float)> s_destroys = new List<(Object, float)>();
		static readonly Queue<InputFrame> s_input = new Queue<InputFrame>();
		static readonly Queue<string> s_fileAnswers = new Queue<string>();
		static readonly List<string> s_urls = new List<string>();
		internal static readonly List<string> LoggedErrors = new List<string>();
		static List<ScreenItem> s_screen = new List<ScreenItem>();
		static bool s_inFrame;
		static Vector2 s_lastPointer, s_lastSecond;
		static InputField s_uiFocus;
		static GameObject s_dragTarget, s_uiPressed;
		static Vector2 s_pressPoint;

		public static string DataFolder { get; private set; }
		internal static string PersistentDataPath { get; private set; } = string.Empty;
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
		public static string Version { get; set; } = "1.0";
		public static TextWriter Log { get; set; } = Console.Error;
		public static Func<string, string> FileDialog { get; set; }

		public static string[] Errors { get { lock (LoggedErrors) return LoggedErrors.ToArray(); } }
		public static string[] OpenedUrls { get { lock (s_urls) return s_urls.ToArray(); } }
		public static IReadOnlyList<ScreenItem> Screen { get { lock (s_input) return s_screen; } }
		public static bool InputPending { get { lock (s_input) return s_input.Count > 0; } }
		internal static List<GameObject> SceneObjects => s_objects;
		internal static bool Building { get; private set; }

		public static void Init(string dataFolder, int width = 1024, int height = 768)
		{
			foreach (GameObject go in s_objects.ToList())
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
			foreach (GameObject go in s_objects)
				go.m_destroyed = true;
			s_objects.Clear();
			s_scenes.Clear();
			Building = false;
			s_loads.Clear();
			s_destroys.Clear();
			lock (s_input)
			{
				s_input.Clear();
				s_screen = new List<ScreenItem>();
				s_fileAnswers.Clear();
			}
			lock (s_urls) s_urls.Clear();
			lock (LoggedErrors) LoggedErrors.Clear();
			s_uiFocus = null;
			s_dragTarget = s_uiPressed = null;
			Time.time = Time.deltaTime = 0;
			Time.frameCount = 0;
			Input.Reset();
			Input.s_mouse = Vector3.zero;
			Input.simulateMouseWithTouches = true;
			Gui.Reset();
			GUIUtility.systemCopyBuffer = string.Empty;
			GUI.depth = 0;
			Resources.Reset();
			Application.loadedLevelName = string.Empty;
			Platform = RuntimePlatform.LinuxPlayer;
			SystemLanguage = SystemLanguage.English;
			Version = "1.0";
			SetScreen(width, height);
			UnityEngine.Screen.sleepTimeout = SleepTimeout.SystemSetting;
			DataFolder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(DataFolder);
			PersistentDataPath = Path.Combine(DataFolder, "persistent");
			Directory.CreateDirectory(PersistentDataPath);
			PlayerPrefs.Load(DataFolder);
			SystemInfo.Load(DataFolder);
		}

		public static void SetScreen(int width, int height, float dpi = 96)
		{
			UnityEngine.Screen.width = width;
			UnityEngine.Screen.height = height;
			UnityEngine.Screen.dpi = dpi;
		}

		public static void RegisterScene(string name, Action builder) => s_scenes[name] = builder;

		public static void LoadScene(string name) => QueueLoad(name, false);

		public static GameObject CreatePrefab(string name) => new GameObject(name, false);

		public static void Layout(GameObject go, float x, float y, float w, float h)
		{
			go.AddComponent<RectTransform>();
			var rt = (RectTransform)go.transform;
			rt.m_size = new Vector2(w, h);
			rt.position = new Vector3(x + w * rt.m_pivot.x, UnityEngine.Screen.height - y - h + h * rt.m_pivot.y, rt.position.z);
		}

		public static Color32[] ShownPixels(Texture2D texture) => texture.m_applied == null ? null : (Color32[])texture.m_applied.Clone();

		public static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours())
				mb.Send("OnApplicationQuit");
			PlayerPrefs.Save();
			foreach (GameObject go in Roots())
				DestroyNow(go);
		}

		// ---- frames ----

		public static void Step(float deltaTime = 1f / 30f)
		{
			if (s_inFrame)
				throw new InvalidOperationException("Engine.Step called inside a frame");
			s_inFrame = true;
			try
			{
				Time.frameCount++;
				Time.deltaTime = deltaTime;
				Time.time += deltaTime;
				InputFrame f;
				lock (s_input)
					f = s_input.Count > 0 ? s_input.Dequeue() : null;
				ApplyInput(f);
				List<MonoBehaviour> all = Behaviours();
				foreach (MonoBehaviour mb in all)
					if (mb.m_on && !mb.m_started && !mb.m_destroyed)
					{
						mb.m_started = true;
						mb.Send("Start");
					}
				Send(all, "Update");
				foreach (MonoBehaviour mb in Behaviours())
					if (!mb.m_destroyed && mb.m_coroutines.Count > 0)
						mb.RunCoroutines();
				foreach (MonoBehaviour mb in Behaviours())
					if (!mb.m_destroyed && mb.m_invokes.Count > 0 && mb.gameObject.activeInHierarchy)
						mb.RunInvokes();
				Send(Behaviours(), "LateUpdate");
				DoGui(f);
				EndOfFrame();
			}
			finally
			{
				s_inFrame = false;
			}
		}

		public static void RunFor(float seconds, float dt = 1f / 30f)
		{
			for (float t = 0; t < seconds - dt / 2; t += dt)
				Step(dt);
		}

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float dt = 1f / 30f)
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; !condition(); i++)
			{
				if (watch.Elapsed.TotalSeconds > timeoutSeconds)
					return false;
				Step(dt);
				int ahead = (int)((i + 1) * dt * 1000 - watch.ElapsedMilliseconds);
				if (ahead > 0)
					Thread.Sleep(ahead);
			}
			return true;
		}

		static void Send(List<MonoBehaviour> list, string message)
		{
			foreach (MonoBehaviour mb in list)
				if (mb.m_on && mb.m_started && !mb.m_destroyed)
					mb.Send(message);
		}

		static List<MonoBehaviour> Behaviours() =>
			s_objects.Where(o => o.m_inScene).SelectMany(o => o.m_components.OfType<MonoBehaviour>()).ToList();

		static List<GameObject> Roots() => s_objects.Where(o => o.m_inScene && o.transform.m_parent == null).ToList();

		/// <summary>Depth first from the roots: the order uGUI draws in (later on top).</summary>
		static IEnumerable<GameObject> Hierarchy()
		{
			var stack = new Stack<GameObject>(Enumerable.Reverse(Roots()));
			while (stack.Count > 0)
			{
				GameObject go = stack.Pop();
				yield return go;
				for (int i = go.transform.m_children.Count - 1; i >= 0; i--)
					stack.Push(go.transform.m_children[i].gameObject);
			}
		}

		internal static void Register(GameObject go) => s_objects.Add(go);

		internal static void MoveToEnd(GameObject go)
		{
			if (s_objects.Remove(go))
				s_objects.Add(go);
		}

		internal static void AddOpenedUrl(string url) { lock (s_urls) s_urls.Add(url); }

		internal static string TakeFileDialogAnswer(string title)
		{
			string answer = null;
			lock (s_input)
				if (s_fileAnswers.Count > 0)
					answer = s_fileAnswers.Dequeue();
			if (answer == null && FileDialog != null)
				answer = FileDialog(title);
			return answer ?? string.Empty;
		}

		// ---- destroy and load at the end of the frame ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (Object.Alive(obj))
				s_destroys.Add((obj, Time.time + delay));
		}

		internal static void QueueLoad(string name, bool additive)
		{
			s_loads.Enqueue((name, additive));
			if (!s_inFrame)
				EndOfFrame();
		}

		static void EndOfFrame()
		{
			foreach ((Object, float) d in s_destroys.ToList())
				if (Time.time >= d.Item2)
				{
					s_destroys.Remove(d);
					DestroyNow(d.Item1);
				}
			while (s_loads.Count > 0)
			{
				(string name, bool additive) = s_loads.Dequeue();
				if (!s_scenes.TryGetValue(name, out Action builder))
				{
					Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
					continue;
				}
				if (!additive)
				{
					foreach (GameObject go in Roots())
						DestroyNow(go);
					Application.loadedLevelName = name;
					Gui.s_focus = default;
					s_uiFocus = null;
				}
				Building = true;
				Guard(builder);
				Building = false;
				foreach (GameObject go in Roots())
					Lifecycle.RefreshTree(go);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj))
				return;
			switch (obj)
			{
				case GameObject go:
					go.transform.m_parent?.m_children.Remove(go.transform);
					DestroyTree(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component c:
					DestroyComponent(c);
					c.gameObject.m_components.Remove(c);
					break;
				default:
					obj.m_destroyed = true;
					break;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform ch in go.transform.m_children.ToList())
				DestroyTree(ch.gameObject);
			foreach (Component c in go.m_components.ToList())
				DestroyComponent(c);
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.m_on)
				{
					mb.m_on = false;
					mb.Send("OnDisable");
				}
				if (mb.m_awoken)
					mb.Send("OnDestroy");
				mb.m_coroutines.Clear();
				mb.m_invokes.Clear();
			}
			c.m_destroyed = true;
		}

		// ---- input ----

		static void Queue(params InputFrame[] frames)
		{
			lock (s_input)
				foreach (InputFrame f in frames)
					s_input.Enqueue(f);
		}

		public static void Click(float x, float y) => Queue(
			new InputFrame { pointer = new Vector2(x, y), down = true, press = true },
			new InputFrame { pointer = new Vector2(x, y), up = true, release = true });

		public static void Touch(float x, float y) => Queue(
			new InputFrame { pointer = new Vector2(x, y), touchInput = true, phase = TouchPhase.Began, down = true, press = true },
			new InputFrame { pointer = new Vector2(x, y), touchInput = true, phase = TouchPhase.Ended, up = true, release = true });

		public static void Drag(float x1, float y1, float x2, float y2, int steps = 5) =>
			Drag(x1, y1, x2, y2, steps, Platform == RuntimePlatform.Android || Platform == RuntimePlatform.IPhonePlayer);

		/// <summary>One finger's drag, whatever the platform.</summary>
		public static void FingerDrag(float x1, float y1, float x2, float y2) => Drag(x1, y1, x2, y2, 5, true);

		static void Drag(float x1, float y1, float x2, float y2, int steps, bool touch)
		{
			steps = Math.Max(1, steps);
			var frames = new List<InputFrame> { new InputFrame { pointer = new Vector2(x1, y1), touchInput = touch, phase = TouchPhase.Began, down = true, press = true } };
			for (int i = 1; i <= steps; i++)
			{
				var p = Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), (float)i / steps);
				frames.Add(new InputFrame { pointer = p, touchInput = touch, phase = TouchPhase.Moved, drag = i == 1 ? 1 : 2 });
			}
			frames.Add(new InputFrame { pointer = new Vector2(x2, y2), touchInput = touch, phase = TouchPhase.Ended, up = true, release = true, drag = 3 });
			Queue(frames.ToArray());
		}

		/// <summary>Two fingers about (x, y), level with each other, from startDistance apart to endDistance apart.</summary>
		public static void Pinch(float x, float y, float startDistance, float endDistance, int steps = 5)
		{
			steps = Math.Max(1, steps);
			var frames = new List<InputFrame>();
			for (int i = 0; i <= steps + 1; i++)
			{
				float d = (startDistance + (endDistance - startDistance) * Math.Min(i, steps) / steps) / 2;
				TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
				frames.Add(new InputFrame
				{
					pointer = new Vector2(x - d, y), second = new Vector2(x + d, y), touchInput = true, phase = phase,
					down = i == 0, up = i > steps
				});
			}
			Queue(frames.ToArray());
		}

		public static void Scroll(float x, float y, float dy) => Queue(new InputFrame { pointer = new Vector2(x, y), isScroll = true, scroll = new Vector2(0, dy) });

		public static void Type(string text) => Queue(new InputFrame { text = text });

		public static void Key(string name) => Queue(new InputFrame { key = name });

		public static void AnswerFileDialog(string path) { lock (s_input) s_fileAnswers.Enqueue(path); }

		public static bool ClickText(string text)
		{
			List<ScreenItem> clickable = Gui.ByPriority(Screen).Where(i => i.Clickable).ToList();
			ScreenItem item = clickable.FirstOrDefault(i => i.Text == text || i.Ui != null && i.Owner == text)
				?? clickable.FirstOrDefault(i => Contains(i.Text, text) || i.Ui != null && Contains(i.Owner, text))
				?? clickable.FirstOrDefault(i => Contains(i.Image, text));
			if (item == null)
				return false;
			if (item.Ui != null && (item.W <= 0 || item.H <= 0))
				Queue(new InputFrame { uiItem = item, press = true }, new InputFrame { uiItem = item, release = true });
			else
				Click(item.Visible.center.x, item.Visible.center.y);
			return true;
		}

		static bool Contains(string s, string part) => s != null && s.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

		public static ScreenItem Find(string text)
		{
			IReadOnlyList<ScreenItem> items = Screen;
			return items.FirstOrDefault(i => i.Text == text) ?? items.FirstOrDefault(i => Contains(i.Text, text));
		}

		public static string Dump() => string.Join(Environment.NewLine, Screen.Select(i => i.ToString()));

		static void ApplyInput(InputFrame f)
		{
			Input.Reset();
			if (f?.key != null)
			{
				string key = f.key.ToLowerInvariant();
				Input.s_buttons.Add(key == "escape" ? "Cancel" : key == "return" || key == "enter" ? "Submit" : f.key);
			}
			if (f == null || f.pointer == null)
				return;
			Vector2 p = f.pointer.Value;
			var engine = new Vector2(p.x, UnityEngine.Screen.height - p.y);
			Vector2 delta = f.phase == TouchPhase.Began ? Vector2.zero : engine - s_lastPointer;
			s_lastPointer = engine;
			bool mouse = !f.touchInput || Input.simulateMouseWithTouches;
			if (f.touchInput)
				AddTouch(engine, delta, f.phase);
			if (f.touchInput && f.second != null)
			{
				var second = new Vector2(f.second.Value.x, UnityEngine.Screen.height - f.second.Value.y);
				AddTouch(second, f.phase == TouchPhase.Began ? Vector2.zero : second - s_lastSecond, f.phase);
				s_lastSecond = second;
			}
			if (mouse)
			{
				Input.s_mouse = engine;
				Input.s_down[0] = f.down;
				Input.s_up[0] = f.up;
			}
			if (f.down)
				s_pressPoint = p;
			// The drag goes to what was under the press, as the engine's event system decides.
			if (f.drag == 1)
			{
				s_dragTarget = UiAt(s_pressPoint, c => c is IBeginDragHandler || c is IDragHandler);
				// Dragging something other than the pressed object ends the press: no click at the release.
				if (s_dragTarget && s_dragTarget != s_uiPressed)
					s_uiPressed = null;
			}
			if (f.drag > 0 && s_dragTarget)
			{
				var data = new PointerEventData { position = engine, delta = delta };
				foreach (Component c in s_dragTarget.m_components.ToList())
				{
					if (f.drag == 1 && c is IBeginDragHandler b)
						Guard(() => b.OnBeginDrag(data));
					if (f.drag <= 2 && c is IDragHandler d)
						Guard(() => d.OnDrag(data));
				}
			}
			if (f.drag == 3)
				s_dragTarget = null;
		}

		static void AddTouch(Vector2 position, Vector2 delta, TouchPhase phase) => Input.s_touches.Add(new Touch
		{
			position = position,
			phase = phase == TouchPhase.Moved && delta == Vector2.zero ? TouchPhase.Stationary : phase
		});

		internal static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>The topmost laid-out uGUI object under the point with a matching component (or a parent with one).</summary>
		static GameObject UiAt(Vector2 p, Func<Component, bool> wanted)
		{
			GameObject hit = null;
			foreach (GameObject go in Hierarchy())
				if (go.activeInHierarchy && go.transform is RectTransform rt && rt.m_size.x > 0 && rt.ScreenRect.Contains(p) && Raycast(go))
					hit = go;
			for (Transform t = hit?.transform; t != null; t = t.m_parent)
				if (t.gameObject.m_components.Any(wanted))
					return t.gameObject;
			return null;
		}

		// ---- the GUI: passes, clicks, typing, the screen list ----

		static void DoGui(InputFrame f)
		{
			List<MonoBehaviour> scripts = Behaviours().Where(mb => mb.m_on && mb.m_started && mb.HasMessage("OnGUI")).ToList();
			if (f != null && (f.press || f.release || f.text != null || f.key != null || f.isScroll))
			{
				List<ScreenItem> layout = Gui.RunPass(Gui.Pass.Layout, scripts);
				bool eventPass = false;
				if (f.press)
				{
					// The press makes what is under it the pressed control (a text field takes the keyboard at once);
					// it answers at the release, as in the engine.
					ScreenItem hit = f.uiItem ?? HitAt(f.pointer.Value, layout);
					Gui.s_focus = Gui.s_hot = default;
					s_uiFocus = null;
					s_uiPressed = null;
					if (hit?.Ui != null)
						PressUi(hit);
					else if (hit != null)
					{
						Gui.s_hot = hit.Key;
						if (hit.Kind == "textfield")
							Gui.s_focus = hit.Key;
					}
				}
				if (f.release)
				{
					// GUI.Button and friends return true on the release over the pressed control; a uGUI object gets
					// its pointer click when the release is over the object that was pressed.
					ScreenItem hot = Gui.s_hot.Item1 == null ? null : Gui.ByPriority(layout).FirstOrDefault(i => i.Key == Gui.s_hot);
					if (hot != null && hot.Visible.Contains(f.pointer.Value))
					{
						Gui.s_target = hot.Key;
						eventPass = true;
					}
					ScreenItem over = f.uiItem ?? HitAt(f.pointer.Value, layout);
					if (s_uiPressed && over?.Ui != null && over.Ui.gameObject == s_uiPressed)
						ClickUi(over);
					Gui.s_hot = default;
					s_uiPressed = null;
				}
				if (f.isScroll)
				{
					ScreenItem view = layout.LastOrDefault(i => i.Kind == "scrollview" && i.Visible.Contains(f.pointer.Value));
					if (view != null)
					{
						Gui.s_scrollTarget = view.Key;
						Gui.s_scrollDelta = f.scroll;
						eventPass = true;
					}
				}
				if (f.text != null || f.key != null)
				{
					Gui.s_typed = f.text;
					Gui.s_key = f.key?.ToLowerInvariant();
					eventPass |= Gui.s_focus.Item1 != null;
					TypeIntoUi(f);
				}
				if (eventPass)
					Gui.RunPass(Gui.Pass.Event, scripts);
				Gui.s_target = Gui.s_scrollTarget = default;
				Gui.s_typed = Gui.s_key = null;
			}
			List<ScreenItem> items = UiItems().ToList();
			items.AddRange(Gui.RunPass(Gui.Pass.Repaint, scripts));
			lock (s_input)
				s_screen = items;
		}

		/// <summary>What a press at the point goes to. As in the engine, the topmost uGUI graphic or control under it
		/// (each is a raycast target) takes it for the nearest control at or above it; with none, it blocks what lies behind.</summary>
		static ScreenItem HitAt(Vector2 p, List<ScreenItem> layout)
		{
			List<ScreenItem> ui = UiItems().ToList();
			ScreenItem hit = Gui.ByPriority(ui.Concat(layout)).FirstOrDefault(i => (i.Clickable || i.Ui != null && Raycast(i.Ui.gameObject)) && i.Visible.Contains(p));
			if (hit?.Ui == null || hit.Clickable)
				return hit;
			for (Transform t = hit.Ui.transform; t != null; t = t.m_parent)
				if (t.gameObject.GetComponent<Selectable>() != null)
					return ui.FirstOrDefault(i => i.Clickable && i.Ui.gameObject == t.gameObject);
			return null;
		}

		/// <summary>A uGUI press: an input field takes the keyboard; the object is the pressed one until the release.</summary>
		static void PressUi(ScreenItem item)
		{
			if (item.Ui is InputField field && field.CanInteract())
				s_uiFocus = field;
			s_uiPressed = item.Ui.gameObject;
		}

		/// <summary>A pointer click (press and release on one object): a Button's onClick, a Toggle flips.</summary>
		static void ClickUi(ScreenItem item)
		{
			switch (item.Ui)
			{
				case Button b:
					b.Press();
					break;
				case Toggle t when t.CanInteract():
					t.isOn = !t.isOn;
					break;
			}
			// The object's pointer-click handlers (an EventTrigger with editor-set listeners) get the click too.
			foreach (Component c in item.Ui.gameObject.m_components.ToList())
				if (c is IPointerClickHandler h && c is Behaviour b && b.isActiveAndEnabled)
					Guard(() => h.OnPointerClick(new PointerEventData()));
		}

		static void TypeIntoUi(InputFrame f)
		{
			if (!s_uiFocus)
				return;
			if (f.text != null)
				s_uiFocus.Type(f.text);
			string key = f.key?.ToLowerInvariant();
			if (key == "backspace" && s_uiFocus.text.Length > 0)
				s_uiFocus.text = s_uiFocus.text.Substring(0, s_uiFocus.text.Length - 1);
			if (key == "return" || key == "enter")
			{
				s_uiFocus = null;
			}
		}

		/// <summary>Legacy GUITexture/GUIText (by z), then the uGUI components in hierarchy order.</summary>
		static IEnumerable<ScreenItem> UiItems()
		{
			var legacy = new List<(float, ScreenItem)>();
			var ui = new List<ScreenItem>();
			int w = UnityEngine.Screen.width, h = UnityEngine.Screen.height;
			foreach (GameObject go in Hierarchy())
			{
				if (!go.activeInHierarchy || Hidden(go))
					continue;
				Vector3 pos = go.transform.position;
				Rect rect = go.transform is RectTransform rt && rt.m_size.x > 0 ? rt.ScreenRect : default;
				bool selectable = go.GetComponent<Selectable>() != null, raycast = Raycast(go);
				foreach (Component c in go.m_components)
				{
					if (c is Behaviour b && !b.enabled)
						continue;
					ScreenItem item = null;
					switch (c)
					{
						case GUITexture gt when gt.texture:
							Rect inset = gt.pixelInset;
							var r = new Rect(pos.x * w + inset.x, h - (pos.y * h + inset.y) - inset.height, inset.width, inset.height);
							legacy.Add((pos.z, new ScreenItem("guitexture", null, Gui.ImageName(gt.texture), r)
							{
								Owner = go.name, Layer = gt.texture.name.Length == 0 ? gt.texture as Texture2D : null
							}));
							break;
						case GUIText gx:
							int size = gx.fontSize > 0 ? gx.fontSize : 13;
							var tr = new Rect(pos.x * w + gx.pixelOffset.x, h - (pos.y * h + gx.pixelOffset.y), gx.text.Length * size * 0.6f, size * 1.2f);
							legacy.Add((pos.z, new ScreenItem("guitext", gx.text, null, tr) { Owner = go.name }));
							break;
						case Button btn:
							item = new ScreenItem("ui-button", go.GetComponentInChildren<Text>()?.text ?? go.name, Gui.ImageName(btn.image?.sprite?.texture), rect) { Clickable = btn.CanInteract() && raycast };
							break;
						case Toggle tg:
							item = new ScreenItem("ui-toggle", go.GetComponentInChildren<Text>()?.text ?? go.name, null, rect) { Clickable = tg.CanInteract() && raycast, On = tg.isOn };
							break;
						case InputField field:
							item = new ScreenItem("ui-input", field.text, null, rect) { Clickable = field.CanInteract() && raycast, Focused = field == s_uiFocus };
							break;
						case Scrollbar bar:
							item = new ScreenItem("ui-scrollbar", bar.value.ToString("0.##", CultureInfo.InvariantCulture), null, rect);
							break;
						case Text text:
							item = new ScreenItem("ui-text", text.text, null, rect);
							break;
						case Image img when !selectable:
							item = new ScreenItem("ui-image", null, Gui.ImageName(img.sprite?.texture), rect);
							break;
					}
					if (item != null)
					{
						item.Ui = c;
						item.Owner = go.name;
						ui.Add(item);
					}
				}
			}
			return legacy.OrderBy(l => l.Item1).Select(l => l.Item2).Concat(ui);
		}

		/// <summary>False under a CanvasGroup that lets raycasts through: the object takes no press.</summary>
		static bool Raycast(GameObject go) => !UnderGroup(go, g => !g.blocksRaycasts);

		static bool Hidden(GameObject go) => UnderGroup(go, g => g.alpha <= 0);

		/// <summary>An enabled CanvasGroup on the object or above it meets the test.</summary>
		static bool UnderGroup(GameObject go, Func<CanvasGroup, bool> test)
		{
			for (Transform t = go.transform; t != null; t = t.m_parent)
			{
				CanvasGroup g = t.gameObject.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && test(g))
					return true;
			}
			return false;
		}
	}
}
