using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules under death and the score: what the score adds up, whose highscore counts, and when the
/// run may go on after a death.
/// </summary>
public class DeathRulesTests : GameTest
{
	[Fact]
	public void TheScoreAddsEachRewardsValueAndOnlyMonstersItCanShow()
	{
		Boot();
		PlayerManager players = PlayerManager.Instance;
		players.AddEarnedExperience(ExperienceRewardType.RoomCleared);
		players.AddEarnedExperience(ExperienceRewardType.Coin);
		players.AddEarnedExperience(ExperienceRewardType.Coin);
		players.AddEarnedExperience(ExperienceRewardType.None);
		Assert.Equal(12, players.GetTotalScoreForAllTypes());
		Assert.Equal(2, players.GetTotalScore(ExperienceRewardType.Coin));

		// A defeated monster counts only with a display for the score results.
		GridObject slime = ResourcesManager.GetAllGridObjects().First(x => x.id == "slime");
		slime.ExperienceType = ExperienceRewardType.EasyMonster;
		slime.ScoreResultsDisplayPrefab = null;
		players.AddDefeatedMonster(slime);
		Assert.Equal(12, players.GetTotalScoreForAllTypes());
		slime.ScoreResultsDisplayPrefab = new GameObject("Slime Display").transform;
		players.AddDefeatedMonster(slime);
		Assert.Equal(22, players.GetTotalScoreForAllTypes());
		Assert.Equal(new[] { slime }, players.MonstersDefeated);
	}

	[Fact]
	public void AHighscoreIsTheHerosOwnBestAndTheLeaderboardGetsTheSumOfAllHeroes()
	{
		Boot();
		SaveManager save = SaveManager.Instance;
		Player knight = HeroById("knight");
		Player archer = HeroById("archer");

		// No highscore during the tutorial.
		save.SaveHighscore(knight, 40);
		Assert.Equal(0, save.GetHighscore(knight));

		TutorialManager.FinishTutorial();
		Assert.False(save.IsScoreHighscoreForHero(knight, 0));
		save.SaveHighscore(knight, 30);
		save.SaveHighscore(archer, 20);
		save.SaveHighscore(knight, 25);
		Assert.Equal(30, save.GetHighscore(knight));
		Assert.Equal(20, save.GetHighscore(archer));
		Assert.False(save.IsScoreHighscoreForHero(knight, 30));
		Assert.True(save.IsScoreHighscoreForHero(knight, 31));
		Assert.Equal(new[] { "Total 30", "Total 50" }, Yodo1Manager.leaderboardScores);
	}

	[Fact]
	public void TheContinueOfferCostsMoreEachRoomAndCountsDownToTheScore()
	{
		BootAfterTutorial();
		Play();
		Assert.Equal(1, SaveManager.Instance.CostToContinue);
		ClearRoom();
		Assert.Equal(5, SaveManager.Instance.CostToContinue);
		Yodo1Manager.adsAvailableForTests = true;
		Die();
		Assert.Equal(InterfaceScreenType.Continue, Screen);

		// Of eight seconds, two pass; then two taps take four seconds each.
		Frames(60);
		Assert.Equal(InterfaceScreenType.Continue, Screen);
		// Only the ad is offered; paying gold is not.
		Assert.True(Part<LootyButton>("payGoldButton").disabledAndHidden);
		Assert.False(Part<LootyButton>("adButton").disabledAndHidden);
		Press("Skip Button");
		Frames(10);
		Press("Skip Button");
		Frames(1);
		Assert.Equal(InterfaceScreenType.ScoreResults, Screen);
		Assert.Contains("Event EventReviveTimeout", Yodo1Manager.analytics);
		Assert.False(InterfaceManager.Instance.ContinueUsed);
		AssertNoExceptions();
	}

	[Fact]
	public void QuittingFromThePauseBoardEndsTheRunAtTheScoreWithNoContinue()
	{
		BootAfterTutorial();
		Play();
		Yodo1Manager.adsAvailableForTests = true;
		Input.Press(KeyCode.Escape);
		Frames(1);
		Assert.True(GameHost.RunUntil(() => ScreenIsIn, 60));
		Assert.Equal(1f, Part<CanvasGroup>("Buttons/quitButtonGroup").alpha);

		Press("Buttons/quitButtonGroup/Quit Button");
		Assert.Null(Hero);
		Assert.Equal(InterfaceScreenType.ScoreResults, Screen);
		Assert.Equal(1f, Time.timeScale);
		AssertNoExceptions();
	}
}
