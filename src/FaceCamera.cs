/*
 * Snaps its object to the camera-facing rotation read from CameraAngle when it leaves the pool,
 * disabling itself once that rotation has been applied.
 */
using UnityEngine;

/// <summary> Forces this gameObject to always face the camera. </summary>
public class FaceCamera : MonoBehaviour, IPoolableComponent {

	private Quaternion targetRotation;

	#region IPoolableComponent implementation

	public void BecomePoolableAndDisable ()
	{
		this.enabled = false;
	}

	public void BecomeActiveFromPool ()
	{
		targetRotation = Quaternion.Euler(CameraAngle.FaceDirection);

		this.enabled = true;
	}

	#endregion

	private void Update () {
		if (transform.rotation != targetRotation) {
			transform.rotation = targetRotation;
			enabled = false;
		}
	}
}
