using UnityEngine;

/// <summary>
/// Covers the screen while the game waits on the platform (sign-in, restoring purchases,
/// recording). It is shown by being active, and gives up by itself after timeout seconds, in real
/// time, if nothing has closed it before.
/// </summary>
public class WaitingOverlay : MonoBehaviour
{
	public float timeout = 30;

	private string TimeoutID
	{
		get { return "waiting overlay " + GetInstanceID(); }
	}

	public void Enter()
	{
		gameObject.SetActive(true);
		CoAnimator.CallbackNamed(TimeoutID, Exit, timeout);
	}

	public void Exit()
	{
		CoAnimator.CancelAnimation(TimeoutID);
		gameObject.SetActive(false);
	}
}
