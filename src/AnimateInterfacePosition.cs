/*
 * Slides a RectTransform between two anchored offsets when the parent screen enters or exits.
 * Enter and Exit snap anchoredPosition3D to fromOffset, lerp it to toOffset through
 * CoAnimatorHelper, and hand OnEnterComplete or OnExitComplete to CoAnimator. Timing uses the base
 * class overrides when they are set. The offsets replace the position rather than adding to it, so
 * the element is expected to rest at zero.
 */
using System;
using UnityEngine;

public class AnimateInterfacePosition : AnimateInterfaceElement {

    public InterfaceScreenOffsetAnimation enterAnimation;
    public InterfaceScreenOffsetAnimation exitAnimation;

    private RectTransform rectTransform;

    public float CalcEnterDuration {
        get {
            return overrideEnterDuration != null ? overrideEnterDuration.Value : enterAnimation.duration;
        }
    }

    public float CalcExitDuration {
        get {
            return overrideExitDuration != null ? overrideExitDuration.Value : exitAnimation.duration;
        }
    }

    public float CalcEnterDelay {
        get {
            return overrideEnterDelay != null ? overrideEnterDelay.Value : enterAnimation.delay;
        }
    }

    public float CalcExitDelay {
        get {
            return overrideExitDelay != null ? overrideExitDelay.Value : exitAnimation.delay;
        }
    }

    protected override void Awake() {
        base.Awake();
        rectTransform = GetComponent<RectTransform>();
        // An element authored at, say, (0, 40) would jump to fromOffset and end at toOffset, never
        // returning to (0, 40). Drift up to 1 unit is tolerated, and only the editor checks.
        if (Application.isEditor && Vector2.Distance(rectTransform.anchoredPosition, Vector2.zero) > 1) {
            Debug.LogWarning(this + " has non-zero anchoredPos, will have broken lerps! " + rectTransform.anchoredPosition, this);
        }
    }

    public override void Enter(InterfaceScreen screen) {
        if (!Application.isPlaying)
            return;
        if (enterAnimation.animate) {
            // The z component is set too, so offsets are full Vector3 positions.
            rectTransform.anchoredPosition3D = enterAnimation.fromOffset;
            CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpAnchoredPositionTo(rectTransform, enterAnimation.toOffset, CalcEnterDuration, CalcEnterDelay, enterAnimation.easing, enterAnimation.useUnscaledDeltaTime), OnEnterComplete);
        }
    }

    public override void Exit(InterfaceScreen screen) {
        if (!Application.isPlaying)
            return;
        if (exitAnimation.animate) {
            rectTransform.anchoredPosition3D = exitAnimation.fromOffset;
            CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpAnchoredPositionTo(rectTransform, exitAnimation.toOffset, CalcExitDuration, CalcExitDelay, exitAnimation.easing, exitAnimation.useUnscaledDeltaTime), OnExitComplete);
        }
    }
}

/// <summary>
/// For example, fromOffset (0, -200, 0) and toOffset zero slide the element up 200 units into its
/// resting place.
/// </summary>
[Serializable]
public class InterfaceScreenOffsetAnimation {
    public Vector3 fromOffset;
    public Vector3 toOffset;
    public float delay;
    public bool animate = true;
    public float duration = 0.6f;
    public Ease easing = Ease.EaseInOutBack;
    public bool useUnscaledDeltaTime = true;
}
