using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestRulesTests : GameTest
{
	[Fact]
	public void LevelKeysFollowTheLevelTableRepeatItPastTheEndAndMissedChestsAreReissuedOnLoad()
	{
		Boot();
		TutorialManager.FinishTutorial();
		SaveManager save = SaveManager.Instance;
		Assert.Equal(-1, save.AddLevelKeys(0));
		Assert.Equal(-1, save.AddLevelKeys(2));
		Assert.Equal(2, save.LevelKeys);
		// Level 1 needs 3 keys: the fourth spills over, and the new level starts from none.
		Assert.Equal(1, save.AddLevelKeys(2));
		Assert.Equal(2, save.Level);
		Assert.Equal(0, save.LevelKeys);
		foreach (int needed in new[] { 4, 5, 6, 7, 8 })
		{
			int level = save.Level;
			Assert.Equal(-1, save.AddLevelKeys(needed - 1));
			Assert.Equal(0, save.AddLevelKeys(1));
			Assert.Equal(level + 1, save.Level);
		}

		// Past the six levels of the table, the table repeats under the last level's title.
		QuestLevelData seventh = QuestsManager.GetQuestLevelData(7);
		Assert.Equal(7, seventh.Level);
		Assert.Equal(3, seventh.NeedKeys);
		Assert.Equal(50, seventh.RewardCoins);
		Assert.Equal("quest_level_6", seventh.LocalizationId);
		Assert.Equal(8, QuestsManager.GetQuestLevelData(12).NeedKeys);
		Assert.Equal(0, save.AddLevelKeys(3));
		Assert.Equal(8, save.Level);

		// The player quit before opening any level chest: the next start pays levels 1 to 7.
		int coins = save.Coins;
		save.SetRewardedLevel(0);
		Reboot();
		Assert.Equal(8, SaveManager.Instance.Level);
		Assert.Equal(7, SaveManager.Instance.RewardedLevel);
		Assert.Equal(coins + 50 + 100 + 150 + 200 + 300 + 400 + 50, SaveManager.Instance.Coins);

		// A level whose reward hero names no hero pays its coins all the same, and the quest board shows it without one.
		QuestsManager.GetQuestLevelData(2).RewardHero = "player_nobody";
		SaveManager.Instance.SetRewardedLevel(1);
		SaveManager.Instance.ReissueRewardedLevel();
		Assert.Equal(7, SaveManager.Instance.RewardedLevel);
		Assert.Equal(coins + 50 + 2 * (100 + 150 + 200 + 300 + 400 + 50), SaveManager.Instance.Coins);
		WaitForScreen(InterfaceScreenType.StartOfRun);
		Press("Quests Button");
		WaitForScreen(InterfaceScreenType.Quests);
		AssertNoExceptions();
	}

	[Fact]
	public void AQuestCountsTheStepsOfItsOwnEventAndTargetUpToItsGoalOnly()
	{
		Boot();
		TutorialManager.FinishTutorial();
		QuestData slimes = QuestsManager.Instance.GetQuestData(QuestEventType.DefeatMonster);
		Quest quest = new Quest("q", slimes.Id, false, 2, 0, 5, "Slime Enemy");
		GridObject slime = Prefab("Prefabs/Monsters/Slime");
		GridObject boss = Prefab("Prefabs/Monsters/Boss");
		int progressed = 0;
		quest.onProgress += x => progressed++;

		quest.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonster, boss), null);
		quest.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatBoss, slime), null);
		quest.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonster), null);
		Assert.Equal(0, quest.currentProgress);
		Assert.Equal(0, progressed);
		Assert.False(quest.ShouldRewardPlayer(false));

		quest.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonster, slime), null);
		quest.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonster, slime, 3), null);
		Assert.Equal(4, quest.currentProgress);
		Assert.False(quest.completed);
		Assert.Equal(0.8f, quest.TotalProgressPercent);

		// The goal caps the count, and a completed quest takes no more.
		quest.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonster, slime, 3), null);
		Assert.Equal(5, quest.currentProgress);
		Assert.True(quest.completed);
		quest.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonster, slime), null);
		Assert.Equal(3, progressed);

		// Its two keys are paid one at a time; then it is rewarded and pays no more.
		Assert.True(quest.ShouldRewardPlayer(true));
		Assert.False(quest.rewarded);
		Assert.True(quest.ShouldRewardPlayer(true));
		Assert.True(quest.rewarded);
		Assert.False(quest.ShouldRewardPlayer(true));
		Assert.Equal(2, SaveManager.Instance.LevelKeys);
		AssertNoExceptions();
	}

	[Fact]
	public void TheDailyChestWaitsLongerAfterEachOpening()
	{
		BootAfterTutorial();
		Assert.True(GameHost.RunUntil(() => Object.FindObjectOfType<DailyChest>() != null, 120));
		DailyChest chest = Object.FindObjectOfType<DailyChest>();
		SaveManager save = SaveManager.Instance;
		double[] minutes = { 0, 3, 6, 30, 60, 360, 360 };
		for (int opened = 0; opened < minutes.Length; opened++)
		{
			// A chest that comes out of the pool with no timer saved sets one by the openings so far.
			save.Stats.SetStatAmount(QuestEventType._OpenDailyChest, null, opened);
			save.DailyChestTimer = null;
			chest.BecomeActiveFromPool();
			Assert.InRange((save.DailyChestTimer.Value - UnbiasedTime.Instance.Now()).TotalMinutes, minutes[opened] - 0.1, minutes[opened]);
		}
		// A saved timer is kept: the wait goes on across runs.
		System.DateTime timer = save.DailyChestTimer.Value;
		save.Stats.SetStatAmount(QuestEventType._OpenDailyChest, null, 1);
		chest.BecomeActiveFromPool();
		Assert.Equal(timer, save.DailyChestTimer.Value);
		AssertNoExceptions();
	}

	[Fact]
	public void AHintWithNoTheaterRoomStillShowsItsText()
	{
		Boot();
		Play();
		TutorialUITrigger hint = Hero.room.gridObjects.Single(x => x.id == "walk_hint").GetComponent<TutorialUITrigger>();
		hint.TheaterRoomToSpawn = null;
		TriggerEnter(hint, Hero.GetComponent<Collider>());
		Assert.True(TutorialUIOverlay.Instance.Launched);
		Assert.Equal("Tap to step forward.", GameHost.Get<LootyText>(TutorialUIOverlay.Instance, "text").TextMesh.text);
		AssertNoExceptions();
	}

	[Fact]
	public void AQuestIsSkippedOnlyForAWatchedAd()
	{
		BootAfterTutorial();
		QuestsManager.Instance.SortedQuests.ForEach(x => x.runCount = 3);
		DialogOverlay dialog = Object.FindObjectOfType<DialogOverlay>();
		foreach (bool adWatched in new[] { false, true })
		{
			Yodo1Manager.adsAvailableForTests = adWatched;
			WaitForScreen(InterfaceScreenType.StartOfRun);
			Press("Quests Button");
			Frames(60);
			QuestPanel panel = GameHost.Get<List<QuestPanel>>(InterfaceManager.Instance.CurrentScreen, "questPanels")[0];
			// With no ad to watch, the skip is not offered at all.
			Assert.Equal(adWatched, Pressable("skip", panel));
			if (adWatched)
			{
				Quest quest = panel.quest;
				Press("skip", panel);
				Press("confirmButton", dialog);
				Frames(40);
				Assert.DoesNotContain(quest, QuestsManager.Instance.SortedQuests);
				Assert.NotSame(quest, panel.quest);
				// The panel no longer hears the quest it let go.
				Assert.Null(quest.onProgress);
				Assert.Equal(3, QuestsManager.Instance.SortedQuests.Count);
			}
			Press(QuestsContinue);
		}
		AssertNoExceptions();
	}
}
