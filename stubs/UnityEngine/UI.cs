// Stand-in of the Unity UI package (UnityEngine.UI): graphics, selectables and layout components holding values only (no drawing, no layout pass).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[field: SerializeField] public virtual Color color { get; set; } = Color.white;
		[field: SerializeField] public virtual bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1
		}

		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public Type type { get; set; } = Type.Simple;
	}

	public class Text : Graphic
	{
		[field: SerializeField] public virtual string text { get; set; } = string.Empty;
	}

	public class Shadow : UIBehaviour
	{
		[field: SerializeField] public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		[field: SerializeField] public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	[Serializable]
	public struct Navigation
	{
		public enum Mode
		{
			None = 0,
			Automatic = 3
		}

		[field: SerializeField] public Mode mode { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1
		}

		protected enum SelectionState
		{
			Normal = 0,
			Highlighted = 1,
			Pressed = 2,
			Disabled = 4
		}

		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		[field: SerializeField] public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
		[field: SerializeField] public Transition transition { get; set; } = Transition.ColorTint;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				DoStateTransition(currentSelectionState, false);
			}
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		/// <summary>Disabled when not interactable (itself or through a canvas group above it), else Normal: no pointer reaches it here.</summary>
		protected SelectionState currentSelectionState
		{
			get { return IsInteractable() ? SelectionState.Normal : SelectionState.Disabled; }
		}

		private bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			// Every ancestor's groups are checked: this stub never reads ignoreParentGroups, so
			// unlike Unity the walk does not stop at a group that sets it, and a non-interactable
			// group further up still disables this selectable.
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
					if (group.enabled && !group.interactable)
						return false;
			return true;
		}

		protected override void Awake()
		{
			if (m_TargetGraphic == null)
				m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		/// <summary>
		/// Empty here, so no tint ever reaches the target graphic; Unity's applies the chosen
		/// colour tint for the new state.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		/// <summary>
		/// Nothing in this stub invokes it; in Unity a click or submit on the button does.
		/// </summary>
		[field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[SerializeField] private bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			// Only stores the flag, unlike Unity's Toggle, which also fires onValueChanged.
			set { m_IsOn = value; }
		}
	}

	public class Slider : Selectable
	{
		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				m_MinValue = value;
				Set(m_Value);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		/// <summary>Kept between minValue and maxValue.</summary>
		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		private void Set(float input)
		{
			// Clamps only: Unity's Slider also rounds when wholeNumbers is set and fires
			// onValueChanged, neither of which this stub has.
			m_Value = Mathf.Clamp(input, m_MinValue, m_MaxValue);
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData()
			{
			}

			public OptionData(string text)
			{
				this.text = text;
			}

			[field: SerializeField] public string text { get; set; }
		}

		[SerializeField] private int m_Value;

		[field: SerializeField] public Text captionText { get; set; }
		[field: SerializeField] public List<OptionData> options { get; set; } = new List<OptionData>();

		/// <summary>The chosen option's index; setting it shows the option in captionText.</summary>
		public int value
		{
			get { return m_Value; }
			set
			{
				// With no options this stub stores 0, where Unity in play mode leaves the value as
				// it is; no onValueChanged fires here.
				int newValue = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
				if (m_Value == newValue)
					return;
				m_Value = newValue;
				if (captionText != null && options.Count > 0)
					captionText.text = options[m_Value].text ?? string.Empty;
			}
		}
	}

	public class InputField : Selectable
	{
		[field: SerializeField] public string text { get; set; } = string.Empty;
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[field: SerializeField] public virtual bool ignoreLayout { get; set; }
		[field: SerializeField] public virtual float minWidth { get; set; } = -1f;
		[field: SerializeField] public virtual float minHeight { get; set; } = -1f;
		[field: SerializeField] public virtual float preferredWidth { get; set; } = -1f;
		[field: SerializeField] public virtual float preferredHeight { get; set; } = -1f;
		[field: SerializeField] public virtual float flexibleWidth { get; set; } = -1f;
		[field: SerializeField] public virtual float flexibleHeight { get; set; } = -1f;
	}

	/// <summary>The sizes that a LayoutElement on the rect asks for (0 where it sets none); no other layout source is read.</summary>
	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			return element == null ? 0f : Size(axis == 0 ? element.minWidth : element.minHeight);
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			if (element == null)
				return 0f;
			float min = Size(axis == 0 ? element.minWidth : element.minHeight);
			return Math.Max(min, Size(axis == 0 ? element.preferredWidth : element.preferredHeight));
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			return element == null ? 0f : Size(axis == 0 ? element.flexibleWidth : element.flexibleHeight);
		}

		private static LayoutElement Element(RectTransform rect)
		{
			if (rect == null)
				return null;
			LayoutElement element = rect.GetComponent<LayoutElement>();
			if (element == null || !element.enabled || element.ignoreLayout)
				return null;
			return element;
		}

		private static float Size(float value)
		{
			return value < 0f ? 0f : value;
		}
	}

	/// <summary>No layout pass runs here: marking a rect changes nothing.</summary>
	public class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] private RectOffset m_Padding = new RectOffset();
		[SerializeField] private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

		protected RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>
		/// Empty here; Unity's gathers the active child rects that do not ignore layout.
		/// </summary>
		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		/// <summary>The group's own sizes along an axis (0 horizontal, 1 vertical): nothing reads them here, so they are not kept.</summary>
		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
		}

		/// <summary>As in Unity: anchors the child to the top left, then sets its size and offset along the axis.</summary>
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null)
				return;
			rect.anchorMin = Vector2.up;
			rect.anchorMax = Vector2.up;

			Vector2 sizeDelta = rect.sizeDelta;
			sizeDelta[axis] = size;
			rect.sizeDelta = sizeDelta;

			Vector2 anchoredPosition = rect.anchoredPosition;
			anchoredPosition[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
			rect.anchoredPosition = anchoredPosition;
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[field: SerializeField] public float spacing { get; set; }
		[field: SerializeField] public bool childForceExpandWidth { get; set; } = true;
		[field: SerializeField] public bool childForceExpandHeight { get; set; } = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputVertical()
		{
		}

		/// <summary>
		/// Empty, as are the other layout steps of the three groups: no child is ever sized or
		/// placed here, unlike Unity.
		/// </summary>
		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint
		{
			Flexible = 0,
			FixedRowCount = 2
		}

		[SerializeField] private int m_ConstraintCount = 2;

		[field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		[field: SerializeField] public Constraint constraint { get; set; } = Constraint.Flexible;

		public int constraintCount
		{
			get { return m_ConstraintCount; }
			set { m_ConstraintCount = Math.Max(1, value); }
		}

		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}
}
