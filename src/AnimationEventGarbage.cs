/*
 * Destroys the whole game object it is attached to when its public method is called.
 */
using UnityEngine;

public class AnimationEventGarbage : MonoBehaviour
{
    
	public void IDropFramesLikeAnIdiot()
	{
		Destroy(gameObject);
	}
}
