using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows a tutorial overlay and theater room when the player enters the trigger, optionally after
/// staying a while.
/// </summary>
public class TutorialUITrigger : MonoBehaviour, IPoolableComponent
{
	public string TutorialTextID = string.Empty; // Localized text, or text key for localization

	public QuestEventType DisableAfterQuestEvent; // Optional, use if this should be closed by a quest event (whichever quest the event is shared with)

	public TheaterRoom TheaterRoomToSpawn; // Optional, use if this should show a tutorial room

	public bool StayToTrigger = false; // Optional, use if you want entering area to trigger after some time ---- MUST KEEP SECONDS BELOW IF CHECKED
	public bool ExitToCancel = false; // Optional, use if you want leaving the area to cancel tutorial

	public float TimeStayedToTrigger = 0; // Seconds

	private bool _triggered = false;
	private bool _staying = false;

	private TheaterRoom _room;

	private void Start()
	{
	}

	private void OnTriggerEnter(Collider other)
	{
		var player = other.gameObject.GetComponent<Player>();
		if (player == false)
		{
			return;
		}
		if (_triggered) // Already triggered?
		{
			return;
		}
		if (StayToTrigger)
		{
			_staying = true;
			StartCoroutine("StayRoutine");
		}
		else
		{
			Trigger();
		}
		// Uses the first quest with a matching type; First throws if no quest matches.
		if (DisableAfterQuestEvent != QuestEventType.Unknown)
		{
			var quest = Singleton<QuestsManager>.Instance.SortedQuests.Where(x => Singleton<QuestsManager>.Instance.GetQuestData(x).Type == DisableAfterQuestEvent).First();
			// Entering again, during a stay or after reuse from the pool, keeps one subscription.
			quest.onProgress -= OnQuestProgress;
			quest.onProgress += OnQuestProgress;
		}


	}

	private void OnTriggerExit(Collider other)
	{
		var player = other.gameObject.GetComponent<Player>();
		if (player == false)
		{
			return;
		}
		// Ignores exits when nothing has triggered and no stay timer is running.
		if (_triggered == false && _staying == false)
		{
			return;
		}


		if (StayToTrigger)
		{
			StopCoroutine("StayRoutine");
		}
		if (ExitToCancel)
		{
			Cancel();
		}

	}

	private void OnQuestProgress(Quest quest)
	{
		quest.onProgress -= OnQuestProgress;
		Cancel();
	}

	private void Trigger()
	{
		// The flag set here stops double triggers when re-entering during a running stay timer.
		if (_triggered) // Coroutine wait time is too short, so just return after 1st trigger
		{
			return;
		}
		_triggered = true;
		if (TheaterRoomToSpawn) // Show room
		{
			_room = Instantiate(TheaterRoomToSpawn);
			_room.SetupRoom();
			_room.Begin();
		}
		if (TutorialUIOverlay.Instance) // Show overlay
		{
			TutorialUIOverlay.Instance.Launch();
			TutorialUIOverlay.Instance.SetLocalizationID(TutorialTextID);
		}
	}

	private void Cancel()
	{
		if (_room) // Hide room
		{
			_room.End();
			_room = null;
		}
		if (_triggered && TutorialUIOverlay.Instance) // Hide overlay
		{
			TutorialUIOverlay.Instance.Close();
		}
		// Disables the collider so the tutorial cannot fire again until returned from the pool.
		BecomePoolableAndDisable();

	}

	private IEnumerator StayRoutine()
	{
		// The stay timer only starts once the player can move, polling every half second.
		while (!Singleton<InterfaceManager>.Instance.PlayerCanMove) {
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(TimeStayedToTrigger);
		if (_staying)
		{
			Trigger();
			_staying = false;
		}
	}

	public void BecomePoolableAndDisable()
	{
		if (StayToTrigger)
		{
			StopCoroutine("StayRoutine");
		}
		_triggered = false;
		GetComponent<Collider>().enabled = false;
	}

	public void BecomeActiveFromPool()
	{
		// A still-triggered trigger keeps its collider disabled.
		if (_triggered)
		{
			return;
		}
		_triggered = false;
		GetComponent<Collider>().enabled = true;
	}
}
