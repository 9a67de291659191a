using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuestJobsTests : GameTest
{
	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
	}

	[Fact]
	public void QuestsProgressInARunAndTheirKeysLevelUpAndOpenTheLevelChest()
	{
		Boot();
		TutorialManager.FinishTutorial();
		Frames(5);
		Play();
		int coins = SaveManager.Instance.Coins;

		// Three easy quests of level 1 (one key each); each step comes as the play code reports it, with its grid object.
		var quests = QuestsManager.Instance.SortedQuests;
		Assert.Equal(3, quests.Count);
		foreach (Quest quest in quests)
		{
			Assert.Equal(1, quest.keyReward);
			for (int i = 0; i < quest.progressGoal; i++)
			{
				Assert.False(quest.completed);
				QuestsManager.HandleQuestEvent(new QuestEvent(quest.Data.Type, PlayerManager.Instance.CurrentPlayer));
			}
			Assert.True(quest.completed);
			Assert.Equal(quest.progressGoal, quest.currentProgress);
		}
		Assert.True(QuestsManager.ShowQuestProgress);

		// The hero dies; from the score the player goes on, and the quest board pays the keys.
		Input.Press(KeyCode.K);
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.ScoreResults), 120));
		InterfaceManager.Instance.TransitionToScreenType(InterfaceScreenType.GameOverActions);
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.Quests), 60));
		var screen = (QuestsInterfaceScreen)InterfaceManager.Instance.CurrentScreen;
		LootyButton openChest = Field<LootyButton>(screen, "openChestButton");
		Assert.True(GameHost.RunUntil(() => !openChest.disabledAndHidden, 300), "the level chest never offered");
		Assert.Equal(2, SaveManager.Instance.Level);
		Assert.Equal(0, SaveManager.Instance.LevelKeys);
		Assert.All(quests, x => Assert.True(x.rewarded));

		screen.OpenChest();
		Frames(150);
		Assert.Equal(coins + 50, SaveManager.Instance.Coins);
		Assert.Equal(1, SaveManager.Instance.RewardedLevel);
		Assert.Equal("Level 2", Field<LootyText>(screen, "level").UnlocalizedTitle);
		AssertNoExceptions();
	}

	static bool Shows(InterfaceScreenType type)
	{
		// Entered, and its enter transition done (its buttons take input).
		return Screen == type && InterfaceManager.Instance.CurrentScreen.Active && InterfaceManager.Instance.CurrentScreen.Group.interactable;
	}

	static void Play()
	{
		InterfaceManager.Instance.CurrentScreen.transform.Find("Play Button").GetComponent<LootyButton>().onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => InterfaceManager.Instance.PlayerCanMove && PlayerManager.Instance.CurrentPlayer != null, 120));
		Frames(30);
	}

	static void Tap()
	{
		Vector2 at = new Vector2(300, 500);
		Input.SetTouches(new Touch { fingerId = 1, position = at, phase = TouchPhase.Began });
		Frames(1);
		Input.SetTouches(new Touch { fingerId = 1, position = at, phase = TouchPhase.Ended });
		Frames(12);
	}

	[Fact]
	public void TheTutorialRunsTheKnightThePrizeMachinesArcherAndHerRunThenFinishes()
	{
		Boot();
		Assert.Equal(TutorialStage.KnightTutorial, TutorialManager.CurrentStage);
		Play();
		Assert.Equal(TutorialManager.Instance.KnightId, PlayerManager.Instance.CurrentPlayer.id);
		Assert.Equal(RoomFragmentType.TutorialKnight1, PlayerManager.Instance.CurrentPlayer.room.fragments[0].type);

		// The first room's quest: five steps forward.
		Quest walk = TutorialManager.GetCustomTutorialQuestForRoom(0);
		Assert.Equal(QuestEventType.MoveForward, walk.Data.Type);
		for (int i = 0; i < 8 && !walk.completed; i++)
		{
			Tap();
		}
		Assert.True(walk.completed);

		// The knight dies: his quests pay their keys, then the prize machine gives the archer.
		Input.Press(KeyCode.K);
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.Quests), 120));
		Assert.Equal(TutorialStage.KnightDied, TutorialManager.CurrentStage);
		Assert.Equal((int)TutorialStage.KnightDied, SaveManager.Instance.TutorialCompleted);
		Assert.True(GameHost.RunUntil(() => walk.rewarded, 150));
		Assert.Equal(1, SaveManager.Instance.LevelKeys);
		// Closed and opened again, the game takes up the tutorial where the save left it.
		Engine.Reset();
		Boot();
		Assert.Equal(TutorialStage.KnightDied, TutorialManager.CurrentStage);
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.Quests), 120));
		Frames(30);
		((QuestsInterfaceScreen)InterfaceManager.Instance.CurrentScreen).ContinueTutorialVendingMachine();
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.PrizeMachine), 120));
		((PrizeMachineInterfaceScreen)InterfaceManager.Instance.CurrentScreen).UseMachineButton();
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.CharacterUnlocked), 200));
		((CharacterUnlockedInterfaceScreen)InterfaceManager.Instance.CurrentScreen).ViewHeroInCharacterSelect();
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.CharacterSelect), 200));
		CharacterSelectInterfaceScreen select = (CharacterSelectInterfaceScreen)InterfaceManager.Instance.CurrentScreen;
		Assert.Equal(TutorialManager.Instance.ArcherId, select.SelectedPlayer.id);
		select.Select();
		Assert.Equal(TutorialStage.ArcherTutorial, TutorialManager.CurrentStage);
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.StartOfRun), 200));

		// The archer's run, in her own tutorial room; her death ends the tutorial on the quest board.
		Play();
		Assert.Equal(TutorialManager.Instance.ArcherId, PlayerManager.Instance.CurrentPlayer.id);
		Assert.Equal(RoomFragmentType.TutorialArcher1, PlayerManager.Instance.CurrentPlayer.room.fragments[0].type);
		Input.Press(KeyCode.K);
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.Quests), 120));
		Assert.True(GameHost.RunUntil(() => !TutorialManager.IsTutorialInProgress, 300));
		Assert.Equal((int)TutorialStage.Completed, SaveManager.Instance.TutorialCompleted);
		Assert.Equal(1, SaveManager.Instance.Level);
		Assert.Equal(0, SaveManager.Instance.LevelKeys);
		Assert.Equal(300, SaveManager.Instance.Coins);
		Assert.Equal(3, QuestsManager.Instance.SortedQuests.Count(x => !x.tutorialQuest));
		AssertNoExceptions();
	}

	[Fact]
	public void TheStartingRoomsDailyChestGivesItsFirstHeroThenCountsDownWhileTheMailboxStaysOff()
	{
		Boot();
		TutorialManager.FinishTutorial();
		Engine.Reset();
		Boot();
		Assert.True(GameHost.RunUntil(() => PlayerManager.Instance.CurrentPlayer != null, 120));
		Room room = PlayerManager.Instance.CurrentPlayer.room;
		GridObject chest = room.gridObjects.Single(x => x.id == "daily_chest");
		// The mailbox waits for an online switch that is off: it is hidden and blocks no one.
		GridObject mailbox = room.gridObjects.Single(x => x.id == "mail_box");
		Assert.False(mailbox.gameObject.activeSelf);
		Assert.False(mailbox.GetComponent<InteractableMovementBlocker>().blockMovement);

		// A first chest is ready at once; the hero walks up to it and bumps it open.
		Play();
		for (int i = 0; i < 4 && SaveManager.Instance.Stats.GetStatAmount(QuestEventType._OpenDailyChest) == 0; i++)
		{
			Tap();
		}
		Assert.Equal(1, SaveManager.Instance.Stats.GetStatAmount(QuestEventType._OpenDailyChest));
		Assert.Equal(chest.gridPos - IntVector2.up, PlayerManager.Instance.CurrentPlayer.gridPos);
		Assert.True(GameHost.RunUntil(() => Shows(InterfaceScreenType.CharacterUnlocked), 120));
		Assert.Equal(TutorialManager.Instance.KnightId, Field<Player>(InterfaceManager.Instance.CurrentScreen, "hero").id);

		// Then the chest closes, and its countdown runs to the next one, three minutes on.
		Frames(180);
		System.TimeSpan wait = SaveManager.Instance.DailyChestTimer.Value - UnbiasedTime.Instance.Now();
		Assert.InRange(wait.TotalSeconds, 170, 180);
		LootyText countdown = Field<LootyText>(chest.GetComponentInChildren<Countdown>(), "text");
		Assert.StartsWith("02:5", countdown.UnlocalizedTitle);
		AssertNoExceptions();
	}
}
