// Stand-in of the Unity engine: Component and Behaviour (a component's GameObject, its lookups and the enabled flag).

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public Component()
		{
			m_GameObject = GameObject.s_Constructing;
		}

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return (object)m_GameObject == null ? null : m_GameObject.m_Transform; }
		}

		internal override string GetName()
		{
			return (object)m_GameObject == null ? m_Name : m_GameObject.m_Name;
		}

		internal override void SetName(string value)
		{
			if ((object)m_GameObject == null)
			{
				m_Name = value;
			}
			else
			{
				m_GameObject.m_Name = value;
			}
		}

		/// <summary>The GameObject became active in the hierarchy (or this was added to an active one).</summary>
		internal virtual void OnActivated()
		{
		}

		/// <summary>The GameObject stopped being active in the hierarchy.</summary>
		internal virtual void OnDeactivated()
		{
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)m_GameObject.GetComponentInParent(typeof(T));
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				OnEnabledChanged();
			}
		}

		public bool isActiveAndEnabled
		{
			get { return IsActiveAndEnabled(); }
		}

		internal virtual bool IsActiveAndEnabled()
		{
			return m_Enabled && !m_Destroyed && (object)m_GameObject != null && m_GameObject.activeInHierarchy;
		}

		internal virtual void OnEnabledChanged()
		{
		}
	}
}
