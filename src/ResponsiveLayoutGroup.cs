/*
 * A LayoutGroup that stacks its children along an axis chosen from the screen's shape: vertical in
 * portrait and horizontal in landscape, swapped by reverseLayout. Each pass first rebuilds the
 * list of active, non-ignored children. The input passes report sizes summed along the stacking
 * axis and the largest child size across it. The set passes give each child its preferred size
 * plus a flexible share of the leftover along the stacking axis, stretch it to the full content
 * size across, and shift the run by childAlignment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResponsiveLayoutGroup : LayoutGroup {

    [Tooltip("Use this to flip which axis should be used in each orientation")]
    public bool reverseLayout;
    public Vector2 spacing = Vector2.zero;

    private List<RectTransform> activeChildren = new List<RectTransform>();

    public override void CalculateLayoutInputHorizontal() {
        SetSize(Axis.Horizontal);
    }

    public override void CalculateLayoutInputVertical() {
        SetSize(Axis.Vertical);
    }

    public override void SetLayoutHorizontal() {
        LayoutChildren(Axis.Horizontal);
    }

    public override void SetLayoutVertical() {
        LayoutChildren(Axis.Vertical);
    }

    private Axis GetDirectionAxis() {
        // This reads the screen, not this rect. A 1080x1920 screen gives Vertical, or Horizontal
        // with reverseLayout. A square screen gives Horizontal either way, because both
        // comparisons are false.
        return (reverseLayout ? Screen.width > Screen.height : Screen.width < Screen.height) ? Axis.Vertical : Axis.Horizontal;
    }

    private void SetSize(Axis axis) {
        RefreshActiveChildrenParticipatingInLayout();

        float totalMin = 0;
        float totalPreferred = 0;
        float totalFlexible = 0;
        if (axis == GetDirectionAxis()) {
            GetCumulativeSizesInChildren(axis, ref totalMin, ref totalPreferred, ref totalFlexible);
        } else {
            GetMaximumSizesInChildren(axis, ref totalMin, ref totalPreferred, ref totalFlexible);
        }

        // The int cast follows Unity's axis numbering, 0 for horizontal and 1 for vertical, which
        // the rest of this class also relies on.
        SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, (int)axis);
    }

    private void GetCumulativeSizesInChildren(Axis axis, ref float totalMin, ref float totalPreferred, ref float totalFlexible) {
        int padding = (int)axis == 0 ? this.padding.horizontal : this.padding.vertical;
        float spacing = axis == Axis.Vertical ? this.spacing.y : this.spacing.x;

        // Padding seeds the totals. For example, padding 20, three children of preferred width 100
        // and spacing 10 give 20 + 300 + 20 = 340.
        totalMin = padding;
        totalPreferred = padding;
        // Flexible is a weight shared out by the parent, not a size: padding is no part of it.
        totalFlexible = 0;
        for (int i = 0; i < activeChildren.Count; i++) {
			RectTransform rect = activeChildren[i];
            float min = LayoutUtility.GetMinSize(rect, (int)axis);
            float preferred = LayoutUtility.GetPreferredSize(rect, (int)axis);
            float flexible = LayoutUtility.GetFlexibleSize(rect, (int)axis);

            totalMin += min;
            totalPreferred += preferred;
            totalFlexible += flexible;
        }
        totalMin += spacing * (activeChildren.Count - 1);
        totalPreferred += spacing * (activeChildren.Count - 1);
    }

    private void GetMaximumSizesInChildren(Axis axis, ref float totalMin, ref float totalPreferred, ref float totalFlexible) {
        int padding = (int)axis == 0 ? this.padding.horizontal : this.padding.vertical;
        // This is only called for the cross axis, where the condition is false and the spacing is
        // zero.
        float spacing = GetDirectionAxis() == axis ? (axis == Axis.Vertical ? this.spacing.y : this.spacing.x) : 0;

        totalMin = 0;
        totalPreferred = 0;
        totalFlexible = 0;
        for (int i = 0; i < activeChildren.Count; i++) {
			RectTransform rect = activeChildren[i];
            float min = LayoutUtility.GetMinSize(rect, (int)axis) + spacing;
            float preferred = LayoutUtility.GetPreferredSize(rect, (int)axis) + spacing;
            float flexible = LayoutUtility.GetFlexibleSize(rect, (int)axis);

            // Across the stacking axis the group needs only as much as its largest child, so each
            // total keeps its maximum.
            if (min > totalMin)
                totalMin = min;
            if (preferred > totalPreferred)
                totalPreferred = preferred;
            if (flexible > totalFlexible)
                totalFlexible = flexible;
        }
        totalMin += padding;
        totalPreferred += padding;
    }

    private void RefreshActiveChildrenParticipatingInLayout() {
        activeChildren.Clear();

        List<Transform> children = MitabexHelper.GetChildren(rectTransform);

        for (int i = 0; i < children.Count; i++) {
            RectTransform childRect = children[i] as RectTransform;
            if (!childRect.gameObject.activeInHierarchy)
                continue;

            LayoutElement layoutElement = childRect.GetComponent<LayoutElement>();
            if (layoutElement != null && layoutElement.ignoreLayout)
                continue;

            activeChildren.Add(childRect);
        }
    }

    private float GetTotalFlexibleSize(Axis axis) {
        float totalFlexible = 0f;
        for (int i = 0; i < activeChildren.Count; i++) {
			RectTransform child = activeChildren[i];
            totalFlexible += LayoutUtility.GetFlexibleSize(child, (int)axis);
        }
        return totalFlexible;
    }

    private float GetAvailableContentSize(Axis axis) {
        // Gaps only take room along the stacking axis. Across it, every child sits at the same
        // position.
        float spacing = ((int)axis == 0 ? this.spacing.x : this.spacing.y) * (activeChildren.Count - 1);
        if (GetDirectionAxis() != axis)
            spacing = 0;

        if ((int)axis == 0) {
            return rectTransform.rect.width - padding.horizontal - spacing;
        }
        return rectTransform.rect.height - padding.vertical - spacing;
    }

    /// <summary>
    /// This is the room left after every preferred size. For example, width 500, horizontal padding
    /// 20 and two gaps of 10 leave 460; children of 100, 100 and 150 leave 110.
    /// </summary>
    private float GetLeftoverSize(Axis axis) {
        float leftover = 0;
        for (int i = 0; i < activeChildren.Count; i++) {
			RectTransform child = activeChildren[i];
            leftover += LayoutUtility.GetPreferredSize(child, (int)axis);
        }
        return GetAvailableContentSize(axis) - leftover;
    }

    private void LayoutChildren(Axis axis) {
        RefreshActiveChildrenParticipatingInLayout();

        if (activeChildren.Count == 0)
            return;

        float availableSize = GetAvailableContentSize(axis);
        float pos = (int)axis == 0 ? padding.left : padding.top;
        Axis directionAxis = GetDirectionAxis();

        float totalFlexible = GetTotalFlexibleSize(axis);
        float leftover = GetLeftoverSize(axis);

        float carrySize = 0;
        Dictionary<RectTransform, float> sizes = new Dictionary<RectTransform, float>();
        for (int i = 0; i < activeChildren.Count; i++) {
			RectTransform child = activeChildren[i];

            float size = LayoutUtility.GetPreferredSize(child, (int)axis);
            // The leftover is split by flexible weight, so two children with weight 1 share 110 as
            // 55 each. A negative leftover gives a negative share, which is skipped. With no
            // flexible child the division is 0/0, which is NaN and fails the check, so sizes stay
            // at their preferred values.
            float flexible = LayoutUtility.GetFlexibleSize(child, (int)axis) / totalFlexible * leftover;
            if (flexible > 0)
                size += flexible;

            // Across the stacking axis, every child is stretched to the full content size.
            if (axis != directionAxis)
                size = availableSize;
            
            sizes.Add(child, size);
            
            carrySize += size;
        }

        if (axis != directionAxis)
            carrySize += (activeChildren.Count - 1) * ((int)axis == 0 ? spacing.x : spacing.y);

        // The unused run length drives alignment. For example, 460 available and 350 used leave
        // 110, which a centered alignment halves to a 55 shift.
        float extraSpace = availableSize - carrySize;
        // Handle vertical alignment
        if (axis == Axis.Vertical && axis == directionAxis) {
            if (childAlignment == TextAnchor.MiddleCenter || childAlignment == TextAnchor.MiddleLeft || childAlignment == TextAnchor.MiddleRight) {
                pos += extraSpace * 0.5f;
            } else if (childAlignment == TextAnchor.LowerCenter || childAlignment == TextAnchor.LowerLeft || childAlignment == TextAnchor.LowerRight) {
                pos += extraSpace;
            }
        } else if (axis == Axis.Horizontal && axis == directionAxis) {
            if (childAlignment == TextAnchor.LowerCenter || childAlignment == TextAnchor.MiddleCenter || childAlignment == TextAnchor.UpperCenter) {
                pos += extraSpace * 0.5f;
            } else if (childAlignment == TextAnchor.LowerRight || childAlignment == TextAnchor.MiddleRight || childAlignment == TextAnchor.UpperRight) {
                pos += extraSpace;
            }
        }

        for (int i = 0; i < activeChildren.Count; i++) {
			RectTransform child = activeChildren[i];

            SetChildAlongAxis(child, (int)axis, pos, sizes[child]);

            // child.rect already holds the size just set, so the next child starts one gap after
            // it. On the cross axis, every child starts at the padding.
            if (axis == directionAxis)
                pos += (axis == Axis.Vertical ? child.rect.height + spacing.y : child.rect.width + spacing.x);

            // Each child is flagged so its own nested layout reflows at the new size.
            LayoutRebuilder.MarkLayoutForRebuild(child);
        }
    }


}
