// Stand-in of the Unity engine: UnityEngine.EventSystems (UI behaviour base, event system, event triggers, pointer handlers); no input is routed here.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}
	}

	public class BaseEventData
	{
		/// <summary>
		/// The eventSystem argument is ignored here; Unity's BaseEventData keeps it to serve
		/// selectedObject and currentInputModule.
		/// </summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		/// <summary>The first enabled event system that is not destroyed.</summary>
		public static EventSystem current
		{
			get
			{
				m_EventSystems.RemoveAll(system => system == null);
				return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
			}
		}

		[field: NonSerialized] public GameObject currentSelectedGameObject { get; private set; }

		protected override void OnEnable()
		{
			base.OnEnable();
			m_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		/// <summary>Selects the object: the old one's event triggers hear Deselect, the new one's Select.</summary>
		public void SetSelectedGameObject(GameObject selected)
		{
			if (selected == currentSelectedGameObject)
				return;
			BaseEventData eventData = new BaseEventData(this);
			GameObject previous = currentSelectedGameObject;
			currentSelectedGameObject = selected;
			// Here Deselect and Select reach only EventTrigger components, enabled or not. Unity
			// sends them to every enabled component that implements IDeselectHandler or
			// ISelectHandler.
			if (previous != null)
				foreach (EventTrigger trigger in previous.transform.GetComponents<EventTrigger>())
					trigger.Execute(EventTriggerType.Deselect, eventData);
			if (selected != null)
				foreach (EventTrigger trigger in selected.transform.GetComponents<EventTrigger>())
					trigger.Execute(EventTriggerType.Select, eventData);
		}
	}

	public enum EventTriggerType
	{
		PointerClick = 4,
		Select = 9,
		Deselect = 10
	}

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get
			{
				if (m_Delegates == null)
					m_Delegates = new List<Entry>();
				return m_Delegates;
			}
			set
			{
				m_Delegates = value;
			}
		}

		internal void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
				if (entry.eventID == id && entry.callback != null)
					entry.callback.Invoke(eventData);
		}
	}
}
