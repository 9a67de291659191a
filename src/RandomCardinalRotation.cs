using System;
using UnityEngine;

/// <summary>Rotate this gameObject in a cardinal direction ([0, 90, 180, or 270] degrees around the Y axis).</summary>
public class RandomCardinalRotation : MonoBehaviour, IPoolableComponent {

	private bool inited;

	void Start () {
		if (!inited) {
			// Floor of value times 4 gives 0 to 3, and Random.value can return 1, which yields 4
			// and 360 degrees, the same as 0.
			transform.rotation = Quaternion.Euler(new Vector3(0, Mathf.Floor(UnityEngine.Random.value * 4) * 90, 0));
			inited = true;
		}
	}

	public void BecomeActiveFromPool () {
		// Clearing inited on pooling lets this rerun and pick a new direction.
		Start();
	}

	public void BecomePoolableAndDisable() {
		inited = false;
	}
}
