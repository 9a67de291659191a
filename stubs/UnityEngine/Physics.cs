// Stand-in of the Unity engine: colliders, rigidbodies and box casts over the colliders' boxes (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		Ignore = 1
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1
	}

	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public bool isTrigger { get; set; }

		/// <summary>The world box around the collider; empty at the object's position when disabled.</summary>
		public Bounds bounds
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy)
					return new Bounds(transform.position, Vector3.zero);
				return GetWorldBounds();
			}
		}

		internal virtual Bounds GetWorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		internal static Vector3 LossyScale(Transform t)
		{
			Vector3 scale = Vector3.one;
			for (; t != null; t = t.parent)
				scale = Vector3.Scale(scale, t.localScale);
			return scale;
		}
	}

	public class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; } = Vector3.zero;
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The box scaled and turned by the transform, then boxed again along the world axes.</summary>
		internal override Bounds GetWorldBounds()
		{
			Vector3 scale = LossyScale(transform);
			Quaternion rotation = transform.rotation;
			Vector3 worldCenter = transform.position + rotation * Vector3.Scale(center, scale);
			Vector3 half = Vector3.Scale(size, scale) * 0.5f;
			Vector3 ex = rotation * new Vector3(half.x, 0f, 0f);
			Vector3 ey = rotation * new Vector3(0f, half.y, 0f);
			Vector3 ez = rotation * new Vector3(0f, 0f, half.z);
			Vector3 extents = new Vector3(
				Math.Abs(ex.x) + Math.Abs(ey.x) + Math.Abs(ez.x),
				Math.Abs(ex.y) + Math.Abs(ey.y) + Math.Abs(ez.y),
				Math.Abs(ex.z) + Math.Abs(ey.z) + Math.Abs(ez.z));
			return new Bounds(worldCenter, extents * 2f);
		}
	}

	public class Rigidbody : Component
	{
		[field: SerializeField] public bool isKinematic { get; set; }
		[field: SerializeField] public CollisionDetectionMode collisionDetectionMode { get; set; } = CollisionDetectionMode.Discrete;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		/// <summary>Nothing here simulates collisions, so there is nothing to ignore.</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
		}

		/// <summary>
		/// Every live, enabled collider on a layer in the mask whose world box meets the box swept from
		/// center along direction for maxDistance (boxes already touching at the start count too).
		/// The orientation is not used: the box stays aligned with the world axes.
		/// </summary>
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			Vector3 end = center + direction.normalized * maxDistance;
			Vector3 min = new Vector3(Math.Min(center.x, end.x), Math.Min(center.y, end.y), Math.Min(center.z, end.z)) - halfExtents;
			Vector3 max = new Vector3(Math.Max(center.x, end.x), Math.Max(center.y, end.y), Math.Max(center.z, end.z)) + halfExtents;
			Bounds sweep = new Bounds((min + max) * 0.5f, max - min);

			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				// FindObjectsOfType gives only those active in the hierarchy.
				if (!collider.enabled)
					continue;
				if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
					continue;
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				if (!Overlaps(sweep, collider.bounds))
					continue;
				hits.Add(new RaycastHit { collider = collider });
			}
			return hits.ToArray();
		}

		private static bool Overlaps(Bounds a, Bounds b)
		{
			Vector3 aMin = a.center - a.extents, aMax = a.center + a.extents;
			Vector3 bMin = b.center - b.extents, bMax = b.center + b.extents;
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}
	}
}
