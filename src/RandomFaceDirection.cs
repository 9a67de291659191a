using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Face this gameObject one of four cardinal directions.</summary>
public class RandomFaceDirection : MonoBehaviour, IPoolableComponent {

	public bool CanFaceBack;
	public bool CanFaceLeft;
	public bool CanFaceRight;
	public bool CanFaceForward = true;

	private void Start () {
		List<Vector3> possibleFaceDirections = new List<Vector3>();

		if(CanFaceForward) { possibleFaceDirections.Add(Vector3.forward); }
		if(CanFaceBack) { possibleFaceDirections.Add(Vector3.back); }
		if(CanFaceLeft) { possibleFaceDirections.Add(Vector3.left); }
		if(CanFaceRight) { possibleFaceDirections.Add(Vector3.right); }

		// With every flag off the list is empty, so what is returned rests on
		// MitabexHelper.Random.
		var faceDirection = MitabexHelper.Random(possibleFaceDirections);

		// Directions are world axes, so any prior rotation is replaced.
		transform.rotation = Quaternion.LookRotation(faceDirection);
	}

	public void BecomeActiveFromPool () {
		Start();
	}

	public void BecomePoolableAndDisable() {
	}
}
