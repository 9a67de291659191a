using UnityEngine;

/// <summary> Destroys this gameObject when this scene has loaded. </summary>
/// <remarks> Use this for pooled gameObjects that get spawned accidentally while a scene is loading. </remarks>
public class DestroyOnLoad : MonoBehaviour {

	private void Awake () {
		// Runs as soon as the object wakes, so it never survives into play.
		Destroy(gameObject);
	}
}
