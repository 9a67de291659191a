/*
 * Extension methods that start named tweens on Unity component properties. Each one hands
 * CoAnimator.LerpNamed a getter and a setter lambda over one property, plus the end value, timing,
 * easing and the target object itself. When the target is null, the method returns null without
 * calling LerpNamed. Otherwise it returns LerpNamed's string unchanged. Each name is a property
 * prefix plus the target's instance ID, so repeated calls on one object for one property build the
 * same name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class CoAnimatorHelper
{
    /// <summary>
    /// Unlike the other helpers, this one defaults to EaseInOutBack. It animates
    /// anchoredPosition3D, so the z component of endPos is applied too.
    /// </summary>
    public static string LerpAnchoredPositionTo(this RectTransform rectTransform, Vector3 endPos, float duration, float delay = 0, Ease easing = Ease.EaseInOutBack, bool useUnscaledDeltaTime = true)
    {
        // The parameter is a UnityEngine.Object type, so Unity's overloaded == also treats a
        // destroyed component as null, and no tween is started for it.
        if (rectTransform == null)
        {
            return null;
        }

        // A RectTransform is a Transform with a single instance ID. The "pos " prefix is shared
        // with LerpLocalPositionTo and both LerpPositionTo overloads, so for one object with ID
        // 1234 all four build the name "pos 1234".
        return CoAnimator.LerpNamed("pos " + rectTransform.GetInstanceID(), () => rectTransform.anchoredPosition3D, x => rectTransform.anchoredPosition3D = x, endPos, duration, delay, easing, useUnscaledDeltaTime, rectTransform);
    }

    /// <summary>
    /// Defaults to scaled delta time like the Transform helpers, whereas the other UI, color and
    /// light helpers default to unscaled time.
    /// </summary>
    public static string LerpPreferredHeightTo(this LayoutElement layoutElement, float endHeight, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = false)
    {
        if (layoutElement == null)
        {
            return null;
        }

        return CoAnimator.LerpNamed("pref height " + layoutElement.GetInstanceID(), () => layoutElement.preferredHeight, x => layoutElement.preferredHeight = x, endHeight, duration, delay, easing, useUnscaledDeltaTime, layoutElement);
    }

    public static string LerpLocalPositionTo(this Transform transform, Vector3 endPos, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = false)
    {
        if (transform == null)
        {
            return null;
        }

        // Local position reuses the "pos " prefix, so animating local or world position on the
        // same transform yields the same name.
        return CoAnimator.LerpNamed("pos " + transform.GetInstanceID(), () => transform.localPosition, x => transform.localPosition = x, endPos, duration, delay, easing, useUnscaledDeltaTime, transform);
    }

    public static string LerpPositionTo(this Transform transform, Vector3 endPos, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = false)
    {
        if (transform == null)
        {
            return null;
        }

        return CoAnimator.LerpNamed("pos " + transform.GetInstanceID(), () => transform.position, x => transform.position = x, endPos, duration, delay, easing, useUnscaledDeltaTime, transform);
    }

    /// <summary>
    /// Takes a getter for the end position instead of a fixed Vector3. The getter goes to a
    /// LerpNamed overload accepting Func&lt;Vector3&gt;, and that overload decides when it is
    /// called.
    /// </summary>
    public static string LerpPositionTo(this Transform transform, Func<Vector3> endPosGetter, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = false)
    {
        if (transform == null)
        {
            return null;
        }

        return CoAnimator.LerpNamed("pos " + transform.GetInstanceID(), () => transform.position, x => transform.position = x, endPosGetter, duration, delay, easing, useUnscaledDeltaTime, transform);
    }

    public static string LerpLocalScaleTo(this Transform transform, Vector3 endScale, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = false)
    {
        if (transform == null)
        {
            return null;
        }

        // Scale has its own prefix, so its name never equals the position or rotation name of the
        // same transform.
        return CoAnimator.LerpNamed("scale " + transform.GetInstanceID(), () => transform.localScale, x => transform.localScale = x, endScale, duration, delay, easing, useUnscaledDeltaTime, transform);
    }

    public static string LerpRotationTo(this Transform transform, Quaternion endRotation, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = false)
    {
        if (transform == null)
        {
            return null;
        }

        // World rotation uses the "rot " prefix, which LerpLocalRotationTo also uses.
        return CoAnimator.LerpNamed("rot " + transform.GetInstanceID(), () => transform.rotation, x => transform.rotation = x, endRotation, duration, delay, easing, useUnscaledDeltaTime, transform);
    }

    public static string LerpLocalRotationTo(this Transform transform, Quaternion endRotation, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = false)
    {
        if (transform == null)
        {
            return null;
        }

        // Shares the name with LerpRotationTo for the same transform, although this one reads and
        // writes localRotation instead of rotation.
        return CoAnimator.LerpNamed("rot " + transform.GetInstanceID(), () => transform.localRotation, x => transform.localRotation = x, endRotation, duration, delay, easing, useUnscaledDeltaTime, transform);
    }

    public static string LerpBackgroundColorTo(this Camera camera, Color endColor, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true)
    {
        if (camera == null)
        {
            return null;
        }

        // Camera background and the Graphic, Material and Light color helpers all use the "color "
        // prefix. Their names differ only through the instance IDs of the different objects.
        return CoAnimator.LerpNamed("color " + camera.GetInstanceID(), () => camera.backgroundColor, x => camera.backgroundColor = x, endColor, duration, delay, easing, useUnscaledDeltaTime, camera);
    }

    public static string LerpColorTo(this Graphic image, Color endColor, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true)
    {
        if (image == null)
        {
            return null;
        }

        return CoAnimator.LerpNamed("color " + image.GetInstanceID(), () => image.color, x => image.color = x, endColor, duration, delay, easing, useUnscaledDeltaTime, image);
    }

    public static string LerpColorTo(this Material material, Color endColor, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true)
    {
        if (material == null)
        {
            return null;
        }

        // Material.color is the material's main color property, so only that color is animated.
        return CoAnimator.LerpNamed("color " + material.GetInstanceID(), () => material.color, x => material.color = x, endColor, duration, delay, easing, useUnscaledDeltaTime, material);
    }

    public static string LerpColorTo(this Light light, Color endColor, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true)
    {
        if (light == null)
        {
            return null;
        }

        return CoAnimator.LerpNamed("color " + light.GetInstanceID(), () => light.color, x => light.color = x, endColor, duration, delay, easing, useUnscaledDeltaTime, light);
    }

    public static string LerpIntensityTo(this Light light, float endIntensity, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true)
    {
        if (light == null)
        {
            return null;
        }

        // Intensity has its own prefix, so the intensity name and the color name of the same light
        // never match.
        return CoAnimator.LerpNamed("intensity " + light.GetInstanceID(), () => light.intensity, x => light.intensity = x, endIntensity, duration, delay, easing, useUnscaledDeltaTime, light);
    }

    public static string LerpAlphaTo(this CanvasGroup canvasGroup, float endAlpha, float duration, float delay = 0, Ease easing = Ease.EaseInOutCubic, bool useUnscaledDeltaTime = true)
    {
        if (canvasGroup == null)
        {
            return null;
        }

        // endAlpha is passed on as given, with no clamping to the 0 to 1 range here.
        return CoAnimator.LerpNamed("alpha " + canvasGroup.GetInstanceID(), () => canvasGroup.alpha, x => canvasGroup.alpha = x, endAlpha, duration, delay, easing, useUnscaledDeltaTime, canvasGroup);
    }
}
