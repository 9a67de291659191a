/*
 * Runs the quest board screen: it lists the current quests, animates keys earned by completed
 * quests into the level's key slots, and when the slots fill it shows a large chest to open for
 * coins and unlocks the level's reward hero. PrepareToEnter sets the flags shouldReward,
 * brandNewQuests, showSkip, showQuit and nextScreen from the previous screen and the tutorial
 * stage. Enter, EnterTransition and AfterEnterTransitionCompleted then read those flags in that
 * order. While the board is idle, a coroutine updates the new-quests countdown about once a
 * second. Continue leads to nextScreen, or to a character unlock screen, possibly after a one-time
 * notification prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class QuestsInterfaceScreen : InterfaceScreen
{
	[SerializeField]
	private RectTransform questPanelsContainer;

	[SerializeField]
	private LootyText countdownText;

	[SerializeField]
	private LootyButton newQuestsButton;

	[SerializeField]
	private LootyButton continueButton;

	[SerializeField]
	private AnimateInterfaceElement questBoardAnim;

	[SerializeField]
	private Sprite continueSprite;

	[SerializeField]
	private Sprite cancelSprite;

	[SerializeField, Header("Toggle these groups")]
	private CanvasGroup countdownGroup;

	[SerializeField]
	private CanvasGroup getNewQuestsGroup;

	[SerializeField]
	private CanvasGroup buttonGroup;

	[SerializeField]
	private CanvasGroup quitButtonGroup;

	[SerializeField]
	private CanvasGroup continueButtonGroup;

	[SerializeField, Header("Level upgrade groups")]
	private LootyText level;

	[SerializeField]
	private LootyText title;

	[SerializeField]
	private List<CanvasGroup> keysContainer;

	[SerializeField]
	private List<Image> keysImage;

	[SerializeField]
	private LootyText rewardCoins;

	[SerializeField]
	private TransformUIContainer chestSmallContainer;

	[SerializeField]
	private TransformUIContainer heroContainer;

	[SerializeField]
	private CanvasGroup chestSmallGroup;

	[SerializeField]
	private CanvasGroup heroGroup;

	[SerializeField]
	private GridObject chestPrefab;

	[SerializeField]
	private RectTransform levelContainer;

	[SerializeField, Header("Chest layer groups")]
	private RectTransform coinStartPos;

	[SerializeField]
	private CanvasGroup chestLargeGroup;

	[SerializeField]
	private TransformUIContainer chestLargeContainer;

	[SerializeField]
	private LootyButton openChestButton;

	/// <summary>
	/// Kept in the same order as the container's children; UpdateLevelKeys uses each panel's index
	/// to stagger its progress animation.
	/// </summary>
	private List<QuestPanel> questPanels = new List<QuestPanel>();

	/// <summary>
	/// Small chest is shown only when the level pays coins; the large chest is created when the key
	/// slots fill and is used by OpenChest.
	/// </summary>
	private GridObject chestSmall;
	private GridObject chestLarge;

	/// <summary>
	/// Dummy instance of the level's reward hero, drawn blacked out until unlocked, and returned to
	/// the pool after the exit transition.
	/// </summary>
	private Player hero;

	/// <summary>
	/// When set, the board is replaced through UpdateAllQuest, either after the reward pass or
	/// after a 3 second wait.
	/// </summary>
	private bool brandNewQuests;
	private bool showQuit;
	private bool shouldReward;

	/// <summary>
	/// Set by ShowNewLevel when the reward hero is unlocked; NextScreen then opens the unlock
	/// screen instead of nextScreen.
	/// </summary>
	private Player unlockHero;
	private bool isNewHeroUnlock;

	/// <summary>
	/// Gates ContinueToStartOfRun and HandleEscape so the player cannot leave while reward or
	/// replacement animations are still running.
	/// </summary>
	private bool continueAvailable;
	private bool showSkip = true;

	/// <summary>
	/// Loaded by RefreshLevel(false), which Enter calls, so UpdateLevelKeys and OpenChest can rely
	/// on it being set.
	/// </summary>
	private QuestLevelData currentLevelData;

	private InterfaceScreenType nextScreen;

	private void NewQuests ()
	{
		// Clearing the list and destroying the children together keeps questPanels matched to what
		// is on screen.
		questPanels.Clear ();
		MitabexHelper.DestroyChildren (questPanelsContainer);

		var quests = TutorialManager.IsTutorialInProgress ? TutorialManager.GetCustomTutorialQuests () : Singleton<QuestsManager>.Instance.SortedQuests;

		foreach (var quest in quests) {
			// A skip option is offered only when an ad is ready and the quest is neither completed
			// nor rewarded.
			var panel = QuestsManager.InstantiateQuestPanel (quest, questPanelsContainer, showSkip && !quest.completed && !quest.rewarded);
			// During a reward pass Refresh is skipped, and UpdateLevelKeys calls AnimateProgress
			// on each panel instead.
			if (!shouldReward) {
				panel.Refresh (false, -1);
			}
			questPanels.Add (panel);
		}
	}

	public override void PrepareToEnter (InterfaceScreen previousScreen)
	{
		// In edit mode, or when coming back from the Cheat screen, it returns early, so the flags
		// from the earlier entry stay as they were.
		if (!Application.isPlaying || previousScreen != null && previousScreen.type == InterfaceScreenType.Cheat) {
			return;
		}
		brandNewQuests = Singleton<InterfaceManager>.Instance.ForceNewQuests;

		QuestsManager.UpdateNewQuestsTime ();

		showQuit = false;

		showSkip = Singleton<CollusionManager>.Instance.IsAdReady;

		unlockHero = null;
		continueAvailable = false;

		// Defaults to StartOfRun. Coming from Highscore or ScoreResults it leads to
		// GameOverActions, and from gameplay it leads back to the pause screen, except when the
		// tutorial's ArcherDied stage sends it to StartOfRun.
		nextScreen = InterfaceScreenType.StartOfRun;

		if (previousScreen != null) {
			switch (previousScreen.type) {
			case InterfaceScreenType.Highscore:
			case InterfaceScreenType.ScoreResults:
				nextScreen = InterfaceScreenType.GameOverActions;
				break;
			case InterfaceScreenType.Gameplay:
				if (TutorialManager.IsTutorialInProgress && TutorialManager.CurrentStage == TutorialStage.ArcherDied) {
					nextScreen = InterfaceScreenType.StartOfRun;
				} else {
					nextScreen = InterfaceScreenType.PauseGameplay;
				}
				break;
			}
		}

		// In the tutorial, keys are awarded only after the KnightDied or ArcherDied stages.
		if (TutorialManager.IsTutorialInProgress) {
			showSkip = false;
			switch (TutorialManager.CurrentStage) {
			case TutorialStage.KnightDied:
			case TutorialStage.ArcherDied:
				shouldReward = true;
				break;
			default:
				shouldReward = false;
				break;
			}
		} else {
			// Opening the board from gameplay (as a pause overlay) or from StartOfRun shows it
			// without a reward pass, and only the gameplay case adds the quit button.
			shouldReward = QuestsManager.ShowQuestProgress;
			if (previousScreen != null) {
				switch (previousScreen.type) {
				case InterfaceScreenType.Gameplay:
					shouldReward = false;
					showQuit = true;
					break;
				case InterfaceScreenType.StartOfRun:
					shouldReward = false;
					break;
				}
			}
		}

		// Skip buttons are hidden while keys are being awarded or the board is about to be
		// replaced.
		if (shouldReward || brandNewQuests) {
			showSkip = false;
		}
	}

	public override void Enter ()
	{
		base.Enter ();
		// The large chest stays hidden until the key slots fill during this visit.
		chestLargeContainer.gameObject.SetActive (false);
		MitabexHelper.SetVisibleAndInteractable (chestLargeGroup, false);
		// In edit mode both containers are shown for layout; at play time RefreshLevel(false)
		// loads currentLevelData before any reward pass needs it.
		if (!Application.isPlaying) {
			chestSmallContainer.gameObject.SetActive (true);
			heroContainer.gameObject.SetActive (true);
		} else {
			RefreshLevel (false);
		}
	}

	public override void Exit (bool instant)
	{
		base.Exit (instant);
		// A coroutine started with a string name can only be stopped by that name, which matches
		// the StartCoroutine call in RefreshQuestsDisplay.
		StopCoroutine ("RefreshCoroutine");
		if (!Application.isPlaying) {
			chestSmallContainer.gameObject.SetActive (false);
			chestLargeContainer.gameObject.SetActive (false);
			heroContainer.gameObject.SetActive (false);
		}
	}

	protected override void EnterTransition (bool instant)
	{
		if (!Application.isPlaying) {
			return;
		}
		// Panels and button groups are built before the base transition, so they animate in
		// together with their content.
		RefreshQuestsDisplay ();
		base.EnterTransition (instant);
	}

	protected override void AfterEnterTransitionCompleted ()
	{
		base.AfterEnterTransitionCompleted ();
		// A reward pass takes precedence; brandNewQuests is then handled from the UpdateLevelKeys
		// callback instead of here.
		if (shouldReward) {
			UpdateLevelKeys (true);
		} else if (brandNewQuests) {
			CoAnimator.Callback (UpdateAllQuest, 3f, true);
		}
	}

	protected override void AfterExitTransitionCompleted ()
	{
		base.AfterExitTransitionCompleted ();
		if (hero != null) {
			hero.BecomePoolableAndDisableComponents ();
			hero = null;
		}
	}

	private IEnumerator RefreshCoroutine ()
	{
		// Unscaled time keeps the countdown running while gameplay is paused with a zero time
		// scale; the loop ends once the screen is no longer Active.
		var timer = 0f;
		for (; Active; ) {
			timer += Time.unscaledDeltaTime;
			if (timer > 1) {
				RefreshTime ();
				timer = 0;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Shows the two largest units of the time left, for example 0:04:30 as "4m 30s ". Once the
	/// time has passed, it replaces the quests. With no scheduled time, or during the tutorial, the
	/// countdown and get-new-quests groups are hidden.
	/// </summary>
	private void RefreshTime ()
	{
		if (QuestsManager.NewQuestsTime.HasValue && !TutorialManager.IsTutorialInProgress) {
			var now = UnbiasedTime.Instance.Now ();
			if (now.CompareTo (QuestsManager.NewQuestsTime.Value) < 0) {
				countdownText.LocalizationID = "quest_countdown";
				var span = QuestsManager.NewQuestsTime.Value.Subtract (UnbiasedTime.Instance.Now ());
				var spanString = string.Empty;
				if (span.Hours > 0) {
					spanString = span.Hours + "h " + span.Minutes + "m ";
				} else if (span.Minutes > 0) {
					spanString = span.Minutes + "m " + span.Seconds + "s ";
				} else {
					spanString = span.Seconds + "s ";
				}
				countdownText.ReplaceNumber100 = spanString;
			} else {
				UpdateAllQuest ();
			}
		} else {
			MitabexHelper.SetVisibleAndInteractable (getNewQuestsGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			MitabexHelper.SetVisibleAndInteractable (countdownGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}
	}

	private void RefreshQuestsDisplay ()
	{
		NewQuests ();

		// The cancel icon marks that continuing returns to paused gameplay.
		continueButton.IconSprite = nextScreen == InterfaceScreenType.PauseGameplay ? cancelSprite : continueSprite;

		// While keys are awarded or quests replaced, the action buttons stay hidden; they are
		// revealed later by the UpdateLevelKeys callback or by the board's enter animation.
		if (shouldReward || brandNewQuests) {
			MitabexHelper.SetVisibleAndInteractable (buttonGroup, false);
			MitabexHelper.SetVisibleAndInteractable (getNewQuestsGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			MitabexHelper.SetVisibleAndInteractable (countdownGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			MitabexHelper.SetVisibleAndInteractable (continueButtonGroup, !TutorialManager.IsTutorialInProgress, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		} else {
			MitabexHelper.SetVisibleAndInteractable (buttonGroup, true);
			newQuestsButton.interactable = true;
			// The ad button shows only when the board has room for another quest and an ad is
			// ready; the countdown shows whenever the board is not full.
			getNewQuestsGroup.interactable = questPanels.Count < Singleton<QuestsManager>.Instance.MaxQuestNum && Singleton<CollusionManager>.Instance.IsAdReady;
			MitabexHelper.SetVisibleAndInteractable (getNewQuestsGroup, questPanels.Count < Singleton<QuestsManager>.Instance.MaxQuestNum && Singleton<CollusionManager>.Instance.IsAdReady, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			MitabexHelper.SetVisibleAndInteractable (countdownGroup, questPanels.Count < Singleton<QuestsManager>.Instance.MaxQuestNum, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			MitabexHelper.SetVisibleAndInteractable (continueButtonGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			continueAvailable = true;
			RefreshTime ();
			StartCoroutine ("RefreshCoroutine");
		}
		MitabexHelper.SetVisibleAndInteractable (quitButtonGroup, showQuit, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
	}

	/// <summary>
	/// Slides the board out, resets and rebuilds the quests, then slides it back in. The handlers
	/// are attached after Exit starts and run when each animation completes.
	/// </summary>
	private void UpdateAllQuest ()
	{
		questBoardAnim.Exit (this);
		questBoardAnim.onExitComplete += delegate(AnimateInterfaceElement x) {
			// The flags are cleared first so RefreshQuestsDisplay takes its normal branch and
			// starts the countdown; the button group is then hidden again until the board has
			// re-entered.
			shouldReward = false;
			brandNewQuests = false;
			showSkip = Singleton<CollusionManager>.Instance.IsAdReady;
			QuestsManager.ResetQuests (false);
			RefreshQuestsDisplay ();
			MitabexHelper.SetVisibleAndInteractable (buttonGroup, false);
			x.Enter (this);
		};
		questBoardAnim.onEnterComplete += delegate(AnimateInterfaceElement x) {
			x.ResetOverrides ();
			MitabexHelper.SetVisibleAndInteractable (buttonGroup, true);
			buttonGroup.GetComponent<AnimateInterfaceElement> ().Enter (this);
			// Continue works only if the continue group was made visible by RefreshQuestsDisplay.
			continueAvailable = continueButtonGroup.alpha > 0;
		};
	}

	public void GetNewQuestsClicked ()
	{
		// Disabling the button stops repeated ad requests; it is re-enabled only if the ad does
		// not complete.
		newQuestsButton.interactable = false;
		GameAnalytics.NewDesignEvent ("ButtonClicked:Quests:GetNewQuestsNow:WatchAd");
		Yodo1Manager.Instance.AnalyticsEvent (AnalyticsType.EventAdClick, "quest");
		Singleton<CollusionManager>.Instance.ShowAd (delegate(bool completed) {
			if (completed) {
				GameAnalytics.NewDesignEvent ("WatchedAd:Quests");
				UpdateAllQuest ();
			} else {
				newQuestsButton.interactable = true;
				Singleton<InterfaceManager>.Instance.ShowNoticeDialog (Singleton<InterfaceManager>.Instance.GetLocalizedString ("video_unavailable_text"));
				Debug.LogWarning ("Not currently handling failed adverts quest watching!");
			}
			Yodo1Manager.Instance.AnalyticsEvent (completed ? AnalyticsType.EventAdFinish : AnalyticsType.EventAdFailed, "quest");
		});
	}

	/// <summary>
	/// Asks about quest notifications at most once, outside the tutorial, where the platform
	/// supports them and a new-quests time exists. Returning true means the dialog callbacks will
	/// navigate, so the caller must not navigate itself.
	/// </summary>
	private bool CheckNotificationDialog ()
	{
		if (TutorialManager.IsTutorialInProgress) {
			return false;
		}
		if (!Singleton<SaveManager>.Instance.AskedForNotifications && Singleton<CollusionManager>.Instance.NotificationSupport) {
			if (QuestsManager.NewQuestsTime.HasValue) {
				// Marked as asked and disabled before the dialog shows, so dismissing it leaves
				// notifications off; only the confirm path turns them back on and schedules them.
				Singleton<SaveManager>.Instance.AskedForNotifications = true;
				Singleton<SaveManager>.Instance.DisabledNotifications = true;
				Singleton<InterfaceManager>.Instance.ShowConfirmDialog (Singleton<InterfaceManager>.Instance.GetLocalizedString ("quest_notifications_title"),
					() => {
						Singleton<SaveManager>.Instance.DisabledNotifications = false;
						Singleton<InterfaceManager>.Instance.ScheduleQuestNotifications ();
						Singleton<InterfaceManager>.Instance.HideDialog (false);
						NextScreen ();
					}, Singleton<InterfaceManager>.Instance.GetLocalizedString ("quest_notifications_body"), cancelCallback: () => {
						Singleton<InterfaceManager>.Instance.HideDialog (false);
						NextScreen ();
					});
				return true;
			}
		}
		return false;
	}

	public void ContinueToStartOfRun ()
	{
		// Ignored while either button group is hidden or while animations have not yet set
		// continueAvailable.
		if (buttonGroup.alpha == 0 || continueButtonGroup.alpha == 0 || !continueAvailable) {
			return;
		}
		if (!CheckNotificationDialog ()) {
			NextScreen ();
		}
		// Runs whether or not the dialog was shown, so notifications follow the latest quest
		// state.
		Singleton<InterfaceManager>.Instance.ScheduleQuestNotifications ();
	}

	public void ContinueTutorialVendingMachine ()
	{
		Singleton<InterfaceManager>.Instance.TransitionToScreenType (InterfaceScreenType.PrizeMachine);
	}

	public void NextScreen ()
	{
		// A pending hero unlock takes precedence over the screen chosen in PrepareToEnter.
		if (unlockHero != null) {
			Singleton<InterfaceManager>.Instance.TransitionToCharacterUnlock (unlockHero.id, isNewHeroUnlock);
		} else {
			Singleton<InterfaceManager>.Instance.TransitionToScreenType (nextScreen);
		}
	}

	/// <summary>
	/// Awards keys for completed, unrewarded quests, filling keysImage from the owned count.
	/// ownedKeys is a local copy and does not change the saved count. With progress animation,
	/// panel i animates at i*0.25s and keys start after every panel has animated. For example, 2
	/// panels, 1 owned and 3 needed: keys land at 0.5s and 0.7s, and slots fill at 3, so the
	/// callback waits 0.9 + 1 = 1.9s.
	/// </summary>
	private void UpdateLevelKeys (bool animateProgress)
	{
		var ownedKeys = Singleton<SaveManager>.Instance.LevelKeys;
		var neededKeys = currentLevelData.NeedKeys;
		var needUpgrade = false;
		var timer = animateProgress ? questPanels.Count * 0.25f : 0;
		for (int i = 0; i < questPanels.Count; i++) {
			var panel = questPanels [i];
			var quest = panel.quest;
			if (animateProgress) {
				panel.AnimateProgress (i * 0.25f);
			}
			if (quest.completed && !quest.rewarded) {
				// Repeats while the quest still reports a positive keyReward, and stops once the
				// owned keys reach NeedKeys so leftover keys wait for the next level.
				while (!needUpgrade && quest.keyReward > 0) {
					panel.AnimateAndReward (timer, keysImage [ownedKeys]);
					timer += 0.2f;
					ownedKeys += 1;
					if (ownedKeys >= neededKeys) {
						needUpgrade = true;
					}
				}
			}
		}

		if (needUpgrade) {
			timer += 1;
		}
		// If the slots filled, the chest sequence takes over. Otherwise the pass ends: the
		// tutorial finishes after ArcherDied, then either the quests are replaced or the buttons
		// are revealed.
		CoAnimator.Callback (() => {
			if (needUpgrade) {
				RefreshLevel (true);
			} else {
				shouldReward = false;

				if (TutorialManager.IsTutorialInProgress) {
					if (TutorialManager.IsTutorialInProgress && TutorialManager.CurrentStage == TutorialStage.ArcherDied) {
						TutorialManager.FinishTutorial ();
					}
					if (brandNewQuests) {
						UpdateAllQuest ();
					} else {
						MitabexHelper.SetVisibleAndInteractable (buttonGroup, true);
						buttonGroup.GetComponent<AnimateInterfaceElement> ().Enter (this);
						continueAvailable = true;
					}
				} else if (brandNewQuests) {
					UpdateAllQuest ();
				} else {
					// Outside the tutorial the panels are rebuilt first; shouldReward is now
					// false, so the normal branch with the countdown runs.
					RefreshQuestsDisplay ();
					MitabexHelper.SetVisibleAndInteractable (buttonGroup, true);
					buttonGroup.GetComponent<AnimateInterfaceElement> ().Enter (this);
					continueAvailable = continueButtonGroup.alpha > 0;
				}
			}
		}, timer);
	}

	private void RefreshLevel (bool animate)
	{
		// With animate set and a level already paid out (Level below RewardedLevel), the chest
		// opening is skipped. Otherwise the small chest leaves and the large chest flies in, and
		// its open button appears after a second.
		if (animate) {
			chestLarge = ResourcesManager.InstantiatePoolable (chestPrefab);
			MitabexHelper.SetTriggerIfExists (chestLarge.animator, "idle");
			chestLargeContainer.AttachChild (chestLarge.transform, TransformUIScale.Large, true);
			chestLarge.transform.localRotation = new Quaternion (0, 180, 0, 0);
			chestLarge.transform.localScale = new Vector3 (2, 2, 2);

			if (currentLevelData.Level < Singleton<SaveManager>.Instance.RewardedLevel) {
				ShowNewLevel ();
			} else {
				chestSmallContainer.GetComponent<AnimateInterfaceElement> ().Exit (this);
				chestLargeContainer.gameObject.SetActive (true);
				MitabexHelper.SetVisibleAndInteractable (chestLargeGroup, true);
				MitabexHelper.ForEach (chestLargeGroup.GetComponentsInChildren<AnimateInterfaceElement> (), x => x.Enter (this));
				Singleton<InterfaceSoundsList>.Instance.chestFly.Play ();
				CoAnimator.Callback (() => {
					openChestButton.disabledAndHidden = false;
				}, 1);
			}

		} else {
			// Restores the colours of the previous dummy hero before dropping the reference.
			if (hero != null) {
				foreach (var x in hero.GetComponentsInChildren<MeshRenderer> ()) {
					x.material.color = Color.white;
				}
				hero = null;
			}

			openChestButton.disabledAndHidden = true;
			chestLargeContainer.gameObject.SetActive (false);
			MitabexHelper.SetVisibleAndInteractable (chestLargeGroup, false);
			currentLevelData = QuestsManager.GetQuestLevelData (Singleton<SaveManager>.Instance.Level);
			var ownedKeys = Singleton<SaveManager>.Instance.LevelKeys;
			level.UnlocalizedTitle = "Level " + currentLevelData.Level;
			title.LocalizationID = currentLevelData.LocalizationId;
			// For example, with NeedKeys 3 and 1 owned key, slots 0 to 2 are shown and only slot 0
			// is lit.
			for (int i = 0; i < keysContainer.Count; i++) {
				MitabexHelper.SetVisibleAndInteractable (keysContainer [i], i < currentLevelData.NeedKeys, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			}
			for (int i = 0; i < keysImage.Count; i++) {
				keysImage [i].color = i < ownedKeys ? Singleton<InterfaceManager>.Instance.lightColor : Color.black;
			}

			chestSmallContainer.gameObject.SetActive (false);
			MitabexHelper.SetVisibleAndInteractable (chestSmallGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			heroContainer.gameObject.SetActive (false);
			MitabexHelper.SetVisibleAndInteractable (heroGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			if (currentLevelData.RewardCoins > 0) {
				chestSmall = ResourcesManager.InstantiatePoolable (chestPrefab);
				MitabexHelper.SetTriggerIfExists (chestSmall.animator, "idle");
				chestSmallContainer.AttachChild (chestSmall.transform, TransformUIScale.Small, false, 180f);
				chestSmallContainer.gameObject.SetActive (true);
				chestSmallContainer.GetComponent<AnimateInterfaceElement> ().Enter (this);
				MitabexHelper.SetVisibleAndInteractable (chestSmallGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
				rewardCoins.UnlocalizedTitle = "x" + currentLevelData.RewardCoins;
			}

			// The reward hero is found by matching RewardHero against each player's
			// localizationID, and is shown blacked out as a non-playing dummy.
			var playerHero = ResourcesManager.GetAllPlayers ().Where (x => x.localizationID == currentLevelData.RewardHero).FirstOrDefault ();
			if (currentLevelData.RewardHero != string.Empty && playerHero != null) {
				hero = ResourcesManager.InstantiatePoolable (playerHero);
				foreach (var x in hero.GetComponentsInChildren<MeshRenderer> ()) {
					x.material.color = Color.black;
				}
				hero.isDummy = true;
				heroContainer.AttachChild (hero.transform, TransformUIScale.Small);
				heroContainer.gameObject.SetActive (true);
				MitabexHelper.SetVisibleAndInteractable (heroGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
				heroContainer.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Hides the chest and, if there is a reward hero, unlocks it in the save, records it for
	/// NextScreen and reveals it with a scale pulse, adding 1.5s to the delay. The level panel then
	/// exits after 0.5s, or after 2s when a hero was shown.
	/// </summary>
	private void ShowNewLevel ()
	{
		MitabexHelper.ForEach (chestLargeGroup.GetComponentsInChildren<AnimateInterfaceElement> (), x => x.Exit (this));
		var delay = 0.5f;
		if (hero != null) {
			switch (Singleton<SaveManager>.Instance.UnlockSpecificCharacter (hero.id).type) {
			case PlayerUnlockResultType.NewCharacterUnlocked:
				unlockHero = hero;
				isNewHeroUnlock = true;
				break;
			case PlayerUnlockResultType.OldCharacterUnlocked:
				unlockHero = hero;
				isNewHeroUnlock = false;
				break;
			}

			Singleton<InterfaceSoundsList>.Instance.levelUpUnlockHero.Play ();
			CoAnimator.SetCallbackAfter (CoAnimatorHelper.LerpLocalScaleTo (hero.transform, new Vector3 (2, 2, 2), 0.2f, delay, Ease.EaseInOutCubic, true), () => {
				foreach (var x in hero.GetComponentsInChildren<MeshRenderer> ()) {
					x.material.color = Color.white;
				}
				CoAnimatorHelper.LerpLocalScaleTo (hero.transform, Vector3.one, 0.2f, 0, Ease.EaseInOutCubic, true);
			});
			delay += 1.5f;
		}
		var ani = levelContainer.GetComponent<AnimateInterfaceElement> ();
		ani.overrideExitDelay = delay;
		ani.Exit (this);
		// After the exit, RefreshLevel(false) loads the next level and the panel re-enters. On
		// enter, UpdateLevelKeys(false) awards any keys left over without replaying progress.
		ani.onEnterComplete += delegate {
			UpdateLevelKeys (false);
			ani.ResetOverrides ();
		};
		ani.onExitComplete += delegate {
			RefreshLevel (false);
			ani.Enter (this);
		};
	}

	public void OpenChest ()
	{
		openChestButton.disabledAndHidden = true;
		// A level already paid out skips the coin burst and goes straight to the next level.
		if (currentLevelData.Level <= Singleton<SaveManager>.Instance.RewardedLevel) {
			ShowNewLevel ();
		} else {
			MitabexHelper.SetTriggerIfExists (chestLarge.animator, "interacted");
			Singleton<InterfaceSoundsList>.Instance.openChest.Play ();
			// Zeroing the rotation and disabling the rotation controller makes the chest face
			// forward for the opening.
			var rot = chestLargeContainer.RotationController.transform.localRotation;
			rot.eulerAngles = Vector3.zero;
			chestLargeContainer.RotationController.enabled = false;
			chestLargeContainer.RotationController.transform.localRotation = rot;
			Singleton<InterfaceManager>.Instance.SpawnAnimation (InterfaceSpawnActionType.Frenzy, InterfaceSpawnIconType.Coin, currentLevelData.RewardCoins, coinStartPos, null, null);
			Singleton<InterfaceManager>.Instance.DisplayCoinsForSeconds (3);
			CoAnimator.Callback (() => {
				ShowNewLevel ();
			}, 2f, true);
			// Coins are added and the level is recorded as rewarded, so opening again for the same
			// level takes the first branch.
			if (currentLevelData.Level > Singleton<SaveManager>.Instance.RewardedLevel) {
				Singleton<SaveManager>.Instance.AddCoins (currentLevelData.RewardCoins, CoinSourceReason.Quest);
				Singleton<SaveManager>.Instance.SetRewardedLevel (currentLevelData.Level);
			}
		}
	}

	public override void HandleEscape ()
	{
		// Escape acts like continue, but only once continuing is allowed. At the tutorial's
		// KnightDied stage it leads to the prize machine instead.
		if (continueAvailable) {
		
			if (TutorialManager.IsTutorialInProgress && TutorialManager.CurrentStage == TutorialStage.KnightDied) {
				ContinueTutorialVendingMachine ();
			} else {
				ContinueToStartOfRun ();
			}
		}
	}
}
