using UnityEngine;

[RequireComponent(typeof(RotateOnStart))]
/// <summary> Returns a forward Vector3 based on this object's rotation. </summary>
public class CameraAngle : MonoBehaviour {

	/// <summary>
	/// Shared by every instance; the last CameraAngle to start wins.
	/// </summary>
	public static Vector3 FaceDirection;

	private void Start () {
		// Read in Start, so components reading FaceDirection before this Start runs get a zero
		// vector.
		FaceDirection = GetComponent<RotateOnStart>().rotation;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
