// Stand-in for the game engine's object model: Object, GameObject, Component, Behaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.Host;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = string.Empty;

		public virtual string name { get => m_name; set => m_name = value; }

		internal static bool Alive(Object o) => (object)o != null && !o.m_destroyed;

		/// <summary>A destroyed object is false and equals null, as in the engine.</summary>
		public static implicit operator bool(Object o) => Alive(o);

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !Alive(a), bNull = !Alive(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>Destroys the object at the end of the frame (or after t seconds).</summary>
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.transform;
		public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (this is MonoBehaviour mb && m_gameObject != null)
					Lifecycle.Refresh(mb);
			}
		}
		public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_inScene = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_inScene = inScene;
			Attach(new Transform());
			Engine.Register(this);
		}

		public Transform transform => (Transform)m_components[0];
		public GameObject gameObject => this;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => !m_destroyed && m_activeSelf && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			m_activeSelf = value;
			Lifecycle.RefreshTree(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (c is T t && !c.m_destroyed)
					return t;
			return default;
		}

		public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);

		/// <summary>Depth first through this object and its children, active objects only (as the engine).</summary>
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				T own = GetComponent<T>();
				if (own != null)
					return own;
			}
			foreach (Transform child in transform.m_children.ToArray())
			{
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null)
					return found;
			}
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type))
				EnsureRectTransform();
			if (type == typeof(RectTransform) || type == typeof(Transform))
				return transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb)
				Lifecycle.Refresh(mb);
			return c;
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		void EnsureRectTransform()
		{
			if (transform is RectTransform)
				return;
			Transform old = transform;
			var rt = new RectTransform { m_gameObject = this, localPosition = old.localPosition };
			rt.m_parent = old.m_parent;
			if (old.m_parent != null)
				old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
			rt.m_children.AddRange(old.m_children);
			foreach (Transform ch in rt.m_children)
				ch.m_parent = rt;
			m_components[0] = rt;
		}

		/// <summary>Finds an active object by name, or by a "Parent/Child" path.</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects)
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy || !go.m_inScene)
					continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.m_parent;
					if (t == null || t.gameObject.name != parts[i])
						break;
				}
				if (i < 0 && (!name.StartsWith("/") || t.m_parent == null))
					return go;
			}
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		/// <summary>
		/// Only sums the local positions up the parent chain. Unity's Transform also applies each
		/// parent's rotation and scale, so world positions here match the engine only while those
		/// stay at their defaults.
		/// </summary>
		public Vector3 position
		{
			get => m_parent == null ? localPosition : m_parent.position + localPosition;
			set => localPosition = m_parent == null ? value : value - m_parent.position;
		}

		public Transform parent => m_parent;
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		/// <summary>
		/// For a root object this stub always gives 0, whereas Unity gives the object's index among
		/// the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
		/// <summary>
		/// Enumerates a copy of the child list taken when the loop starts, so reparenting children
		/// inside the loop never skips or repeats one, unlike Unity's enumerator, which steps
		/// through the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 world = position;
			m_parent?.m_children.Remove(this);
			m_parent = newParent;
			newParent?.m_children.Add(this);
			if (worldPositionStays)
				position = world;
			if (newParent != null)
				MarkInScene(gameObject, newParent.gameObject.m_inScene);
			Lifecycle.RefreshTree(gameObject);
		}

		static void MarkInScene(GameObject go, bool inScene)
		{
			go.m_inScene = inScene;
			foreach (Transform ch in go.transform.m_children)
				MarkInScene(ch.gameObject, inScene);
		}

		/// <summary>A child by name or "a/b" path; inactive children too, as the engine.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.m_children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public void DetachChildren()
		{
			foreach (Transform ch in m_children.ToArray())
				ch.SetParent(null, true);
		}

		public void SetAsLastSibling()
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
				m_parent.m_children.Add(this);
			}
			else
				Engine.MoveToEnd(gameObject);
		}
	}

	/// <summary>The transform of a uGUI object: position is its pivot in screen pixels (y up), as on an overlay canvas.
	/// No canvas layout runs: the host places it (Engine.Layout).</summary>
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_size;
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect => new Rect(-m_size.x * m_pivot.x, -m_size.y * m_pivot.y, m_size.x, m_size.y);

		/// <summary>The rect on the screen in GUI coordinates (top-left origin).</summary>
		internal Rect ScreenRect
		{
			get
			{
				Vector3 p = position;
				return new Rect(p.x - m_size.x * m_pivot.x, Screen.height - (p.y - m_size.y * m_pivot.y) - m_size.y, m_size.x, m_size.y);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>The scripts import this namespace and call nothing in it (they load scenes through Application).</summary>
	public static class SceneManager
	{
	}
}
