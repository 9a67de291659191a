using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chainable forms of the CoAnimatorHelper tweens. Each hands on to its Lerp twin, with the same
/// defaults, and returns the animation id, so SetCallbackAfter can follow it directly.
/// </summary>
public static class CoAnimatorExtensions
{
    public static string CoLerpPositionTo(this Transform transform, Vector3 endPos, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic)
    {
        return CoAnimatorHelper.LerpPositionTo(transform, endPos, duration, delay, easing);
    }

    public static string CoLerpPositionTo(this Transform transform, Func<Vector3> endPosGetter, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic)
    {
        return CoAnimatorHelper.LerpPositionTo(transform, endPosGetter, duration, delay, easing);
    }

    public static string CoLerpAnchoredPositionTo(this RectTransform rectTransform, Vector3 endPos, float duration, float delay = 0, Ease easing = Ease.EaseInOutBack)
    {
        return CoAnimatorHelper.LerpAnchoredPositionTo(rectTransform, endPos, duration, delay, easing);
    }

    public static string CoLerpColorTo(this Graphic graphic, Color endColor, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic)
    {
        return CoAnimatorHelper.LerpColorTo(graphic, endColor, duration, delay, easing);
    }

    /// <summary>
    /// Runs callback once the animation with this id has finished, as CoAnimator.SetCallbackAfter
    /// does. Returns the callback's own id.
    /// </summary>
    public static string SetCallbackAfter(this string animID, Action callback)
    {
        return CoAnimator.SetCallbackAfter(animID, callback);
    }
}
