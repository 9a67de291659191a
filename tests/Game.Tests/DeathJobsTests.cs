using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A run to die in, and the ways on from the death (continue, score, game over, pause).
/// </summary>
public class DeathJobsTests : GameTest
{
	[Fact]
	public void AnAdLetsTheFallenHeroContinueOnceAfterWhichTheRunEndsAtTheScore()
	{
		BootAfterTutorial();
		Play();
		Yodo1Manager.adsAvailableForTests = true;
		Die();
		WaitForScreen(InterfaceScreenType.Continue);
		Press("adButton");

		Assert.Contains("ShowVideoAd watched", Yodo1Manager.requests);
		Assert.Equal(InterfaceScreenType.Gameplay, Screen);
		Assert.NotNull(Hero);
		Assert.Equal(Hero.health.MaxHearts, Hero.health.hearts);
		Assert.True(InterfaceManager.Instance.ContinueUsed);

		Assert.True(GameHost.RunUntil(() => ScreenIsIn && InterfaceManager.Instance.PlayerCanMove, 120));
		Die();
		Assert.Equal(InterfaceScreenType.ScoreResults, Screen);
		AssertNoExceptions();
	}

	[Fact]
	public void TheRunsScoreIsSavedAsTheHerosHighscoreAndReportedToTheLeaderboard()
	{
		BootAfterTutorial();
		Play();
		// Each room cleared is worth 10 (the game's E key), a slime's kill 10 and the boss's (in room 10, three hearts) 50.
		ClearRoom();
		GridObject slime = Hero.room.gridObjects.First(x => x.type == GridObjectType.Monster);
		slime.health.DamageHealth(Hero.attack, slime.health.hearts, false);
		while (Hero.room.roomNumber < 10)
		{
			Frames(20);
			ClearRoom();
		}
		GridObject boss = Hero.room.gridObjects.Single(x => x.type == GridObjectType.Boss);
		boss.health.DamageHealth(Hero.attack, 2, false);
		Assert.False(boss.health.dead);
		Assert.True(GameHost.RunUntil(() => !boss.health.isInvincible, 60));
		boss.health.DamageHealth(Hero.attack, 1, false);
		Assert.True(boss.health.dead);
		// Late in the run (about 800 objects made), the pool clears its overload five seconds after the hero enters a
		// room; he falls at once, and is kept in the pool through the clearing while the player reads the score.
		while (ResourcesManager.Instance.created < 800)
		{
			Frames(20);
			ClearRoom();
		}
		string score = (PlayerManager.Instance.RoomsCompleted * 10 + 60).ToString();
		Die();
		Assert.Equal(InterfaceScreenType.ScoreResults, Screen);
		// The run's score shows over the score results.
		Frames(60);
		GameplayInterface hud = GameHost.Get<GameplayInterface>(InterfaceManager.Instance, "gameplayInterface");
		Assert.Equal(1f, GameHost.Get<CanvasGroup>(hud, "group").alpha);
		Assert.Equal(score, GameHost.Get<LootyText>(hud, "scoreText").UnlocalizedTitle);
		NextFromScore();

		Assert.Equal(InterfaceScreenType.Highscore, Screen);
		Assert.Equal(score, Part<LootyText>("scoreText").UnlocalizedTitle);
		Assert.Equal(score, Part<LootyText>("lootyScoreText").UnlocalizedTitle);
		Assert.Equal(new[] { "Total " + score }, Yodo1Manager.leaderboardScores);
		WaitForScreen(InterfaceScreenType.Highscore);
		Press("leaderboardGroup/Leaderboard Button");
		Assert.Contains("OpenLeaderboard Total", Yodo1Manager.requests);

		// The game opened again reads the highscore back from its save.
		Reboot();
		Assert.Equal(score, SaveManager.Instance.GetHighscore(HeroById("knight")).ToString());
		AssertNoExceptions();
	}

	const string DoubleGold = "doubleGoldRowGroup/doubleGoldButtonGroup/Double Gold Button";

