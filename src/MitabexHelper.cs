using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension and static helpers shared by the whole game: interface groups, hierarchy, layers,
/// random picks, colours and animator parameters.
/// </summary>
public static class MitabexHelper
{
	public enum LayoutElementAction
	{
		NoAction,
		IgnoreLayoutOnInvisible
	}

	/// <summary>
	/// The size of one grid cell in world units.
	/// </summary>
	public const float GameScale = 1f;

	/// <summary>
	/// Shows or hides a group and turns its input on or off with it. IgnoreLayoutOnInvisible also
	/// takes a hidden group out of its parent's layout, so it leaves no gap.
	/// </summary>
	public static void SetVisibleAndInteractable(this CanvasGroup group, bool visible, LayoutElementAction layoutElementAction = LayoutElementAction.NoAction)
	{
		group.alpha = visible ? 1f : 0f;
		group.interactable = visible;
		group.blocksRaycasts = visible;

		if (layoutElementAction == LayoutElementAction.IgnoreLayoutOnInvisible)
		{
			LayoutElement layoutElement = group.GetComponent<LayoutElement>();
			if (layoutElement == null)
			{
				layoutElement = group.gameObject.AddComponent<LayoutElement>();
			}
			layoutElement.ignoreLayout = !visible;
		}
	}

