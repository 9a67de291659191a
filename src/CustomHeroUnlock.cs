/*
 * Tracks progress toward unlocking the attached Player: matching quest events compare a saved stat
 * count with the required total, and when it is reached the player's id is queued on the interface
 * manager to unlock at the end of the run.
 */
using UnityEngine;

[RequireComponent(typeof(Player))]
public class CustomHeroUnlock : MonoBehaviour
{
	Player _player;
	public Player Player
	{
		get
		{
			if (_player == null)
			{
				_player = GetComponent<Player>();
			}
			return _player;
		}
	}

	[SerializeField] public QuestEventType questEventType;
	[SerializeField] public GridObject questGridObject;
	[SerializeField] int totalTimesNeeded = 5;
	public int TotalAmountRequired { get { return totalTimesNeeded; } }

	bool heroUnlocked = false;

	void Start()
	{
		if (Singleton<SaveManager>.Instance.IsHeroUnlocked(Player))
		{
			heroUnlocked = true;
		}
	}

	public void HandleQuestEvent(QuestEvent qe)
	{
		// This flag is set only from saved state, so events are ignored once the save already
		// shows the hero unlocked.
		if (heroUnlocked) return;
		if (qe.type == questEventType)
		{
			// A null questGridObject accepts events for any grid object.
			if (questGridObject == null || questGridObject.id == qe.gridObject.id)
				RefreshUnlock();
		}
	}

	public void RefreshUnlock()
	{
		if (TutorialManager.IsTutorialInProgress) return;
		if (Singleton<SaveManager>.Instance.Stats.GetStatAmount(questEventType, questGridObject) >= totalTimesNeeded)
		{
			Unlock();
		}
	}

    void Unlock()
    {
		if (!Singleton<SaveManager>.Instance.IsHeroUnlocked(Player))
		{
			Debug.Log($"Unlocking {Player} at end of run!");
			Singleton<InterfaceManager>.Instance.PlayersToUnlockAtEndOfRun.Add(Player.id);
		}
		else
		{
			heroUnlocked = true;
		}
	}

	public int GetAmountRemaining()
	{
		int amountRemaining = totalTimesNeeded - Singleton<SaveManager>.Instance.Stats.GetStatAmount(questEventType, questGridObject);
		RefreshUnlock();
		// Clamped so overshoot reads as zero: with 5 needed and a stat of 7, -2 becomes 0.
		return Mathf.Clamp(amountRemaining, 0, totalTimesNeeded);
	}

}
