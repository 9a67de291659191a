using System;
using UnityEngine;

/// <summary> Rotate this gameObject in any direction, or along a set axis. </summary>
public class RandomRotation : MonoBehaviour {

	public bool allRandom;
	public Vector3 rotationDirection = Vector3.forward;
	public float maximumAngle = 5;

	private void Start () {
		if (allRandom) {
			// Replaces the whole rotation with a random facing.
			transform.rotation = Quaternion.LookRotation(UnityEngine.Random.onUnitSphere);
		} else {
			// Rotates relative to the current rotation, by an angle in minus to plus maximumAngle
			// degrees; with 5, up to 5 degrees either way.
			transform.Rotate(rotationDirection, UnityEngine.Random.Range(-maximumAngle, maximumAngle));
		}
	}
}
