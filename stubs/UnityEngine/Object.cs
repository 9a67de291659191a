// Stand-in of the Unity engine: the base Object (identity, "destroyed is null", Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		HideInHierarchy = 1
	}

	public class Object
	{
		private static int s_NextInstanceID;

		internal string m_Name;
		internal int m_InstanceID;
		// Set when the object is gone: from then on it compares equal to null.
		internal bool m_Destroyed;
		// Set while OnDisable/OnDestroy run for a destroy, so that a second Destroy is ignored.
		internal bool m_Destroying;

		public Object()
		{
			Register();
		}

		/// <summary>Gives the object its id and lists it among the live objects (also for objects made without a constructor).</summary>
		internal void Register()
		{
			if (m_InstanceID != 0)
			{
				return;
			}
			m_InstanceID = --s_NextInstanceID;
			Engine.s_Live.Add(this);
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		internal static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		private static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = (object)lhs == null;
			bool rhsNull = (object)rhs == null;
			if (lhsNull && rhsNull)
			{
				return true;
			}
			if (rhsNull)
			{
				return !IsAlive(lhs);
			}
			if (lhsNull)
			{
				return !IsAlive(rhs);
			}
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public override bool Equals(object other)
		{
			Object obj = other as Object;
			if ((object)obj == null && other != null)
			{
				return false;
			}
			return CompareBaseObjects(this, obj);
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			if (m_Destroyed)
			{
				return "null";
			}
			return name + " (" + GetType().FullName + ")";
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, true, true, position, rotation);
		}

		// ---- Destroy ----

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			Engine.s_PendingDestroy.Add(new Engine.PendingDestroy { target = obj, time = Time.time });
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		/// <summary>The GameObject itself, or the one holding the component; null (by reference) for other objects.</summary>
		internal static GameObject GameObjectOf(Object obj)
		{
			GameObject go = obj as GameObject;
			if ((object)go == null && obj is Component component)
			{
				go = component.m_GameObject;
			}
			return go;
		}

		/// <summary>Keeps a root GameObject (or the root holding a component) through scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = GameObjectOf(target);
			if (!IsAlive(go))
			{
				return;
			}
			if ((object)go.transform.m_Parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_Persistent = true;
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.s_Live)
			{
				if (IsFindable(o, type))
				{
					return o;
				}
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Engine.s_Live)
			{
				if (IsFindable(o, typeof(T)))
				{
					found.Add((T)o);
				}
			}
			return found.ToArray();
		}

		/// <summary>Live objects of the type: components and GameObjects only when active in the hierarchy.</summary>
		private static bool IsFindable(Object o, Type type)
		{
			if (o.m_Destroyed || !type.IsInstanceOfType(o))
			{
				return false;
			}
			if (o is Component component)
			{
				return component.m_GameObject != null && component.m_GameObject.activeInHierarchy;
			}
			if (o is GameObject go)
			{
				return go.activeInHierarchy;
			}
			return true;
		}
	}
}
