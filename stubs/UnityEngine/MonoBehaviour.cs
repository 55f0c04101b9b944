// Stand-in for the game engine's script component: MonoBehaviour with its messages, coroutines and Invoke, and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Host;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_on, m_started;
		internal int m_guiDepth;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
		internal readonly List<Invocation> m_invokes = new List<Invocation>();

		internal sealed class Invocation
		{
			public string method;
			public float at, repeat;
		}

		/// <summary>Runs the routine up to its first yield now, then once a frame after Update, as the engine.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = this, m_root = routine, m_startFrame = Time.frameCount };
			co.m_stack.Push(routine);
			m_coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_coroutines.Where(c => c.m_root == routine).ToList())
				co.Stop();
		}

		public void StopCoroutine(Coroutine routine) => routine?.Stop();

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines.ToList())
				co.Stop();
		}

		/// <summary>Calls the named method (any access, no parameters) after time seconds.</summary>
		public void Invoke(string methodName, float time) => m_invokes.Add(new Invocation { method = methodName, at = Time.time + time });

		/// <summary>
		/// A repeatRate of zero or less is stored as is, so RunInvokes treats the entry as a
		/// one-off Invoke and removes it after the first call, whereas Unity rejects a repeat rate
		/// that small with an error.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			m_invokes.Add(new Invocation { method = methodName, at = Time.time + time, repeat = repeatRate });

		internal void RunInvokes()
		{
			foreach (Invocation inv in m_invokes.ToList())
			{
				if (m_destroyed || !m_invokes.Contains(inv) || Time.time < inv.at)
					continue;
				if (inv.repeat > 0)
					inv.at += inv.repeat;
				else
					m_invokes.Remove(inv);
				if (!Send(inv.method))
					Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		internal void RunCoroutines()
		{
			foreach (Coroutine co in m_coroutines.ToList())
				if (!m_destroyed && co.Ready())
					co.Advance();
		}

		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>A message method without parameters, of any access, declared by the script or a base class.</summary>
		internal static MethodInfo FindMessage(Type type, string name)
		{
			lock (s_methods)
			{
				if (s_methods.TryGetValue((type, name), out MethodInfo found))
					return found;
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					found = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
					if (found != null)
						break;
				}
				return s_methods[(type, name)] = found;
			}
		}

		internal bool HasMessage(string name) => FindMessage(GetType(), name) != null;

		/// <summary>Sends a message; an exception in it is logged and the caller goes on. False when there is no such method.</summary>
		internal bool Send(string message)
		{
			MethodInfo m = FindMessage(GetType(), message);
			if (m == null)
				return false;
			try
			{
				object result = m.Invoke(this, null);
				if (result is IEnumerator routine && message == "Start")
					StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_resumeAt;
		internal int m_startFrame;
		internal bool m_done;

		internal bool Ready()
		{
			switch (m_wait)
			{
				case null: return m_startFrame != Time.frameCount;
				case WaitForSeconds _: return Time.time >= m_resumeAt;
				case Coroutine other: return other.m_done;
				case CustomYieldInstruction custom: return !custom.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		/// <summary>Runs the routine to its next yield; a yielded IEnumerator runs nested, its first step at once.</summary>
		internal void Advance()
		{
			m_startFrame = -1;
			while (!m_done && m_stack.Count > 0)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_done)
					return;
				if (!more)
				{
					m_stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					m_stack.Push(nested);
					continue;
				}
				m_wait = y;
				if (y is WaitForSeconds w)
					m_resumeAt = Time.time + w.m_Seconds;
				if (y == null)
					m_startFrame = Time.frameCount;
				return;
			}
			Stop();
		}

		internal void Stop()
		{
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}
	}

	/// <summary>Awake, OnEnable, OnDisable as objects become active or enabled; the engine's rules. While a scene is
	/// being built they wait until the builder has set every object up, as a loaded scene is deserialized before Awake.</summary>
	internal static class Lifecycle
	{
		internal static void Refresh(MonoBehaviour mb)
		{
			GameObject go = mb.gameObject;
			if (mb.m_destroyed || go == null || !go.m_inScene || Engine.Building)
				return;
			bool active = go.activeInHierarchy;
			if (active && !mb.m_awoken)
			{
				mb.m_awoken = true;
				mb.Send("Awake");
			}
			bool on = active && mb.enabled && !mb.m_destroyed;
			if (on == mb.m_on)
				return;
			mb.m_on = on;
			mb.Send(on ? "OnEnable" : "OnDisable");
			if (!active)
				mb.StopAllCoroutines();
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToList())
				if (c is MonoBehaviour mb)
					Refresh(mb);
			foreach (Transform ch in go.transform.m_children.ToList())
				RefreshTree(ch.gameObject);
		}
	}

	/// <summary>Object.Instantiate: a copy of a GameObject with its components (public and [SerializeField] fields) and children.</summary>
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent)
		{
			switch (original)
			{
				case GameObject go:
					return CloneRoot(go, parent);
				case Component c:
					GameObject copy = CloneRoot(c.gameObject, parent);
					return copy.m_components[c.gameObject.m_components.IndexOf(c)];
				case Texture2D tex:
					var t = new Texture2D(tex.width, tex.height) { name = tex.name + "(Clone)" };
					t.SetPixels32(tex.GetPixels32());
					t.Apply();
					return t;
				default:
					throw new ArgumentException("Instantiate: cannot clone " + original?.GetType().Name);
			}
		}

		static GameObject CloneRoot(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(original, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
				CopyFields((Component)pair.Key, (Component)pair.Value, map);
			copy.transform.SetParent(parent, false);
			if (parent == null)
				copy.transform.localPosition = original.transform.position;
			Lifecycle.RefreshTree(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { m_activeSelf = src.m_activeSelf };
			map[src] = go;
			if (src.transform is RectTransform srt)
			{
				go.AddComponent<RectTransform>();
				var rt = (RectTransform)go.transform;
				rt.m_size = srt.m_size;
				rt.m_pivot = srt.m_pivot;
			}
			go.transform.localPosition = src.transform.localPosition;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components.Skip(1))
			{
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform ch in src.transform.m_children)
			{
				GameObject cc = CopyTree(ch.gameObject, map);
				cc.transform.m_parent = go.transform;
				go.transform.m_children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb)
				((Behaviour)dst).enabled = sb.enabled;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
					if (!serialized || f.IsInitOnly)
						continue;
					if (f.GetValue(src) is Events.UnityEventBase events)
					{
						// Only the listeners saved with the original come along, their objects inside the copy remapped.
						foreach ((Object target, MethodInfo method, Object argument) in events.m_persistent)
							((Events.UnityEventBase)f.GetValue(dst)).m_persistent.Add(((Object)Map(target, map), method, (Object)Map(argument, map)));
						continue;
					}
					f.SetValue(dst, Map(f.GetValue(src), map));
				}
			}
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array a:
					var arr = (Array)a.Clone();
					for (int i = 0; i < arr.Length; i++)
						arr.SetValue(Map(arr.GetValue(i), map), i);
					return arr;
				case IList list when value.GetType().IsGenericType:
					var copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
						copy.Add(Map(item, map));
					return copy;
				default:
					return value;
			}
		}
	}
}
