using UnityEngine;

/// <summary>
/// Keeps this object at its target's position, after the target has moved each frame. With no
/// target it stays where it is.
/// </summary>
public class FollowGameObject : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		if (target != null)
		{
			transform.position = target.position;
		}
	}
}
