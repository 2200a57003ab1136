// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): written
// for this project. The components keep what the scripts set; a button is pressed by calling
// Press(), which the start does for a button named by its object path.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<System.Delegate> m_listeners = new List<System.Delegate>();
		public void RemoveAllListeners() { m_listeners.Clear(); }
		// A listener that throws is logged as the engine logs what a frame throws; the others still run.
		protected static void Call(System.Action call)
		{
			try { call(); }
			catch (System.Exception e) { Debug.LogException(e); }
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in m_listeners.ToArray()) Call(() => a()); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_listeners.ToArray()) Call(() => a(arg0)); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 delta;
	}

	public class UIBehaviour : MonoBehaviour { }

	public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

	// Calls what the scene wired to a finger going down on or up from its object.
	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();
		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(eventData);
		}
		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
	}
}

namespace UnityEngine
{
	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
	}

	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite overrideSprite { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		// What a tap on the button does: nothing when it is off or not interactable.
		public bool Press()
		{
			if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
			onClick.Invoke();
			return true;
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 m_normalizedPosition = new Vector2(0, 1);
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition
		{
			get { return m_normalizedPosition; }
			set
			{
				Vector2 v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
				if (v == m_normalizedPosition) return;
				m_normalizedPosition = v;
				onValueChanged.Invoke(v);
			}
		}
		// A drag moves the content by the drag's delta, a screen height being the whole range.
		public virtual void OnDrag(PointerEventData eventData)
		{
			normalizedPosition = new Vector2(normalizedPosition.x, normalizedPosition.y + eventData.delta.y / Screen.height);
		}
	}
}
