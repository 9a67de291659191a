using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A run to die in, and the ways on from the death (jobs 7-9 and 18).
/// </summary>
public abstract class DeathTest : GameTest
{
	protected static Player Hero
	{
		get { return PlayerManager.Instance.CurrentPlayer; }
	}

	protected static T Current<T>() where T : Component
	{
		return InterfaceManager.Instance.CurrentScreen.GetComponent<T>();
	}

	/// <summary>The current screen's part of that name (the scene names a part after its field).</summary>
	protected static T Part<T>(string name) where T : Component
	{
		return InterfaceManager.Instance.CurrentScreen.transform.Find(name).GetComponent<T>();
	}

	/// <summary>The current screen has come in and takes input.</summary>
	protected static bool ScreenIsIn
	{
		get { return InterfaceManager.Instance.CurrentScreen.Active && InterfaceManager.Instance.CurrentScreen.Group.interactable; }
	}

	/// <summary>A player who finished the tutorial opens the game and plays.</summary>
	protected void StartRun()
	{
		Boot();
		TutorialManager.FinishTutorial();
		Engine.Reset();
		Random.InitState(1);
		Boot();
		Play();
	}

	/// <summary>Presses play on the start screen once the dungeon is built, and waits for the run's screen.</summary>
	protected static void Play()
	{
		Assert.True(GameHost.RunUntil(() => Hero != null && Screen == InterfaceScreenType.StartOfRun && ScreenIsIn, 150));
		Part<LootyButton>("Play Button").onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Screen == InterfaceScreenType.Gameplay && ScreenIsIn, 60));
	}

	/// <summary>The game's E key: the hero clears the room (10 points) and walks on to the next.</summary>
	protected static void ClearRoom()
	{
		Input.Press(KeyCode.E);
		Frames(1);
		Assert.True(GameHost.RunUntil(() => InterfaceManager.Instance.PlayerCanMove, 120));
	}

	/// <summary>The hero falls (the game's K key deals the blow).</summary>
	protected static void Die()
	{
		Input.Press(KeyCode.K);
		Frames(1);
		Assert.Null(Hero);
	}

	/// <summary>Runs frames while the player presses on through the quest board, until the screen is in.</summary>
	protected static bool PassQuestBoardTo(InterfaceScreenType screen, int frames)
	{
		return GameHost.RunUntil(() =>
		{
			if (Screen == InterfaceScreenType.Quests && ScreenIsIn)
			{
				Current<QuestsInterfaceScreen>().ContinueToStartOfRun();
			}
			return Screen == screen && ScreenIsIn;
		}, frames);
	}
}

public class DeathJobsTests : DeathTest
{
	/// <summary>From the score results, through the highscore or the quest board, to the game over actions.</summary>
	static void OnToGameOver()
	{
		// The player reads the score while the fallen hero goes back to the pool.
		Frames(95);
		Part<LootyButton>("Next Button").onClick.Invoke();
		Assert.True(PassQuestBoardTo(InterfaceScreenType.GameOverActions, 300));
	}

	[Fact]
	public void AnAdLetsTheFallenHeroContinueOnceAfterWhichTheRunEndsAtTheScore()
	{
		StartRun();
		Yodo1Manager.requests.Clear();
		Yodo1Manager.adsAvailableForTests = true;
		try
		{
			Die();
			Assert.Equal(InterfaceScreenType.Continue, Screen);
			Frames(15);
			Current<ContinueInterfaceScreen>().ContinueByWatchingAd();

			Assert.Contains("ShowVideoAd watched", Yodo1Manager.requests);
			Assert.Equal(InterfaceScreenType.Gameplay, Screen);
			Assert.NotNull(Hero);
			Assert.Equal(Hero.health.MaxHearts, Hero.health.hearts);
			Assert.True(InterfaceManager.Instance.ContinueUsed);

			Assert.True(GameHost.RunUntil(() => ScreenIsIn && InterfaceManager.Instance.PlayerCanMove, 120));
			Die();
			Assert.Equal(InterfaceScreenType.ScoreResults, Screen);
		}
		finally
		{
			Yodo1Manager.adsAvailableForTests = false;
		}
		AssertNoExceptions();
	}

