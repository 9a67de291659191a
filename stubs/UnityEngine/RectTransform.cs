// Stand-in of the Unity engine: RectTransform (anchors, pivot, size and anchored position; its rect from those, no layout).

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchoredPosition = Vector2.zero;
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { m_AnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { m_AnchorMax = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			// Setting the size here sends no message to the object's scripts, unlike Unity, which
			// calls OnRectTransformDimensionsChange when a RectTransform's size changes.
			set { m_SizeDelta = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return m_AnchoredPosition; }
			set { m_AnchoredPosition = value; }
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set
			{
				m_AnchoredPosition = new Vector2(value.x, value.y);
				m_LocalPosition.z = value.z;
			}
		}

		/// <summary>The lower left corner's offset from the lower left anchor.</summary>
		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		/// <summary>The upper right corner's offset from the upper right anchor.</summary>
		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		/// <summary>The rectangle in local space: its size is the size delta plus the anchors' share of the parent's rect.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = GetSize();
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 parentSize = GetParentSize();
			Vector2 delta = m_SizeDelta;
			delta[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = delta;
		}

		private Vector2 GetParentSize()
		{
			RectTransform parentRect = m_Parent as RectTransform;
			if ((object)parentRect == null)
			{
				return Vector2.zero;
			}
			Rect r = parentRect.rect;
			return new Vector2(r.width, r.height);
		}

		private Vector2 GetSize()
		{
			Vector2 parentSize = GetParentSize();
			return m_SizeDelta + Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin);
		}

		/// <summary>Where, in the parent's space, the anchored position is measured from.</summary>
		private Vector2 AnchorReference()
		{
			RectTransform parentRect = m_Parent as RectTransform;
			if ((object)parentRect == null)
			{
				return Vector2.zero;
			}
			Rect r = parentRect.rect;
			Vector2 anchor = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
			return new Vector2(r.x + r.width * anchor.x, r.y + r.height * anchor.y);
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 reference = AnchorReference();
			return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			Vector2 reference = AnchorReference();
			m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
			m_LocalPosition.z = value.z;
		}

		internal override void CopyLocalFrom(Transform source)
		{
			base.CopyLocalFrom(source);
			RectTransform rect = source as RectTransform;
			if ((object)rect != null)
			{
				m_AnchorMin = rect.m_AnchorMin;
				m_AnchorMax = rect.m_AnchorMax;
				m_AnchoredPosition = rect.m_AnchoredPosition;
				m_SizeDelta = rect.m_SizeDelta;
				m_Pivot = rect.m_Pivot;
			}
		}
	}
}
