/*
 * Plays an "activate" animator trigger for each wireless signal whose id matches. A count caps how
 * often it responds, and pooling resets that count.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class WirelessSignalReceiver : MonoBehaviour, IPoolableComponent
{
	private Animator animator;

	[Tooltip("This will broadcast to all WirelessReceivers with this ID")]
	public string signalID = "New Signal";

	private int timesActivated;

	[Tooltip("-1 means it can be activated unlimited amounts of times")]
	public int maxActivateCount = -1;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void ReceiveWirelessSignal(string id, bool active)
	{
		if (id != signalID)
		{
			return;
		}
		// With maxActivateCount 2, the first two signals count and the third is ignored. The count
		// grows even when the animator is not yet initialized.
		if (maxActivateCount == -1 || timesActivated < maxActivateCount)
		{
			timesActivated++;
			if (animator && animator.isInitialized)
			{
				MitabexHelper.SetTriggerIfExists(animator, "activate");
			}
		}
	}

	public void BecomePoolableAndDisable()
	{
		timesActivated = 0;
	}

	public void BecomeActiveFromPool()
	{
		timesActivated = 0;
	}
}
