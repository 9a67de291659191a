// Stand-in of the Unity engine: GameObject (its components, active state and layer).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// The component being constructed belongs to this GameObject (read by Component's constructor).
		internal static GameObject s_Constructing;

		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// A root kept through scene loads (DontDestroyOnLoad); read on the root only.
		internal bool m_Persistent;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			if (components == null)
			{
				return;
			}
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		/// <summary>A bare GameObject with its (Rect)Transform and no lifecycle calls, for the engine's own use.</summary>
		internal GameObject(string name, bool rectTransform)
		{
			m_Name = name;
			m_Transform = (Transform)Engine.CreateComponent(rectTransform ? typeof(RectTransform) : typeof(Transform), this);
			m_Components.Add(m_Transform);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		/// <summary>
		/// Any int is kept here. Unity takes only layers 0 to 31 and logs an error for any other
		/// value.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.UpdateActive(this, wasActive);
		}

		// ---- Components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds the component (after those its [RequireComponent] names); Awake and OnEnable run if the object is active.</summary>
		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed)
			{
				return null;
			}
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (componentType.IsAbstract || componentType.IsInterface || componentType.ContainsGenericParameters)
			{
				Debug.LogError("Cannot add component of type '" + componentType.Name + "' to " + m_Name + ": the type is abstract.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
				{
					ConvertToRectTransform();
					return m_Transform;
				}
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + m_Name + " because such a component is already added to the game object!");
				return null;
			}

			// There is no [DisallowMultipleComponent] check here, so a second component of such a
			// type is added. Unity refuses it and logs an error.
			Component component = Engine.CreateComponent(componentType, this);
			if ((object)component == null)
			{
				return null;
			}
			Cloner.FillSerializedDefaults(component);
			// The new component counts for the requirements of those it requires (a Player is the GridObject its Attack needs).
			m_Components.Add(component);
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				AddRequired(require.m_Type0);
				AddRequired(require.m_Type1);
				AddRequired(require.m_Type2);
			}
			m_Components.Remove(component);
			m_Components.Add(component);
			if (activeInHierarchy)
			{
				component.OnActivated();
			}
			return component;
		}

		private void AddRequired(Type type)
		{
			if (type == null || (object)GetComponent(type) != null)
			{
				return;
			}
			if (type == typeof(RectTransform))
			{
				ConvertToRectTransform();
				return;
			}
			if (!type.IsAbstract && !type.IsInterface)
			{
				AddComponent(type);
			}
		}

		/// <summary>Adding a RectTransform replaces the Transform, keeping its place, pose and children.</summary>
		private void ConvertToRectTransform()
		{
			Transform old = m_Transform;
			RectTransform rect = (RectTransform)Engine.CreateComponent(typeof(RectTransform), this);
			rect.m_Parent = old.m_Parent;
			if ((object)old.m_Parent != null)
			{
				List<Transform> siblings = old.m_Parent.m_Children;
				siblings[siblings.IndexOf(old)] = rect;
			}
			Vector3 localPosition = old.localPosition;
			rect.m_Children.AddRange(old.m_Children);
			foreach (Transform child in rect.m_Children)
			{
				child.m_Parent = rect;
			}
			rect.m_LocalRotation = old.m_LocalRotation;
			rect.m_LocalScale = old.m_LocalScale;
			rect.hideFlags = old.hideFlags;
			m_Components[0] = rect;
			m_Transform = rect;
			rect.localPosition = localPosition;
			old.m_Children.Clear();
			old.m_Parent = null;
			old.m_Destroyed = true;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in m_Components)
			{
				if (type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in m_Components)
			{
				if (component is T t)
				{
					found.Add(t);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		/// <summary>Depth first, this object first; inactive objects only with includeInactive.</summary>
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component found = GetComponent(type);
				if ((object)found != null)
				{
					return found;
				}
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				Component found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if ((object)found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component component in m_Components)
			{
				if (component is T t)
				{
					found.Add(t);
				}
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(found, includeInactive);
			}
		}

		/// <summary>This object, then up the parents, skipping inactive objects.</summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (t.m_GameObject.activeInHierarchy)
				{
					Component found = t.m_GameObject.GetComponent(type);
					if ((object)found != null)
					{
						return found;
					}
				}
			}
			return null;
		}
	}
}
