// Stand-in for the game engine's textures and assets: Texture2D with real pixels (ImageSharp decodes), Sprite, Font, Resources, GUITexture, GUIText.
using System;
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object
	{
		public Texture() { }
		public virtual int width { get => 0; set { } }
		public virtual int height { get => 0; set { } }
	}

	/// <summary>Pixels are kept row by row, row 0 at the bottom, as in the engine.</summary>
	public class Texture2D : Texture
	{
		int m_width, m_height;
		Color32[] m_pixels;
		internal Color32[] m_applied;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color32[width * height];
		}

		public override int width { get => m_width; set { } }
		public override int height { get => m_height; set { } }

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0)
				return Color.clear;
			x = Math.Clamp(x, 0, m_width - 1);
			y = Math.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_width && y < m_height)
				m_pixels[y * m_width + x] = color;
		}

		public Color32[] GetPixels32() => (Color32[])m_pixels.Clone();

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != m_pixels.Length)
				throw new ArgumentException("SetPixels32: wrong number of pixels (" + colors.Length + " for " + m_width + "x" + m_height + ")");
			Array.Copy(colors, m_pixels, colors.Length);
		}

		/// <summary>Uploads the pixels: what the screen would show from now on (Engine.ShownPixels).</summary>
		public void Apply() => m_applied = (Color32[])m_pixels.Clone();

		/// <summary>Decodes a JPEG or PNG into this texture, resizing it to the image.</summary>
		public bool LoadImage(byte[] data)
		{
			Image<Rgba32> img;
			try
			{
				img = Image.Load<Rgba32>(data);
			}
			catch (Exception)
			{
				return false;
			}
			using (img)
			{
				m_width = img.Width;
				m_height = img.Height;
				m_pixels = new Color32[m_width * m_height];
				for (int y = 0; y < m_height; y++)
					for (int x = 0; x < m_width; x++)
					{
						Rgba32 p = img[x, m_height - 1 - y];
						m_pixels[y * m_width + x] = new Color32(p.R, p.G, p.B, p.A);
					}
			}
			Apply();
			return true;
		}

		internal void Fill(Color32 c)
		{
			for (int i = 0; i < m_pixels.Length; i++)
				m_pixels[i] = c;
			Apply();
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, rect = rect, name = texture?.name };
	}

	public sealed class Font : Object
	{
	}

	public class ScriptableObject : Object
	{
	}

	/// <summary>The art, fonts and skins are not in the project: each path answers with a blank placeholder of the asked
	/// type, the same object each time (Texture2D 4x4 white named by its path, Font, GUISkin with its default styles).</summary>
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();

		internal static void Reset() { lock (s_loaded) s_loaded.Clear(); }

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		/// <summary>Without a type the kind of asset is read off its folder (skins, font), else a texture.</summary>
		public static Object Load(string path)
		{
			string p = path.ToLowerInvariant();
			Type t = p.Contains("skins/") ? typeof(GUISkin) : p.Contains("font/") ? typeof(Font) : typeof(Texture2D);
			return Load(path, t);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type t = systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(Texture) ? typeof(Texture2D) : systemTypeInstance;
			lock (s_loaded)
			{
				if (s_loaded.TryGetValue((path, t), out Object found) && found)
					return found;
				Object made;
				if (t == typeof(Texture2D))
				{
					var tex = new Texture2D(4, 4);
					tex.Fill(new Color32(255, 255, 255, 255));
					made = tex;
				}
				else if (t == typeof(GUISkin))
					made = GUISkin.CreateDefault();
				else if (t == typeof(Font))
					made = new Font();
				else if (typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Component).IsAssignableFrom(t))
					made = (Object)Activator.CreateInstance(t);
				else
					return null;
				made.name = path;
				return s_loaded[(path, t)] = made;
			}
		}

		/// <summary>Unloads what nothing holds any more.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			GC.Collect();
			return new AsyncOperation { isDone = true };
		}
	}

	public class GUIElement : Behaviour
	{
	}

	/// <summary>Legacy screen texture; pixelInset is in pixels from its transform's viewport position, y up.</summary>
	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	/// <summary>Legacy screen text, drawn at its transform's viewport position plus pixelOffset.</summary>
	public sealed class GUIText : GUIElement
	{
		public string text = string.Empty;
		public int fontSize;
		public Vector2 pixelOffset;
		public Font font;
	}
}
