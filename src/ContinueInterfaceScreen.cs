/*
 * Shows the offer to continue after the player dies, limited by an 8-second countdown. Enter shows
 * one heart per max heart of the previous hero, resets the countdown and highlights the ad button
 * when an ad is ready. Update drains the countdown in unscaled time and calls Skip when it reaches
 * zero. Watching an ad pauses the countdown until the ad callback returns, and a watched ad
 * continues the game. Skip restores normal time and opens the score screen or the game-over
 * actions screen.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class ContinueInterfaceScreen : InterfaceScreen
{
	[SerializeField] private LootyButton payGoldButton;
	[SerializeField] private LootyButton adButton;
	[SerializeField] private RectTransform bottomContainer;
	[SerializeField] private ProgressBar countdownProgressBar;
	[SerializeField] private RectTransform continuePanelContainer;
	[SerializeField] private GameObject[] hearts;
	[SerializeField] private PointerHelper pointerHelper;

	/// <summary>
	/// Countdown length in seconds.
	/// </summary>
	private const float fullCountdownTime = 8f;
	/// <summary>
	/// Drain rate while the pointer is held down: 8 s of countdown then lasts 1.6 s.
	/// </summary>
	private const float countdownSpeedupMultiplier = 5f;

	/// <summary>
	/// Set when the application is paused and while an ad is showing; Update does nothing while it
	/// is true.
	/// </summary>
	public bool countdownPaused;
	private float countdown;

	private Color backgroundColor;

	private bool skippingTransition;

	/// <summary>
	/// Blocks SkipSomeTime for a short time after each accepted call.
	/// </summary>
	private bool skippingTimeCooldown;

	private void OnApplicationPause(bool paused)
	{
		countdownPaused = paused;
	}

	public override void Enter()
	{
		base.Enter();

		if (!Application.isPlaying)
		{
			return;
		}

		// Show more hearts on the screen for the player who had more hearts as this should be 'worth more'.
		int heartCount = Singleton<PlayerManager>.Instance.PreviousPlayerPrefab.health.MaxHearts;

		// For example, 3 max hearts with 5 heart objects shows the first three.
		for (int i = 0; i < hearts.Length; i++)
		{
			hearts[i].SetActive(i < heartCount);
		}
		
		skippingTimeCooldown = false;
		countdownPaused = false;
		countdownProgressBar.value = 1f;

		// Animate the countdown progress bar being filled when the screen first opens.
		CoAnimator.Callback
		(
			() => countdownProgressBar.value = 1f,
			0.01f
		);
		
		countdown = fullCountdownTime;
		
		// The ad button is hidden when no ad is ready, and the default highlight then falls to the
		// gold button.
		adButton.disabledAndHidden = !Singleton<CollusionManager>.Instance.IsAdReady;

		if (Singleton<CollusionManager>.Instance.IsAdReady)
		{
			defaultHighlightedButton = adButton.gameObject;
		}
		else
		{
			defaultHighlightedButton = payGoldButton.gameObject;
		}
		
		payGoldButton.disabledAndHidden = true;
	}
		
	private void Update()
	{
		if (Active && !countdownPaused)
		{
			// Unscaled delta time keeps the countdown running whatever Time.timeScale is set to.
			countdown -= (pointerHelper.pointerDown ? countdownSpeedupMultiplier : 1f) * Time.unscaledDeltaTime;
			Singleton<InterfaceSoundsList>.Instance.continueBarTickingDown.Play();

			if (countdown <= 0f)
			{
				Skip();

				Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventReviveTimeout);
			}
			else
			{
				// For example, 4 s left gives a bar value of 4 / 8 = 0.5.
				countdownProgressBar.value = countdown / fullCountdownTime;
			}
		}
	}

	public void ContinueByWatchingAd()
	{
		Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventAdClick, "revive");

		Debug.Log("Queuing ad...");
		
		// The countdown is frozen while the ad plays and resumes in the callback whether or not
		// the ad was watched.
		countdownPaused = true;

		Singleton<CollusionManager>.Instance.ShowAd((bool watched) => 
		{
			Debug.Log("Show ad callback happened.");

			if (watched)
			{
				Debug.Log("Watched the ad!");

				Singleton<InterfaceManager>.Instance.Continue();			
				GameAnalytics.NewDesignEvent("ContinuedBy:WatchingAd", Singleton<PlayerManager>.Instance.RoomsCompleted);
				GameAnalytics.NewDesignEvent("WatchedAd:ContinueScreen");
			}
			else
			{
				Singleton<InterfaceManager>.Instance.ShowNoticeDialog(Singleton<InterfaceManager>.Instance.GetLocalizedString("video_unavailable_text"));
				GameAnalytics.NewDesignEvent("ContinueFailed:WatchingAd", Singleton<PlayerManager>.Instance.RoomsCompleted);
				Debug.LogWarning("Watching ad failed! We don't do anything for this yet.");
			}

			countdownPaused = false;
                       
			Yodo1Manager.Instance.AnalyticsEvent(watched ? AnalyticsType.EventAdFinish : AnalyticsType.EventAdFailed, "revive");
        });
	}

	private void Skip()
	{
        RecordingManager.FinishRecording();

        Singleton<InterfaceSoundsList>.Instance.skipContinue.Play();
        // Time scale goes back to 1 before leaving the continue screen.
        Time.timeScale = 1f;

        GameAnalytics.NewDesignEvent("ContinuedBy:DidNotContinue", Singleton<PlayerManager>.Instance.RoomsCompleted);

        if (Singleton<InterfaceManager>.Instance.ShowScoreScreen)
        {
            Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.ScoreResults);
        }
        else
        {
            Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.GameOverActions);
        }
	}

	public void DoNotContinue()
	{
		Skip();
	}

	public void ContinueByPayingGold()
	{
        GameAnalytics.NewDesignEvent("ContinuedBy:PayingGold", Singleton<PlayerManager>.Instance.RoomsCompleted);
        // Removes CostToContinue coins and records the current ambient theme name with the
        // removal, then continues.
        Singleton<SaveManager>.Instance.RemoveCoins(Singleton<SaveManager>.Instance.CostToContinue, CoinSinkReason.Continue, Singleton<AmbientEffectsManager>.Instance.CurrentTheme.themeName);
		Singleton<InterfaceManager>.Instance.Continue();
	}

	public void SkipSomeTime()
	{
		if (skippingTimeCooldown)
		{
			return;
		}

		skippingTimeCooldown = true;

		// The cooldown is cleared after 0.25 s. Each accepted call removes half the full time (4
		// s), so two accepted taps empty the countdown.
		CoAnimator.CallbackNamed("restore skip time cooldown", () => { skippingTimeCooldown = false; }, 0.25f);

		countdown -= fullCountdownTime * 0.5f;
	}

	public override void HandleEscape()
	{
		Skip();
	}
}