	[Fact]
	public void TheRunsScoreIsSavedAsTheHerosHighscoreAndReportedToTheLeaderboard()
	{
		StartRun();
		ClearRoom();
		Yodo1Manager.leaderboardScores.Clear();

		Die();
		Assert.Equal(InterfaceScreenType.ScoreResults, Screen);
		Frames(95);
		Part<LootyButton>("Next Button").onClick.Invoke();

		Assert.Equal(InterfaceScreenType.Highscore, Screen);
		Assert.Equal("10", Part<LootyText>("scoreText").UnlocalizedTitle);
		Assert.Equal("10", Part<LootyText>("lootyScoreText").UnlocalizedTitle);
		Assert.Equal(new[] { "Total 10" }, Yodo1Manager.leaderboardScores);
		Current<HighscoreInterfaceScreen>().LeaderboardButtonClicked();
		Assert.Contains("OpenLeaderboard Total", Yodo1Manager.requests);

		// The game opened again reads the highscore back from its save.
		Engine.Reset();
		Boot();
		Assert.Equal(10, SaveManager.Instance.GetHighscore(ResourcesManager.GetAllPlayers().First(x => x.id == "knight")));
		AssertNoExceptions();
	}

	[Fact]
	public void GameOverActionsRefuseTheAdAndTheUnpaidSaleAndHandOnRateShareAndLeaderboards()
	{
		StartRun();
		// A sale is offered every third game over.
		for (int loop = 1; loop <= 3; loop++)
		{
			if (loop > 1)
			{
				Input.Press(KeyCode.Escape);
				Frames(1);
				Assert.Equal(InterfaceScreenType.StartOfRun, Screen);
				Play();
			}
			Die();
			OnToGameOver();
			Assert.Equal(loop == 3, Part<CanvasGroup>("saleGroup").alpha == 1);
		}
		GameOverActionsInterfaceScreen screen = Current<GameOverActionsInterfaceScreen>();
		int coins = SaveManager.Instance.Coins;
		Yodo1Manager.requests.Clear();

		// No ad: the double gold row is not offered, and its button is refused.
		Assert.Equal(0, Part<CanvasGroup>("doubleGoldRowGroup").alpha);
		screen.DoubleGoldClicked();
		Assert.Equal(coins, SaveManager.Instance.Coins);
		Assert.True(Object.FindObjectOfType<DialogOverlay>().IsActive);

		// The sale's purchase answers unpaid: the pirate stays locked and the screen stays.
		screen.BuyHeroClicked();
		Assert.False(SaveManager.Instance.IsHeroUnlocked("pirate"));
		Assert.Equal(InterfaceScreenType.GameOverActions, Screen);

		screen.RateGameClicked();
		screen.OpenLeaderboards();
		screen.ShareButtonClicked();
		InterfaceManager.Instance.ShareSnapshotOfHeroDeath();
		Assert.Equal(new[] { "ShowVideoAd not ready", "Purchase pirate_package unpaid", "RateGame", "OpenLeaderboard all" }, Yodo1Manager.requests.Take(4));
		Assert.StartsWith("Share ", Yodo1Manager.requests[4]);
		Assert.EndsWith(" with image", Yodo1Manager.requests[4]);
		AssertNoExceptions();
	}

	[Fact]
	public void PauseStopsTimeUntilTheCountdownResumesTheRun()
	{
		StartRun();
		// The back key pauses: the quest board shows over the stopped run.
		Input.Press(KeyCode.Escape);
		Frames(1);
		Assert.Equal(InterfaceScreenType.Quests, Screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(InterfaceManager.Instance.PlayerCanMove);

		// Three seconds of the machine's time count down, then the run goes on.
		Assert.True(PassQuestBoardTo(InterfaceScreenType.PauseGameplay, 120));
		Frames(45);
		Assert.Equal(InterfaceScreenType.PauseGameplay, Screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(GameHost.RunUntil(() => Screen == InterfaceScreenType.Gameplay, 60));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameHost.RunUntil(() => InterfaceManager.Instance.PlayerCanMove && ScreenIsIn, 60));
		AssertNoExceptions();
	}
}