	// A run from the start screen in which the hero takes coins and falls; with an ad ready the player turns the continue
	// down, and goes on through the score to the game over actions. The offers that can be pressed: double gold, rating, sale.
	static bool[] GameOverOffers(int coinsTaken)
	{
		Play();
		SaveManager.Instance.AddCoins(coinsTaken, CoinSourceReason.Pickup);
		Die();
		WaitForScreen(InterfaceScreenType.Continue);
		Press("No Thanks Button");
		NextFromScore();
		Assert.True(PassTo(InterfaceScreenType.GameOverActions, 300));
		Yodo1Manager.requests.Clear();
		return new[] { Pressable(DoubleGold), Pressable("rateGameGroup/Rate Button"), Pressable("saleGroup/saleButton") };
	}

	static void Replay()
	{
		Press("Replay Button");
		Frames(1);
		Assert.Equal(InterfaceScreenType.StartOfRun, Screen);
	}

	[Fact]
	public void GameOverActionsShowEachOfferInItsRowAndHandOnDoubleGoldRateSaleShareAndLeaderboards()
	{
		BootAfterTutorial();
		Yodo1Manager.adsAvailableForTests = true;
		// Double gold wants 10 coins this run; leaderboards and sharing are always offered.
		Assert.Equal(new[] { false, false, false }, GameOverOffers(1));
		Press("leaderboardGroup/Leaderboards Button");
		Press("Share Button");
		Press("deathGroup/Share Button", Object.FindObjectOfType<ShareOverlay>());
		Assert.Equal("OpenLeaderboard all", Yodo1Manager.requests[0]);
		Assert.StartsWith("Share ", Yodo1Manager.requests[1]);
		Assert.EndsWith(" with image", Yodo1Manager.requests[1]);

		// A third hero unlocked (after the knight) brings the rating prompt to the next game over.
		Replay();
		SaveManager.Instance.UnlockSpecificCharacter("farmer");
		SaveManager.Instance.UnlockSpecificCharacter("captain");
		Assert.Equal(new[] { false, true, false }, GameOverOffers(1));
		Press("rateGameGroup/Rate Button");
		Assert.Equal(new[] { "RateGame" }, Yodo1Manager.requests);

		// A sale is offered every third game over (the rating prompt wins over it). Its purchase answers unpaid: the
		// pirate stays locked and the screen stays.
		Replay();
		Assert.Equal(new[] { false, false, true }, GameOverOffers(1));
		Press("saleGroup/saleButton");
		Assert.Equal(new[] { "Purchase pirate_package unpaid" }, Yodo1Manager.requests);
		Assert.False(SaveManager.Instance.IsHeroUnlocked("pirate"));
		Assert.Equal(InterfaceScreenType.GameOverActions, Screen);

		// With 10 coins the watched ad pays the run's coins once more, and the offer is gone.
		Replay();
		Assert.Equal(new[] { true, false, false }, GameOverOffers(10));
		int coins = SaveManager.Instance.Coins + SaveManager.Instance.coinsThisRun;
		Press(DoubleGold);
		Assert.Equal(new[] { "ShowVideoAd watched" }, Yodo1Manager.requests);
		Assert.Equal(coins, SaveManager.Instance.Coins);
		Assert.False(Pressable(DoubleGold));
		AssertNoExceptions();
	}

	[Fact]
	public void PauseStopsTimeUntilTheCountdownResumesTheRun()
	{
		BootAfterTutorial();
		Play();
		// The pause button stops the run: the quest board shows over it.
		Press("Pause Button");
		Frames(1);
		Assert.Equal(InterfaceScreenType.Quests, Screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(InterfaceManager.Instance.PlayerCanMove);

		// Three seconds of the machine's time count down, then the run goes on.
		Assert.True(PassTo(InterfaceScreenType.PauseGameplay, 120));
		Frames(45);
		Assert.Equal(InterfaceScreenType.PauseGameplay, Screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(GameHost.RunUntil(() => Screen == InterfaceScreenType.Gameplay, 60));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameHost.RunUntil(() => InterfaceManager.Instance.PlayerCanMove && ScreenIsIn, 60));
		AssertNoExceptions();
	}
}
