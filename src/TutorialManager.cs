using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Takes a new player through the tutorial, one TutorialStage after the other: a run as the knight
/// until he dies, the quests and the prize machine that hands out the archer, a run as the archer
/// until she dies, then the quests once more, which finish it. The stage reached is kept in the
/// save through SaveManager.SetTutorialCompleted.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	[Header("Heroes")]
	[SerializeField]
	private string knightId = "knight";
	[SerializeField]
	private string archerId = "archer";

	private TutorialStage currentStage = TutorialStage.NotStarted;

	// The quests of the run in progress (the knight's or the archer's), one for each tutorial
	// room in room order. They live only as long as the stage: a reloaded stage starts them anew.
	private List<Quest> customQuests;
	private TutorialStage customQuestsRun;

	public string KnightId
	{
		get { return knightId; }
	}

	public string ArcherId
	{
		get { return archerId; }
	}

	/// <summary>
	/// True from a new save until FinishTutorial, unless the NoTutorial cheat is on. It is already
	/// true before the save is read, so SaveManager hands the saved stage to LoadTutorialCompleted.
	/// </summary>
	public static bool IsTutorialInProgress
	{
		get { return !CheatsManager.GetSwitch(CheatSwitchType.NoTutorial) && CurrentStage != TutorialStage.Completed; }
	}

	public static TutorialStage CurrentStage
	{
		get { return Singleton<TutorialManager>.Instance.currentStage; }
	}

	/// <summary>
	/// The screen the game opens on for the stage reached: the quests after a tutorial hero died,
	/// otherwise the start of a run.
	/// </summary>
	public static InterfaceScreenType TutorialScreen
	{
		get
		{
			switch (CurrentStage)
			{
				case TutorialStage.KnightDied:
				case TutorialStage.ArcherDied:
					return InterfaceScreenType.Quests;
				default:
					return InterfaceScreenType.StartOfRun;
			}
		}
	}

	/// <summary>
	/// Called by SaveManager with the stage the save holds. A new player starts on the knight's
	/// run.
	/// </summary>
	public static void LoadTutorialCompleted(TutorialStage stage)
	{
		if (stage == TutorialStage.NotStarted)
		{
			// Not saved here: a saved 1 reads as an old save's finished tutorial (SaveManager), so
			// the knight's run is left to start again from NotStarted.
			Singleton<TutorialManager>.Instance.currentStage = TutorialStage.KnightTutorial;
			Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialStart1);
		}
		else
		{
			Singleton<TutorialManager>.Instance.currentStage = stage;
		}
	}

	/// <summary>
	/// The player chose the archer the prize machine gave; her run comes next.
	/// </summary>
	public static void ArcherSelected()
	{
		if (CurrentStage != TutorialStage.KnightDied)
		{
			return;
		}

		SetStage(TutorialStage.ArcherTutorial);
		Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialStart2);
	}

	/// <summary>
	/// Called once the quests after the archer's death are rewarded. What the tutorial gave (level,
	/// keys, coins) is taken back to a new player's, and the save records the tutorial as done.
	/// </summary>
	public static void FinishTutorial()
	{
		Singleton<SaveManager>.Instance.ResetTutorial();
		SetStage(TutorialStage.Completed);
	}

	/// <summary>
	/// While the tutorial runs, QuestsManager hands every quest event here instead of to the
	/// quests, stats and hero unlocks. The tutorial quests take them during a run, and the hero's
	/// death ends the run's stage.
	/// </summary>
	public static void HandleQuestEvent(QuestEvent qe)
	{
		if (CurrentStage == TutorialStage.KnightTutorial || CurrentStage == TutorialStage.ArcherTutorial)
		{
			foreach (Quest quest in GetCustomTutorialQuests())
			{
				quest.HandleQuestEvent(qe, Singleton<PlayerManager>.Instance.CurrentPlayer);
			}
		}

		if (qe.type == QuestEventType._PlayerDied)
		{
			switch (CurrentStage)
			{
				case TutorialStage.KnightTutorial:
					// The archer is the prize machine's tutorial prize; she must be unlocked by the
					// time the player selects her.
					Singleton<SaveManager>.Instance.UnlockSpecificCharacter(Singleton<TutorialManager>.Instance.ArcherId);
					SetStage(TutorialStage.KnightDied);
					break;
				case TutorialStage.ArcherTutorial:
					SetStage(TutorialStage.ArcherDied);
					break;
			}
		}
	}

	/// <summary>
	/// The tutorial quests of the knight's stages or of the archer's stages, in room order; null
	/// outside them.
	/// </summary>
	public static List<Quest> GetCustomTutorialQuests()
	{
		TutorialManager manager = Singleton<TutorialManager>.Instance;
		TutorialStage run = GetRun(manager.currentStage);
		if (run == TutorialStage.NotStarted)
		{
			return null;
		}

		if (manager.customQuests == null || manager.customQuestsRun != run)
		{
			manager.customQuests = CreateCustomTutorialQuests(run);
			manager.customQuestsRun = run;
		}
		return manager.customQuests;
	}

	/// <summary>
	/// The quest of the tutorial room the hero is in, counted by the rooms completed so far in this
	/// run; null past the tutorial rooms and outside a tutorial run.
	/// </summary>
	public static Quest GetCustomTutorialQuestForRoom(int roomsCompleted)
	{
		if (!IsTutorialInProgress)
		{
			return null;
		}
		if (CurrentStage != TutorialStage.KnightTutorial && CurrentStage != TutorialStage.ArcherTutorial)
		{
			return null;
		}

		List<Quest> quests = GetCustomTutorialQuests();
		if (roomsCompleted < 0 || roomsCompleted >= quests.Count)
		{
			return null;
		}
		return quests[roomsCompleted];
	}

	/// <summary>
	/// Where to go when a tutorial hero has died: the quests, for their rewards. After the archer,
	/// the quests are forced anew as well, the way a reload at that stage does (InterfaceManager),
	/// so the real quests follow once the tutorial is finished. Null otherwise.
	/// </summary>
	public static InterfaceScreenType? GetTransitionToCustomScreenType()
	{
		if (!IsTutorialInProgress)
		{
			return null;
		}

		switch (CurrentStage)
		{
			case TutorialStage.KnightDied:
				return InterfaceScreenType.Quests;
			case TutorialStage.ArcherDied:
				Singleton<InterfaceManager>.Instance.ForceNewQuestsNow();
				return InterfaceScreenType.Quests;
			default:
				return null;
		}
	}

	/// <summary>
	/// Coins that drop while a tutorial room is being played (not the ones laid out with it) are
	/// refused.
	/// </summary>
	public static bool ShouldDisableCoinDrop(Room room, GridObject gridObject)
	{
		Pickup pickup = gridObject.GetComponent<Pickup>();
		return IsTutorialRoom(room) && room.roomActive && pickup != null && pickup.effect == PickupEffect.Coin;
	}

	/// <summary>
	/// Monsters in a tutorial room stay where the room put them.
	/// </summary>
	public static bool ShouldDisableWanderForGridObject(Room room, GridObject gridObject)
	{
		return IsTutorialRoom(room) && gridObject.type == GridObjectType.Monster;
	}

	private static void SetStage(TutorialStage stage)
	{
		Singleton<TutorialManager>.Instance.currentStage = stage;
		Singleton<SaveManager>.Instance.SetTutorialCompleted(stage);
	}

	/// <summary>
	/// The run a stage belongs to: KnightTutorial for the knight's stages, ArcherTutorial for the
	/// archer's, NotStarted for the others.
	/// </summary>
	private static TutorialStage GetRun(TutorialStage stage)
	{
		switch (stage)
		{
			case TutorialStage.KnightTutorial:
			case TutorialStage.KnightDied:
				return TutorialStage.KnightTutorial;
			case TutorialStage.ArcherTutorial:
			case TutorialStage.ArcherDied:
				return TutorialStage.ArcherTutorial;
			default:
				return TutorialStage.NotStarted;
		}
	}

	/// <summary>
	/// The knight's rooms teach moving forward, blocking attacks with his shield and defeating
	/// monsters; the archer's room teaches shooting monsters. Each quest pays one key.
	/// </summary>
	private static List<Quest> CreateCustomTutorialQuests(TutorialStage run)
	{
		if (run == TutorialStage.KnightTutorial)
		{
			return new List<Quest>
			{
				CreateCustomTutorialQuest(QuestEventType.MoveForward, 5),
				CreateCustomTutorialQuest(QuestEventType.SpecialRoleResistAttack, 2),
				CreateCustomTutorialQuest(QuestEventType.DefeatMonster, 2)
			};
		}
		return new List<Quest>
		{
			CreateCustomTutorialQuest(QuestEventType.DefeatMonster, 2)
		};
	}

	private static Quest CreateCustomTutorialQuest(QuestEventType type, int progressGoal)
	{
		QuestData data = Singleton<QuestsManager>.Instance.GetQuestData(type);
		Quest quest = new Quest(Guid.NewGuid().ToString(), data.Id, false, 1, 0, progressGoal);
		quest.tutorialQuest = true;
		return quest;
	}

	private static bool IsTutorialRoom(Room room)
	{
		return room.fragments.Any(x => x.type == RoomFragmentType.TutorialKnight1
			|| x.type == RoomFragmentType.TutorialKnight2
			|| x.type == RoomFragmentType.TutorialKnight3
			|| x.type == RoomFragmentType.TutorialArcher1);
	}
}
