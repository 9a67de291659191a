/*
 * Fades a UI element when its parent screen enters or exits. It drives either an Image's color
 * alpha or, failing that, a CanvasGroup's alpha. Awake picks the target and records its starting
 * alpha. Enter and Exit snap the alpha to the "from" fraction, lerp it to the "to" fraction (both
 * scaled by the recorded alpha), and hand OnEnterComplete or OnExitComplete to CoAnimator.
 * ExitTransitionComplete puts the recorded alpha back, so the next entry starts from the authored
 * look.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimateInterfaceAlpha : AnimateInterfaceElement {

    /// <summary>
    /// Captured in Awake and used as the scale for every fraction below. For example, fromAlpha 0,
    /// toAlpha 1 and an authored alpha of 0.8 fade from 0 to 0.8, not to 1.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private float originalAlpha;
    [SerializeField]
    private Image imageToChange;
    private CanvasGroup group;

    public InterfaceScreenAlphaAnimation enterAnimation;
    public InterfaceScreenAlphaAnimation exitAnimation;

    /// <summary>
    /// A set override wins even when it is zero. With overrideEnterDuration null and
    /// enterAnimation.duration 0.6, the result is 0.6.
    /// </summary>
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

        // An assigned Image takes priority. The CanvasGroup is only looked up when no Image is
        // found here either, so if both exist only the Image is animated.
        if (imageToChange == null) {
            imageToChange = GetComponent<Image>();
        }
        if (imageToChange == null) {
            group = GetComponent<CanvasGroup>();
            if (group == null) {
                Debug.LogWarning(this + " is missing image or canvasgroup!");
                // Turning the component off inside Awake keeps the base OnEnable from running, so
                // it never subscribes to the parent screen's events.
                enabled = false;
                return;
            } else {
                originalAlpha = group.alpha;
            }
        } else {
            originalAlpha = imageToChange.color.a;
        }
    }

    public override void Enter(InterfaceScreen screen) {
        if (enterAnimation.animate) {
            if (imageToChange != null) {
                // The start alpha is applied at once, before any delay, rather than left to the
                // lerp.
                imageToChange.color = imageToChange.color.WithAlpha(enterAnimation.fromAlpha * originalAlpha);
                // Only the alpha channel of the target color differs from the current color, so
                // RGB stays as it is.
                CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpColorTo(imageToChange, imageToChange.color.WithAlpha(enterAnimation.toAlpha * originalAlpha), CalcEnterDuration, CalcEnterDelay, enterAnimation.easing, enterAnimation.useUnscaledDeltaTime), OnEnterComplete);
            } else if (group != null) {
                group.alpha = enterAnimation.fromAlpha * originalAlpha;
                CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpAlphaTo(group, enterAnimation.toAlpha * originalAlpha, CalcEnterDuration, CalcEnterDelay, enterAnimation.easing, enterAnimation.useUnscaledDeltaTime), OnEnterComplete);
            }
        }
    }

    public override void Exit(InterfaceScreen screen) {
        if (exitAnimation.animate) {
            if (imageToChange != null) {
                imageToChange.color = imageToChange.color.WithAlpha(exitAnimation.fromAlpha * originalAlpha);
                CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpColorTo(imageToChange, imageToChange.color.WithAlpha(exitAnimation.toAlpha * originalAlpha), CalcExitDuration, CalcExitDelay, exitAnimation.easing, exitAnimation.useUnscaledDeltaTime), OnExitComplete);
            } else if (group != null) {
                group.alpha = exitAnimation.fromAlpha * originalAlpha;
                CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpAlphaTo(group, exitAnimation.toAlpha * originalAlpha, CalcExitDuration, CalcExitDelay, exitAnimation.easing, exitAnimation.useUnscaledDeltaTime), OnExitComplete);
            }
        }
    }

    /// <summary>
    /// Enter and Exit always compute from originalAlpha rather than the current alpha, so resetting
    /// here returns the element to its authored value whatever fraction the exit left it at.
    /// </summary>
    public override void ExitTransitionComplete(InterfaceScreen screen) {
        if (imageToChange != null) {
            imageToChange.color = imageToChange.color.WithAlpha(originalAlpha);
        } else if (group != null) {
            group.alpha = originalAlpha;
        }
    }
}

/// <summary>
/// The alpha values are fractions of the recorded alpha. With animate false, Enter or Exit leaves
/// the alpha alone and never raises the matching completion event.
/// </summary>
[Serializable]
public class InterfaceScreenAlphaAnimation {
    public float fromAlpha;
    public float toAlpha;
    public float delay;
    public bool animate = true;
    public float duration = 0.6f;
    public Ease easing = Ease.EaseInOutQuad;
    public bool useUnscaledDeltaTime = true;

}
