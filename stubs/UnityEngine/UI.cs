// Stand-in for the game engine's uGUI (UnityEngine.UI), events (UnityEngine.Events), event system (UnityEngine.EventSystems) and the editor's saving of listeners (UnityEditor.Events): plain data components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> m_calls = new List<Delegate>();
		/// <summary>Listeners saved with a scene or prefab (UnityEventTools adds them): a target, its method and an object
		/// argument. RemoveAllListeners keeps them; Instantiate copies them, objects inside the copy remapped.</summary>
		internal readonly List<(Object target, MethodInfo method, Object argument)> m_persistent = new List<(Object, MethodInfo, Object)>();
		public void RemoveAllListeners() => m_calls.Clear();

		/// <summary>Calls the saved listeners, then the others; one that throws is logged and the others still run.</summary>
		protected void Call(params object[] args)
		{
			var calls = m_persistent.Where(p => Object.Alive(p.target))
				.Select(p => (Action)(() => p.method.Invoke(p.target, p.method.GetParameters().Length == 0 ? null : new object[] { p.argument })))
				.Concat(m_calls.Where(d => d != null).Select(d => (Action)(() => d.DynamicInvoke(args))));
			foreach (Action call in calls.ToList())
			{
				try
				{
					call();
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => m_calls.Add(call);
		public void Invoke() => Call();
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => m_calls.Add(call);
		public void Invoke(T0 arg0) => Call(arg0);
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	/// <summary>What the editor does when a listener is set in the inspector: saves it with the scene or prefab.</summary>
	public static class UnityEventTools
	{
		public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object
		{
			unityEvent.m_persistent.Add(((UnityEngine.Object)call.Target, call.Method, argument));
		}
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the uGUI components; it gives them a RectTransform.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class BaseEventData { }

	/// <summary>Positions in screen pixels, y up; delta is the move since the last event.</summary>
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;

	public enum EventTriggerType { PointerClick = 4 }

	/// <summary>Pointer-event listeners set in the editor on a uGUI object; the stand-in sends it clicks.</summary>
	public class EventTrigger : MonoBehaviour, IPointerClickHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			foreach (Entry entry in triggers.ToList())
				if (entry.eventID == EventTriggerType.PointerClick)
					entry.callback.Invoke(eventData);
		}
	}
}

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
		public Font font;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Image image;

		protected override void Awake()
		{
			if (image == null)
				image = GetComponent<Image>();
		}

		/// <summary>Interactable here and in every CanvasGroup above, as the engine decides.</summary>
		internal bool CanInteract()
		{
			if (!interactable || !IsActive())
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.gameObject.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable)
					return false;
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		internal void Press()
		{
			if (CanInteract())
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_isOn;

		public bool isOn
		{
			get => m_isOn;
			set
			{
				if (m_isOn == value)
					return;
				m_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	/// <summary>A vertical bar, bottom to top (1 at the top): a drag along it moves its value, which tells onValueChanged.</summary>
	public class Scrollbar : Selectable, IDragHandler
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		float m_value;

		public float value
		{
			get => m_value;
			set
			{
				if (m_value == Mathf.Clamp01(value))
					return;
				m_value = Mathf.Clamp01(value);
				onValueChanged.Invoke(m_value);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (CanInteract())
				value += eventData.delta.y / ((RectTransform)transform).rect.height;
		}
	}

	/// <summary>Typing reaches it when it has the focus (a click on it); the content type filters what is typed.</summary>
	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

		public int characterLimit;
		public ContentType contentType;
		string m_text = string.Empty;

		public string text
		{
			get => m_text;
			set => m_text = value ?? string.Empty;
		}

		internal void Type(string typed)
		{
			foreach (char c in typed)
			{
				if (characterLimit > 0 && m_text.Length >= characterLimit)
					break;
				if (Accepts(c))
					m_text += c;
			}
		}

		bool Accepts(char c)
		{
			switch (contentType)
			{
				case ContentType.IntegerNumber: return char.IsDigit(c) || c == '-' && m_text.Length == 0;
				case ContentType.DecimalNumber: return char.IsDigit(c) || c == '-' && m_text.Length == 0 || c == '.' && !m_text.Contains('.');
				case ContentType.Pin: return char.IsDigit(c);
				case ContentType.Alphanumeric: return char.IsLetterOrDigit(c);
				default: return !char.IsControl(c);
			}
		}
	}
}
