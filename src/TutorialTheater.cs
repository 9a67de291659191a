/*
 * Sets up and begins the first theater room once the resource pool is populated.
 */
using UnityEngine;

public class TutorialTheater : MonoBehaviour
{
	public TheaterRoom Room1;

	private void Start()
	{
		ResourcesManager.Instance.onPoolPopulated += PoolPopulated;
	}

	private void PoolPopulated()
	{
		// Unsubscribing first means a later pool event does not set up the room again.
		ResourcesManager.Instance.onPoolPopulated -= PoolPopulated;
		Room1.SetupRoom();
		Room1.Begin();
	}
}