	/// <summary>
	/// Sets the layer of the component's GameObject and of every child below it, inactive ones
	/// included.
	/// </summary>
	public static void SetLayerRecursively(this Component component, int layer)
	{
		component.gameObject.layer = layer;
		Transform transform = component.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			SetLayerRecursively(transform.GetChild(i), layer);
		}
	}

	public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
	{
		foreach (T item in source)
		{
			action(item);
		}
	}

	/// <summary>
	/// Picks one element with UnityEngine.Random. An empty sequence gives default(T).
	/// </summary>
	public static T Random<T>(this IEnumerable<T> source)
	{
		List<T> items = source.ToList();
		if (items.Count == 0)
		{
			return default(T);
		}
		return items[UnityEngine.Random.Range(0, items.Count)];
	}

	/// <summary>
	/// Selects with the selector and drops the null results, e.g. the GetComponent misses.
	/// </summary>
	public static IEnumerable<R> SelectNotNull<T, R>(this IEnumerable<T> source, Func<T, R> selector)
	{
		return source.Select(selector).Where(x => x != null);
	}

	/// <summary>
	/// Makes a copy of the prefab, named as the prefab, under parent (null for the scene root), then
	/// resets the chosen local values.
	/// </summary>
	public static T Instantiate<T>(this T prefab, Transform parent = null, bool resetPosition = true, bool resetRotation = true, bool resetScale = true, bool dontDestroyOnLoad = false) where T : Component
	{
		T instance = UnityEngine.Object.Instantiate(prefab, parent);
		instance.name = prefab.name;
		ResetLocal(instance, resetPosition, resetRotation, resetScale);
		if (dontDestroyOnLoad)
		{
			UnityEngine.Object.DontDestroyOnLoad(instance.gameObject);
		}
		return instance;
	}

	/// <summary>
	/// Parents child under parent. Assigning the parent keeps the world position, so the flags
	/// decide which local values are reset. Returns child for chaining.
	/// </summary>
	public static T AttachTo<T>(this T child, Component parent, bool resetPosition = true, bool resetRotation = true, bool resetScale = true) where T : Component
	{
		child.transform.parent = parent.transform;
		ResetLocal(child, resetPosition, resetRotation, resetScale);
		return child;
	}

	/// <summary>
	/// Moves obj to target's world position. With domino it also takes target's rotation, so it
	/// carries on in the direction target faces. Returns obj for chaining.
	/// </summary>
	public static T SetPosition<T>(this T obj, Transform target, bool domino = false) where T : Component
	{
		obj.transform.position = target.position;
		if (domino)
		{
			obj.transform.rotation = target.rotation;
		}
		return obj;
	}

	public static void ResetLocal(this Component component, bool position = true, bool rotation = true, bool scale = true)
	{
		Transform transform = component.transform;
		if (position)
		{
			transform.localPosition = Vector3.zero;
		}
		if (rotation)
		{
			transform.localRotation = Quaternion.identity;
		}
		if (scale)
		{
			transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Destroys every child GameObject at the end of the frame.
	/// </summary>
	public static void DestroyChildren(this Component component)
	{
		foreach (Transform child in component.transform.GetChildren())
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Destroys every child GameObject at once, which also works outside play mode.
	/// </summary>
	public static void DestroyChildrenImmediately(this Component component)
	{
		Transform transform = component.transform;
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.DestroyImmediate(transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// The direct children, in sibling order.
	/// </summary>
	public static List<Transform> GetChildren(this Transform transform)
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			children.Add(transform.GetChild(i));
		}
		return children;
	}

	/// <summary>
	/// Looks on the component's own GameObject first and then up through every parent, active or
	/// not. Null when none has a T.
	/// </summary>
	public static T GetComponentInParents<T>(Component component) where T : Component
	{
		for (Transform current = component.transform; current != null; current = current.parent)
		{
			T found = current.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The colour's luminance as a grey, keeping its alpha.
	/// </summary>
	public static Color Grayscale(Color color)
	{
		float gray = color.r * 0.299f + color.g * 0.587f + color.b * 0.114f;
		return new Color(gray, gray, gray, color.a);
	}

	public static Color WithAlpha(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}

	/// <summary>
	/// Sets the trigger only when the animator's controller has a trigger of that name. Returns
	/// whether it was set.
	/// </summary>
	public static bool SetTriggerIfExists(this Animator animator, string trigger)
	{
		if (!HasParameter(animator, trigger, AnimatorControllerParameterType.Trigger))
		{
			return false;
		}
		animator.SetTrigger(trigger);
		return true;
	}

	/// <summary>
	/// Clears every trigger and puts every bool, int and float back to its default value.
	/// </summary>
	public static void ResetAllParameters(this Animator animator)
	{
		foreach (AnimatorControllerParameter parameter in animator.parameters)
		{
			switch (parameter.type)
			{
				case AnimatorControllerParameterType.Trigger:
					animator.ResetTrigger(parameter.name);
					break;
				case AnimatorControllerParameterType.Bool:
					animator.SetBool(parameter.name, parameter.defaultBool);
					break;
				case AnimatorControllerParameterType.Int:
					animator.SetInteger(parameter.name, parameter.defaultInt);
					break;
				case AnimatorControllerParameterType.Float:
					animator.SetFloat(parameter.name, parameter.defaultFloat);
					break;
			}
		}
	}

	/// <summary>
	/// Sets the float only when the animator's controller has a float of that name. Returns whether
	/// it was set.
	/// </summary>
	public static bool TrySetFloat(Animator animator, string name, float value)
	{
		if (!HasParameter(animator, name, AnimatorControllerParameterType.Float))
		{
			return false;
		}
		animator.SetFloat(name, value);
		return true;
	}

	private static bool HasParameter(Animator animator, string name, AnimatorControllerParameterType type)
	{
		foreach (AnimatorControllerParameter parameter in animator.parameters)
		{
			if (parameter.type == type && parameter.name == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns every renderer under root on or off, inactive children included.
	/// </summary>
	public static void SetRendersVisible(Transform root, bool visible)
	{
		foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = visible;
		}
	}

	/// <summary>
	/// How long ago a Time.realtimeSinceStartup stamp was, e.g. "just now", "12 seconds ago",
	/// "3 minutes ago" or "2 hours ago".
	/// </summary>
	public static string GetHumanReadableTimeSince(float realtimeSinceStartup)
	{
		int seconds = Mathf.FloorToInt(Time.realtimeSinceStartup - realtimeSinceStartup);
		if (seconds < 1)
		{
			return "just now";
		}
		if (seconds < 60)
		{
			return seconds + (seconds == 1 ? " second ago" : " seconds ago");
		}
		int minutes = seconds / 60;
		if (minutes < 60)
		{
			return minutes + (minutes == 1 ? " minute ago" : " minutes ago");
		}
		int hours = minutes / 60;
		return hours + (hours == 1 ? " hour ago" : " hours ago");
	}
}
