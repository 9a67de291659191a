/*
 * Rotates the object to the Euler angles in rotation, in Start or, when lateStart is set, in the
 * next LateUpdate; reactivation from the pool repeats this.
 */
using UnityEngine;

/// <summary> Sets this object's rotation on start, to " Euler(this.rotation) ". </summary>
public class RotateOnStart : MonoBehaviour, IPoolableComponent {

	public Vector3 rotation;
	public bool lateStart;

	private bool _doLateStart;

	private void Start ()
	{
		if (lateStart) {
			_doLateStart = true;
		} else {
			Rotate();
		}
	}

	private void LateUpdate () {
		if (_doLateStart) {
			Rotate();
			_doLateStart = false;
		}
	}

	public void BecomePoolableAndDisable () {}
	public void BecomeActiveFromPool () {
		Start();
	}

	[ContextMenu("Do Rotation")]
	public void Rotate ()
	{
		transform.rotation = Quaternion.Euler(rotation);
	}
}
