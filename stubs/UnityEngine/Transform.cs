// Stand-in of the Unity engine: Transform (parent and children in sibling order, local and world pose with real math).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		// ---- Local and world pose ----

		internal virtual Vector3 GetLocalPosition()
		{
			return m_LocalPosition;
		}

		internal virtual void SetLocalPosition(Vector3 value)
		{
			m_LocalPosition = value;
		}

		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set { SetLocalPosition(value); }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? GetLocalPosition() : m_Parent.TransformPointInternal(GetLocalPosition()); }
			set { SetLocalPosition((object)m_Parent == null ? value : m_Parent.InverseTransformPointInternal(value)); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>The world scale, ignoring the skew that rotated parents give (as Unity's lossyScale).</summary>
		internal Vector3 lossyScaleInternal
		{
			// Unity exposes this as the public lossyScale, but here it is internal, so game code
			// has no way to read the world scale.
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScaleInternal, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		/// <summary>A point in this transform's space, in world space.</summary>
		internal Vector3 TransformPointInternal(Vector3 point)
		{
			// Unity's public TransformPoint and InverseTransformPoint have no public counterpart
			// here, because this method and its inverse are internal.
			Vector3 inParent = GetLocalPosition() + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
			return (object)m_Parent == null ? inParent : m_Parent.TransformPointInternal(inParent);
		}

		/// <summary>A world point, in this transform's space.</summary>
		internal Vector3 InverseTransformPointInternal(Vector3 point)
		{
			Vector3 inParent = (object)m_Parent == null ? point : m_Parent.InverseTransformPointInternal(point);
			return DivideScale(Quaternion.Inverse(m_LocalRotation) * (inParent - GetLocalPosition()), m_LocalScale);
		}

		internal static Vector3 DivideScale(Vector3 value, Vector3 scale)
		{
			return new Vector3(scale.x == 0f ? 0f : value.x / scale.x, scale.y == 0f ? 0f : value.y / scale.y, scale.z == 0f ? 0f : value.z / scale.z);
		}

		internal virtual void CopyLocalFrom(Transform source)
		{
			m_LocalPosition = source.m_LocalPosition;
			m_LocalRotation = source.m_LocalRotation;
			m_LocalScale = source.m_LocalScale;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				rotation = rotation * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}

		public void LookAt(Transform target)
		{
			if ((object)target != null)
			{
				LookAt(target.position);
			}
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
		}

		// ---- Hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		/// <summary>Moves this under the parent (last sibling); worldPositionStays keeps the world pose, else the local values stay.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == (object)m_Parent || m_Destroyed)
			{
				return;
			}
			for (Transform t = parent; (object)t != null; t = t.m_Parent)
			{
				if (t == this)
				{
					Debug.LogError("Failed to set the parent of '" + name + "': it would become a child of itself.");
					return;
				}
			}
			GameObject go = m_GameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScaleInternal;
			Transform oldRoot = root;

			DetachInternal();
			if ((object)parent == null)
			{
				// A child leaving its root stays in that root's scene.
				go.m_Persistent = oldRoot.m_GameObject.m_Persistent;
			}
			else
			{
				AttachInternal(parent);
			}
			if (worldPositionStays)
			{
				rotation = worldRotation;
				m_LocalScale = (object)m_Parent == null ? worldScale : DivideScale(worldScale, m_Parent.lossyScaleInternal);
				position = worldPosition;
			}

			// Unity sends OnTransformParentChanged and OnTransformChildrenChanged messages to
			// scripts when a parent changes, but this stub sends neither, and its only follow-up
			// is this call.
			Engine.UpdateActive(go, wasActive);
		}

		internal void DetachInternal()
		{
			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
				m_Parent = null;
			}
		}

		internal void AttachInternal(Transform parent)
		{
			DetachInternal();
			m_Parent = parent;
			parent.m_Children.Add(this);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
			}
			return m_Children[index];
		}

		/// <summary>The child of that name, or the descendant at a path such as "a/b".</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public void SetAsFirstSibling()
		{
			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
				m_Parent.m_Children.Insert(0, this);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		private sealed class Enumerator : IEnumerator
		{
			private readonly Transform outer;
			private int currentIndex = -1;

			internal Enumerator(Transform outer)
			{
				this.outer = outer;
			}

			public object Current
			{
				get { return outer.GetChild(currentIndex); }
			}

			public bool MoveNext()
			{
				return ++currentIndex < outer.childCount;
			}

			public void Reset()
			{
				currentIndex = -1;
			}
		}
	}
}
