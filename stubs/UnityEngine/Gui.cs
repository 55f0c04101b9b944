// Stand-in for the game engine's immediate-mode GUI: GUI, GUIStyle, GUISkin, GUIContent, GUIUtility; it records each control into the frame's screen list.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft, MiddleCenter, LowerCenter }
	public enum FontStyle { Normal, Bold }

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
		internal GUIStyleState Copy() => new GUIStyleState { background = background, textColor = textColor };
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public Vector2 contentOffset;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
			onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
			border = other.border.Copy(); margin = other.margin.Copy(); padding = other.padding.Copy(); overflow = other.overflow.Copy();
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			contentOffset = other.contentOffset;
		}

		/// <summary>No font is rendered: about 0.6 of the font size a character, 1.2 of it a line, plus padding.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 13;
			string text = content?.text ?? string.Empty;
			float w, h;
			if (text.Length == 0 && content?.image != null)
			{
				w = content.image.width;
				h = content.image.height;
			}
			else
			{
				string[] lines = text.Split('\n');
				w = Mathf.Round(lines.Max(l => l.Length) * size * 0.6f);
				h = Mathf.Round(lines.Length * size * 1.2f);
			}
			return new Vector2(w + padding.horizontal, h + padding.vertical);
		}

		public override string ToString() => name;
	}

	public sealed class GUISettings
	{
		public Color cursorColor = Color.white;
		public Color selectionColor = new Color(0.24f, 0.49f, 0.91f, 1f);
	}

	public sealed class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle box, button, label, textField, toggle, window;
		public GUISettings settings = new GUISettings();

		/// <summary>A skin with every style set, as the engine's built-in one: blank backgrounds, light text.</summary>
		internal static GUISkin CreateDefault()
		{
			var skin = new GUISkin { name = "default skin" };
			skin.box = Style("box", TextAnchor.UpperCenter, new RectOffset(4, 4, 4, 4), true);
			skin.button = Style("button", TextAnchor.MiddleCenter, new RectOffset(6, 6, 3, 3), true);
			skin.label = Style("label", TextAnchor.UpperLeft, new RectOffset(2, 2, 1, 2), false);
			skin.textField = Style("textfield", TextAnchor.UpperLeft, new RectOffset(3, 3, 3, 3), true);
			skin.toggle = Style("toggle", TextAnchor.UpperLeft, new RectOffset(15, 0, 3, 0), true);
			skin.window = Style("window", TextAnchor.UpperCenter, new RectOffset(8, 8, 18, 8), true);
			return skin;
		}

		static GUIStyle Style(string name, TextAnchor alignment, RectOffset padding, bool background)
		{
			var style = new GUIStyle { name = name, alignment = alignment, padding = padding, margin = new RectOffset(4, 4, 2, 2) };
			Texture2D bg = null;
			if (background)
			{
				bg = new Texture2D(4, 4) { name = "builtin/" + name };
				bg.Fill(new Color32(128, 128, 128, 255));
			}
			foreach (GUIStyleState s in new[] { style.normal, style.hover, style.active, style.focused, style.onNormal, style.onHover, style.onActive, style.onFocused })
			{
				s.background = bg;
				s.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
			}
			return style;
		}
	}

	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public static class GUIUtility
	{
		/// <summary>The system clipboard: what the user copied, in this app or elsewhere (the player's "copy").</summary>
		public static string systemCopyBuffer { get; set; } = string.Empty;

		/// <summary>Rotates what is drawn after it about a pivot (GUI coordinates) by angle degrees.</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector2 p = pivotPoint + Gui.s_origin;
			Vector3 screenPivot = GUI.matrix.MultiplyPoint3x4(new Vector3(p.x, p.y, 0));
			GUI.matrix = Matrix4x4.Translate(screenPivot) * Matrix4x4.RotateZ(angle) * Matrix4x4.Translate(screenPivot * -1f) * GUI.matrix;
		}
	}

	/// <summary>Each call records a control into the frame's screen list (Engine.Screen). A button, toggle or grid cell returns
	/// its click on the release over it after a press on it, as in the engine; a text field takes the keyboard at the press
	/// and typed text on the frame it comes (see Engine).</summary>
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin s_skin;
		public static GUISkin skin { get => s_skin ?? Gui.DefaultSkin; set => s_skin = value; }
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		internal static void ResetState()
		{
			s_skin = null;
			color = Color.white;
			matrix = Matrix4x4.identity;
		}

		public static bool Button(Rect position, string text) => Button(position, new GUIContent(text), skin.button);
		public static bool Button(Rect position, string text, GUIStyle style) => Button(position, new GUIContent(text), style);
		public static bool Button(Rect position, Texture image, GUIStyle style) => Button(position, new GUIContent(image), style);
		public static bool Button(Rect position, GUIContent content) => Button(position, content, skin.button);
		public static bool Button(Rect position, GUIContent content, GUIStyle style) =>
			Gui.Hit(Gui.Add("button", position, content?.text, content?.image ?? style?.normal.background, true));

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			int id = Gui.Add("toggle", position, text, style?.normal.background, true, value);
			return Gui.Hit(id) ? !value : value;
		}

		public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount, GUIStyle style)
		{
			int cols = Math.Max(1, xCount), rows = Math.Max(1, (images.Length + cols - 1) / cols);
			float w = position.width / cols, h = position.height / rows;
			int result = selected;
			for (int i = 0; i < images.Length; i++)
			{
				var cell = new Rect(position.x + i % cols * w, position.y + i / cols * h, w, h);
				if (Gui.Hit(Gui.Add("grid", cell, i.ToString(), images[i], true, i == selected)))
					result = i;
			}
			return result;
		}

		/// <summary>A click on it gives it the keyboard; typed text and backspace then go to it.</summary>
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			text = text ?? string.Empty;
			int id = Gui.Add("textfield", position, text, style?.normal.background, true);
			return Gui.IsFocused(id) ? Gui.ApplyTyping(text) : text;
		}

		public static void Box(Rect position, string text) => Box(position, text, skin.box);
		public static void Box(Rect position, string text, GUIStyle style) => Gui.Add("box", position, text, style?.normal.background, false);
		public static void Label(Rect position, string text, GUIStyle style) => Gui.Add("label", position, text, style?.normal.background, false);

		public static void DrawTexture(Rect position, Texture image)
		{
			if (image)
				Gui.Add("texture", position, null, image, false);
			else
				Gui.s_ordinal++;
		}

		public static void BeginGroup(Rect position) => Gui.Push(position, Vector2.zero);
		public static void EndGroup() => Gui.Pop();

		/// <summary>Scrolls by the host's Engine.Scroll over it; the content is clipped to the position.</summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			int id = Gui.Add("scrollview", position, null, null, false);
			if (Gui.s_pass == Gui.Pass.Event && Gui.s_scrollTarget == (Gui.s_script, id))
			{
				scrollPosition += Gui.s_scrollDelta;
				scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Math.Max(0, viewRect.width - position.width));
				scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Math.Max(0, viewRect.height - position.height));
			}
			Gui.Push(position, scrollPosition + viewRect.position);
			return scrollPosition;
		}

		public static void EndScrollView() => Gui.Pop();

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => Gui.Window(id, clientRect, func, text, style, false);

		/// <summary>While it is shown, it alone takes the clicks.</summary>
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => Gui.Window(id, clientRect, func, text, style, true);

		public static void BringWindowToFront(int windowID) => Gui.s_frontWindow = windowID;
	}

	/// <summary>The recorder behind GUI: one pass calls every OnGUI. On a frame with input the host runs a layout pass (find what
	/// the click falls on), an event pass (that control answers) and the repaint pass that makes the screen list.</summary>
	internal static class Gui
	{
		internal enum Pass { Layout, Event, Repaint }

		internal static Pass s_pass = Pass.Repaint;
		internal static List<ScreenItem> s_items = new List<ScreenItem>();
		internal static MonoBehaviour s_script;
		internal static int s_scriptOrder, s_ordinal;
		internal static Vector2 s_origin;
		internal static Rect? s_clip;
		static readonly Stack<(Vector2, Rect?)> s_stack = new Stack<(Vector2, Rect?)>();
		static int s_window = -1, s_windowSeq = -1;
		static bool s_modal;
		internal static int s_frontWindow = int.MinValue;
		static readonly List<Action> s_windows = new List<Action>();

		// What the event pass hands out: the control a click falls on (s_hot from the press, s_target at the release over
		// it), the field with the keyboard, typed text and keys.
		internal static (MonoBehaviour, int) s_hot, s_target, s_focus, s_scrollTarget;
		internal static Vector2 s_scrollDelta;
		internal static string s_typed, s_key;

		static GUISkin s_defaultSkin;
		internal static GUISkin DefaultSkin => s_defaultSkin ?? (s_defaultSkin = GUISkin.CreateDefault());

		internal static void Reset()
		{
			s_items = new List<ScreenItem>();
			s_hot = s_target = s_focus = s_scrollTarget = default;
			s_typed = s_key = null;
			s_frontWindow = int.MinValue;
			s_defaultSkin = null;
		}

		/// <summary>Calls OnGUI of each script, higher GUI.depth first (lower depth is drawn on top), and returns what was drawn.</summary>
		internal static List<ScreenItem> RunPass(Pass pass, List<MonoBehaviour> scripts)
		{
			s_pass = pass;
			s_items = new List<ScreenItem>();
			int order = 0;
			foreach (MonoBehaviour mb in scripts.OrderByDescending(s => s.m_guiDepth).ToList())
			{
				if (!mb.m_on)
					continue;
				GUI.ResetState();
				GUI.depth = mb.m_guiDepth;
				s_script = mb;
				s_scriptOrder = order++;
				s_ordinal = 0;
				s_origin = Vector2.zero;
				s_clip = null;
				s_stack.Clear();
				s_window = s_windowSeq = -1;
				s_modal = false;
				s_windows.Clear();
				mb.Send("OnGUI");
				mb.m_guiDepth = GUI.depth;
				// The windows the script asked for are drawn after its OnGUI returns, as in the engine.
				for (int i = 0; i < s_windows.Count; i++)
					Engine.Guard(s_windows[i]);
				s_windows.Clear();
			}
			s_script = null;
			s_pass = Pass.Repaint;
			return s_items;
		}

		internal static int Add(string kind, Rect r, string text, Texture image, bool clickable, bool? on = null)
		{
			s_ordinal++;
			if (s_script == null)
				return s_ordinal;
			Rect screen = ToScreen(new Rect(r.x + s_origin.x, r.y + s_origin.y, r.width, r.height));
			Rect visible = s_clip.HasValue ? Intersect(screen, s_clip.Value) : screen;
			if (s_clip.HasValue && (visible.width <= 0 || visible.height <= 0))
				return s_ordinal;
			string imageName = image != null && image.name.StartsWith("builtin/") ? null : ImageName(image);
			s_items.Add(new ScreenItem(kind, text, imageName, screen)
			{
				Depth = GUI.depth, Clickable = clickable, On = on, Owner = s_script.GetType().Name,
				Visible = visible, Window = s_window, WindowSeq = s_windowSeq, Modal = s_modal,
				ScriptOrder = s_scriptOrder, Key = (s_script, s_ordinal),
				Focused = s_focus == (s_script, s_ordinal)
			});
			return s_ordinal;
		}

		/// <summary>A texture by its name (the asset path), or by its size when it was made at run time.</summary>
		internal static string ImageName(Texture t) => t == null ? null : t.name.Length > 0 ? t.name : t.width + "x" + t.height;

		internal static bool Hit(int id) => s_pass == Pass.Event && s_target == (s_script, id);
		internal static bool IsFocused(int id) => s_pass == Pass.Event && s_focus == (s_script, id);

		/// <summary>The text after this frame's typing: typed characters, or a backspace.</summary>
		internal static string ApplyTyping(string text)
		{
			if (s_typed != null)
				text += s_typed;
			if (s_key == "backspace" && text.Length > 0)
				text = text.Substring(0, text.Length - 1);
			return text;
		}

		internal static void Push(Rect r, Vector2 scroll)
		{
			s_stack.Push((s_origin, s_clip));
			var local = new Rect(r.x + s_origin.x, r.y + s_origin.y, r.width, r.height);
			Rect screen = ToScreen(local);
			s_clip = s_clip.HasValue ? Intersect(screen, s_clip.Value) : screen;
			s_origin = local.position - scroll;
		}

		internal static void Pop()
		{
			if (s_stack.Count > 0)
				(s_origin, s_clip) = s_stack.Pop();
		}

		/// <summary>Queues the window: its function runs once the script's OnGUI has returned, with the matrix, skin, colour
		/// and place of the call, so what OnGUI sets after GUI.Window is what the window function sees.</summary>
		internal static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text, GUIStyle style, bool modal)
		{
			Vector2 origin = s_origin;
			Rect? clip = s_clip;
			Matrix4x4 matrix = GUI.matrix;
			GUISkin skin = GUI.skin;
			Color color = GUI.color;
			bool inModal = s_modal;
			s_windows.Add(() =>
			{
				(s_origin, s_clip, GUI.matrix, GUI.skin, GUI.color, s_modal) = (origin, clip, matrix, skin, color, inModal);
				s_stack.Clear();
				DrawWindow(id, clientRect, func, text, style, modal);
			});
			return clientRect;
		}

		static void DrawWindow(int id, Rect clientRect, GUI.WindowFunction func, string text, GUIStyle style, bool modal)
		{
			int window = s_window, seq = s_windowSeq;
			bool wasModal = s_modal;
			s_window = id;
			s_windowSeq = s_items.Count;
			s_modal = modal || wasModal;
			Add(modal ? "modalwindow" : "window", clientRect, text, style?.normal.background, false);
			int depth = s_stack.Count;
			Push(clientRect, Vector2.zero);
			try
			{
				func(id);
			}
			finally
			{
				while (s_stack.Count > depth)
					Pop();
				s_window = window;
				s_windowSeq = seq;
				s_modal = wasModal;
			}
		}

		/// <summary>GUI coordinates through GUI.matrix: the bounding box of the turned corners.</summary>
		static Rect ToScreen(Rect r)
		{
			Matrix4x4 m = GUI.matrix;
			if (m.m01 == 0 && m.m10 == 0)
				return new Rect(r.x * m.m00 + m.m03, r.y * m.m11 + m.m13, r.width * m.m00, r.height * m.m11);
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			foreach (Vector3 c in new[] { new Vector3(r.xMin, r.yMin), new Vector3(r.xMax, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMax) })
			{
				Vector3 p = m.MultiplyPoint3x4(c);
				minX = Math.Min(minX, p.x); minY = Math.Min(minY, p.y); maxX = Math.Max(maxX, p.x); maxY = Math.Max(maxY, p.y);
			}
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		static Rect Intersect(Rect a, Rect b)
		{
			float x = Math.Max(a.xMin, b.xMin), y = Math.Max(a.yMin, b.yMin);
			return new Rect(x, y, Math.Max(0, Math.Min(a.xMax, b.xMax) - x), Math.Max(0, Math.Min(a.yMax, b.yMax) - y));
		}

		/// <summary>The engine's order for a click: a modal window alone; else windows (the one brought to front, then the last
		/// drawn) before other controls; scripts drawn later (lower GUI.depth) first; in one script the first control in code order.</summary>
		internal static IEnumerable<ScreenItem> ByPriority(IEnumerable<ScreenItem> items)
		{
			List<ScreenItem> list = items.ToList();
			if (list.Any(i => i.Modal && i.Window >= 0))
				list = list.Where(i => i.Modal).ToList();
			return list.Select((item, index) => (item, index))
				.OrderBy(p => p.item.Key.Item1 == null ? 2 : p.item.Window >= 0 ? 0 : 1)
				.ThenBy(p => p.item.Window >= 0 && p.item.Window == s_frontWindow ? 0 : 1)
				.ThenByDescending(p => p.item.Window >= 0 ? p.item.WindowSeq : p.item.ScriptOrder)
				.ThenBy(p => p.item.Key.Item1 == null ? -p.index : p.item.Key.Item2)
				.Select(p => p.item);
		}
	}
}
