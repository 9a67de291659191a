using System.Linq;
using UnityEngine;
using Xunit;

public class QuestJobsTests : GameTest
{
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
				QuestsManager.HandleQuestEvent(new QuestEvent(quest.Data.Type, Hero));
			}
			Assert.True(quest.completed);
			Assert.Equal(quest.progressGoal, quest.currentProgress);
		}
		Assert.True(QuestsManager.ShowQuestProgress);

		// The hero dies; from the score the player goes on, and the quest board pays the keys.
		Die();
		WaitForScreen(InterfaceScreenType.ScoreResults, 120);
		Press("Next Button");
		WaitForScreen(InterfaceScreenType.Quests, 60);
		var screen = Current<QuestsInterfaceScreen>();
		LootyButton openChest = GameHost.Get<LootyButton>(screen, "openChestButton");
		Assert.True(GameHost.RunUntil(() => !openChest.disabledAndHidden, 300), "the level chest never offered");
		Assert.Equal(2, SaveManager.Instance.Level);
		Assert.Equal(0, SaveManager.Instance.LevelKeys);
		Assert.All(quests, x => Assert.True(x.rewarded));

		Press("chestLargeGroup/openChestButton");
		Frames(150);
		Assert.Equal(coins + 50, SaveManager.Instance.Coins);
		Assert.Equal(1, SaveManager.Instance.RewardedLevel);
		Assert.Equal("Level 2", GameHost.Get<LootyText>(screen, "level").UnlocalizedTitle);
		AssertNoExceptions();
	}

	[Fact]
	public void TheTutorialRunsTheKnightThePrizeMachinesArcherAndHerRunThenFinishes()
	{
		Boot();
		Assert.Equal(TutorialStage.KnightTutorial, TutorialManager.CurrentStage);
		// Only the way into the run shows.
		Assert.Equal(0f, Part<CanvasGroup>("Heroes Button").alpha);
		Play();
		Assert.Equal(TutorialManager.Instance.KnightId, Hero.id);
		Assert.Equal(RoomFragmentType.TutorialKnight1, Hero.room.fragments[0].type);

		// The first room's quest: five steps forward. Its hint shows as the knight stands in the room's first row (his
		// collider meets its trigger), beside its theater room, until his first step.
		Quest walk = TutorialManager.GetCustomTutorialQuestForRoom(0);
		Assert.Equal(QuestEventType.MoveForward, walk.Data.Type);
		TriggerEnter(Hero.room.gridObjects.Single(x => x.id == "walk_hint").GetComponent<TutorialUITrigger>(), Hero.GetComponent<Collider>());
		Assert.True(TutorialUIOverlay.Instance.Launched);
		Assert.Equal("Tap to step forward.", GameHost.Get<LootyText>(TutorialUIOverlay.Instance, "text").TextMesh.text);
		Assert.NotNull(Object.FindObjectOfType<TheaterRoom>());
		for (int i = 0; i < 8 && !walk.completed; i++)
		{
			Tap();
		}
		Assert.True(walk.completed);
		Assert.False(TutorialUIOverlay.Instance.Launched);

		// The knight dies: his quests pay their keys, then the prize machine gives the archer.
		Die();
		WaitForScreen(InterfaceScreenType.Quests, 120);
		Assert.Equal(TutorialStage.KnightDied, TutorialManager.CurrentStage);
		Assert.Equal((int)TutorialStage.KnightDied, SaveManager.Instance.TutorialCompleted);
		Assert.True(GameHost.RunUntil(() => walk.rewarded, 150));
		Assert.Equal(1, SaveManager.Instance.LevelKeys);
		// Closed and opened again, the game takes up the tutorial where the save left it (killed, not quit: quitting would save again).
		Engine.Reset();
		Boot();
		Assert.Equal(TutorialStage.KnightDied, TutorialManager.CurrentStage);
		WaitForScreen(InterfaceScreenType.Quests, 120);
		Frames(30);
		Press("Prize Machine Button");
		WaitForScreen(InterfaceScreenType.PrizeMachine, 120);
		Press("useMachineButton");
		WaitForScreen(InterfaceScreenType.CharacterUnlocked, 200);
		Press("normalButtonsGroup/heroSelectButton");
		WaitForScreen(InterfaceScreenType.CharacterSelect, 200);
		Assert.Equal(TutorialManager.Instance.ArcherId, Current<CharacterSelectInterfaceScreen>().SelectedPlayer.id);
		Press("buttonGroup/selectCharacterButton");
		Assert.Equal(TutorialStage.ArcherTutorial, TutorialManager.CurrentStage);
		WaitForScreen(InterfaceScreenType.StartOfRun, 200);

		// The archer's run, in her own tutorial room; her death ends the tutorial on the quest board.
		Play();
		Assert.Equal(TutorialManager.Instance.ArcherId, Hero.id);
		Assert.Equal(RoomFragmentType.TutorialArcher1, Hero.room.fragments[0].type);
		// She walks up to a slime and turns to it: her attack's event shoots the arrow that slays it.
		for (int i = 0; i < 5; i++)
		{
			Tap();
		}
		Swipe(IntVector2.left);
		GridObject slime = Hero.room.gridObjects.Single(x => x.type == GridObjectType.Monster && x.gridPos == Hero.gridPos + IntVector2.up);
		Swipe(IntVector2.up);
		Assert.True(Hero.animator.GetBool("attack"));
		Hero.attack.FireAllLaunchers();
		Frames(1);
		Projectile arrow = Object.FindObjectOfType<Projectile>();
		Assert.Same(Hero, arrow.launcher.owner);
		TriggerEnter(arrow, slime.GetComponent<Collider>());
		Assert.True(slime.health.dead);
		Assert.Equal(1, TutorialManager.GetCustomTutorialQuestForRoom(0).currentProgress);
		Die();
		WaitForScreen(InterfaceScreenType.Quests, 120);
		Assert.True(GameHost.RunUntil(() => !TutorialManager.IsTutorialInProgress, 300));
		Assert.Equal((int)TutorialStage.Completed, SaveManager.Instance.TutorialCompleted);
		Assert.Equal(1, SaveManager.Instance.Level);
		Assert.Equal(0, SaveManager.Instance.LevelKeys);
		Assert.Equal(300, SaveManager.Instance.Coins);
		Assert.Equal(3, QuestsManager.Instance.SortedQuests.Count(x => !x.tutorialQuest));
		Assert.True(PassTo(InterfaceScreenType.StartOfRun, 300));
		Assert.Equal(1f, Part<CanvasGroup>("Heroes Button").alpha);
		AssertNoExceptions();
	}

	[Fact]
	public void TheStartingRoomsDailyChestGivesItsFirstHeroThenCountsDownWhileTheMailboxStaysOff()
	{
		BootAfterTutorial();
		Room room = Hero.room;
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
		Assert.Equal(chest.gridPos - IntVector2.up, Hero.gridPos);
		WaitForScreen(InterfaceScreenType.CharacterUnlocked, 120);
		Assert.Equal(TutorialManager.Instance.KnightId, GameHost.Get<Player>(InterfaceManager.Instance.CurrentScreen, "hero").id);
		// The knight, already owned, levels up; the player goes back at once, on to his level reward.
		Input.Press(KeyCode.Escape);
		WaitForScreen(InterfaceScreenType.LevelUp);

		// Then the chest closes, and its countdown runs to the next one, three minutes on.
		Frames(180);
		System.TimeSpan wait = SaveManager.Instance.DailyChestTimer.Value - UnbiasedTime.Instance.Now();
		Assert.InRange(wait.TotalSeconds, 170, 180);
		LootyText countdown = GameHost.Get<LootyText>(chest.GetComponentInChildren<Countdown>(), "text");
		Assert.StartsWith("02:5", countdown.UnlocalizedTitle);
		AssertNoExceptions();
	}
}
