/*
 * A LootyButton that behaves as one choice in a group. Pressing it asks the
 * TogglableLootyButtonContainer found among its parents to select it, and the container sets
 * Selected on every button under it. Each change to Selected refreshes the UI, which lifts the
 * foreground 6 units when unselected, 2 when selected and 4 more under controller highlight. When
 * Transparent, the lift is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TogglableLootyButton : LootyButton {

    private bool m_Selected;
    public bool Selected {
        get { return m_Selected; }
        // Every assignment triggers a non-instant refresh, even when the value is unchanged.
        set {
            m_Selected = value;
            Refresh(false);
        }
    }

    private TogglableLootyButtonContainer container;

    protected override void OnDestroy() {
        base.OnDestroy();
        CoAnimator.CancelAnimation(id + " pos");
        CoAnimator.CancelAnimation(id + " col");
    }

    protected override void Start() {
        base.Start();
        container = MitabexHelper.GetComponentInParents<TogglableLootyButtonContainer>(this);
        if (container == null) {
            Debug.LogError("TogglableLootyButton is missing container, it won't function properly without one! " + this, this);
        }
    }


    protected override void DoStateTransition(Selectable.SelectionState state, bool instant) {
        // The group is only changed on press and only in play mode. Other states just pass through
        // to the base transition.
        if (Application.isPlaying && state == SelectionState.Pressed) {
            container.SetSelected(this);
        }

        base.DoStateTransition(state, instant);
    }

    protected override void RefreshStateUI(bool instant) {
        if (!IsActive())
            return;

        // Transparent buttons scale both offsets to zero and so stay flat.
        int offsetScale = Transparent ? 0 : 1;
        Vector2 unSelectedOffset = Vector2.up * 6 * offsetScale;
        Vector2 selectedOffset = Vector2.up * 2 * offsetScale;
        Vector2 offset = Selected ? selectedOffset : unSelectedOffset;

        if (currentSelectionState == SelectionState.Highlighted && LootyEnvironment.usesControllerInput) {
            // For example, an unselected button under controller highlight rises to 6 + 4 = 10.
            Vector2 controllerHighlightOffset = offset + Vector2.up * 4f;
            if (instant) {
                foregroundContainer.anchoredPosition3D = controllerHighlightOffset;
            } else {
                // A short 0.125 s lerp on unscaled time, so it still moves while the game is
                // paused or slowed.
                CoAnimatorHelper.LerpAnchoredPositionTo(foregroundContainer, controllerHighlightOffset, 0.125f, 0, Ease.EaseInOutBack, true);
            }
        } else {
            if (instant) {
                foregroundContainer.anchoredPosition3D = offset;
            } else {
                CoAnimatorHelper.LerpAnchoredPositionTo(foregroundContainer, offset, 0.125f, 0, Ease.EaseInOutBack, true);
            }
        }
    }
}
