/*
 * Drives the game through its options, language, cheats and share screens and checks what each
 * press leaves behind: button icons, recorded analytics events, request and toast lists, quality
 * settings, and what a reboot loads again. BootTo is the shared entry point. It boots past the
 * tutorial, clears every recorded list so that each test's assertions see only its own entries,
 * then presses through to the wanted screen. Any finds a component even when its object is
 * inactive, so screens can be read before or after they show. The last test loads the separate
 * sample scene instead of the game.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Options, language, cheats and debug UI, analytics, sharing and recording,
/// graphics settings, the SDK sample panel.
/// </summary>
public class OptionsJobsTests : GameTest
{
	/// <summary>The first part of that kind in the interface, shown or not.</summary>
	static T Any<T>() where T : Component
	{
		// Passing true includes inactive objects, so a hidden screen is still found; First throws
		// if the interface holds none of that type.
		return InterfaceManager.Instance.GetComponentsInChildren<T>(true).First();
	}

	/// <summary>Boots a save past its tutorial and presses on from the start screen to the options (and the languages).</summary>
	void BootTo(InterfaceScreenType type)
	{
		BootAfterTutorial();
		// Whole-sequence checks such as the one in the analytics test depend on this clearing,
		// since booting itself adds entries to these lists.
		GameAnalytics.events.Clear();
		Yodo1Manager.analytics.Clear();
		Yodo1Manager.requests.Clear();
		Yodo1Manager.toasts.Clear();
		// StartOfRun is where booting lands, so no press is needed for it; every other type goes
		// through the options screen.
		if (type != InterfaceScreenType.StartOfRun)
		{
			Assert.False(GameHost.Get<LootyButton>(InterfaceManager.Instance, "optionsButton").disabledAndHidden);
			Press("optionsButton", InterfaceManager.Instance);
			WaitForScreen(InterfaceScreenType.Options);
		}
		// The language screen opens only from the options screen, so this step must follow the one
		// above.
		if (type == InterfaceScreenType.LanguageSelect)
		{
			Press("languageButton");
			WaitForScreen(type);
		}
		Assert.Equal(type, Screen);
	}

	[Fact]
	public void OptionsSetQualityMutesRecordingSignInRestoreHelpAndCreditsThenLeadBackToTheStart()
	{
		BootTo(InterfaceScreenType.Options);
		OptionsInterfaceScreen options = Any<OptionsInterfaceScreen>();

		// From the booted setting one press moves quality to Extra (a second would give Fast, as
		// the analytics test shows), and the button icon follows.
		Press("qualityButton");
		Assert.Same(GameHost.Get<Sprite>(options, "qualityExtra"), GameHost.Get<LootyButton>(options, "qualityButton").IconSprite);
		Press("playMusicButton");
		Press("playSoundsButton");
		Assert.Same(GameHost.Get<Sprite>(options, "playSoundsOff"), GameHost.Get<LootyButton>(options, "playSoundsButton").IconSprite);
		Assert.Same(GameHost.Get<Sprite>(options, "playMusicOff"), GameHost.Get<LootyButton>(options, "playMusicButton").IconSprite);
		// With sounds off the music button stops being interactable, which is why music is pressed
		// before sounds.
		Assert.False(GameHost.Get<LootyButton>(options, "playMusicButton").interactable);

		// This machine cannot record: the recording row is hidden, its button showing the setting. Sign-in is refused by the stand-in.
		Assert.False(Pressable("recordingGroup/recordingButton"));
		// Called directly because its button cannot be pressed here; the toggle opens a dialog,
		// cancelled below, and the icon stays on recordingOff.
		options.ToggleRecording();
		Assert.Same(GameHost.Get<Sprite>(options, "recordingOff"), GameHost.Get<LootyButton>(options, "recordingButton").IconSprite);
		Press("cancelButton", Object.FindObjectOfType<DialogOverlay>());
		Press("loginGroup/loginButton");
		// Two frames give the refused sign-in time to post its toast; the button label stays on
		// its signed-out text.
		Frames(2);
		Assert.Equal(new[] { "Sign-in failed." }, Yodo1Manager.toasts);
		Assert.Equal("Sign in", GameHost.Get<LootyButton>(options, "loginButton").LootyText.TextMesh.text);

		Press("Restore Button");
		Assert.Contains("RestorePurchases none", Yodo1Manager.requests);

		// Help and the credits each lead back to the options, and the options back to the start screen.
		Press("Help Button");
		WaitForScreen(InterfaceScreenType.GameTip);
		Assert.Equal("Help", GameHost.Get<LootyText>(Any<TipInterfaceScreen>(), "title").TextMesh.text);
		// The back button belongs to the interface manager, not to the tip screen.
		Press("backButton", InterfaceManager.Instance);
		WaitForScreen(InterfaceScreenType.Options);
		Press("Credits Button");
		WaitForScreen(InterfaceScreenType.Credits);
		Press("Close Button");
		WaitForScreen(InterfaceScreenType.Options);
		// A second Close, now on the options screen, goes back to the start screen.
		Press("Close Button");
		WaitForScreen(InterfaceScreenType.StartOfRun);
		AssertNoExceptions();

		// The choices are in the save: the next start loads them.
		Reboot();
		// Ten frames let the rebooted save load before its quality and mute flags are read.
		Frames(10);
		Assert.Equal(LootyDungeon.QualityLevel.Extra, QualityManager.QualityLevel);
		Assert.True(AudioManager.Instance.MutedByUser);
		Assert.True(AudioManager.Instance.MutedAmbience);
	}

	[Fact]
	public void ChosenLanguageShowsItsTextsAndIsKept()
	{
		BootTo(InterfaceScreenType.LanguageSelect);
		LanguageSelectInterfaceScreen screen = Any<LanguageSelectInterfaceScreen>();
		TogglableLootyButton[] buttons = screen.GetComponentsInChildren<TogglableLootyButton>();
		// There are twelve language buttons; the five frames below let the container mark English
		// as selected before it is read.
		Assert.Equal(12, buttons.Length);
		Frames(5);
		TogglableLootyButtonContainer container = GameHost.Get<TogglableLootyButtonContainer>(screen, "buttonContainer");
		Assert.Equal("English button", container.selectedButton.name);

		// Invokes the click directly, which sets the current language, moves the selection and
		// logs a design event with the language name.
		buttons.Single(x => x.name == "French button").onClick.Invoke();
		Assert.Equal(SystemLanguage.French, InterfaceManager.Instance.CurrentLanguage);
		Assert.Equal("French button", container.selectedButton.name);
		Assert.Contains("Design ButtonClicked:Languages:French", GameAnalytics.events);
		Press("Close Button");
		WaitForScreen(InterfaceScreenType.Options);
		// The language button is labelled with the chosen language's own name.
		Assert.Equal("Français", GameHost.Get<LootyButton>(Any<OptionsInterfaceScreen>(), "languageButton").LootyText.TextMesh.text);
		Press("Help Button");
		Frames(30);
		Assert.Equal("Aide", GameHost.Get<LootyText>(Any<TipInterfaceScreen>(), "title").TextMesh.text);

		Reboot();
		Frames(10);
		Assert.Equal(SystemLanguage.French, InterfaceManager.Instance.CurrentLanguage);
		// After the reboot, lookups already use the saved French texts.
		Assert.Equal("Oui", InterfaceManager.Instance.GetLocalizedString("dialog_confirm"));
		AssertNoExceptions();
	}

	[Fact]
	public void ProductionFlagsLeaveCheatsInertAndRemoveTheDebugPanel()
	{
		// No button of the options leads to the cheats in this build; the screen is still there.
		BootTo(InterfaceScreenType.Options);
		// Matching "heat" catches both "Cheat" and "cheat" in button names.
		Assert.Empty(Any<OptionsInterfaceScreen>().GetComponentsInChildren<LootyButton>(true).Where(x => x.name.Contains("heat")));
		// Opens the cheats screen without a button; while it is open the game is paused at time
		// scale 0, and closing it restores 1.
		Any<OptionsInterfaceScreen>().ToggleCheat();
		Frames(30);
		CheatsInterfaceScreen cheats = Any<CheatsInterfaceScreen>();
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new[] { "DataModify", "Game", "Room", "Quest", "AD&Store", "Others" }, GameHost.Get<Transform>(cheats, "tabContainer").GetChildren().Select(x => x.name));

		// A switch does not turn on: cheats are off in this build.
		GameHost.Get<Transform>(cheats, "tabContainer").Find("Game").GetComponent<LootyButton>().onClick.Invoke();
		// A tab fills buttonContainer only after a frame, so its buttons are searched for
		// afterwards.
		Frames(1);
		LootyButton noDamage = GameHost.Get<Transform>(cheats, "buttonContainer").Find("NoDamage").GetComponent<LootyButton>();
		noDamage.onClick.Invoke();
		// The switch stays off and its icon stays on the unselected sprite.
		Assert.False(CheatsManager.GetSwitch(CheatSwitchType.NoDamage));
		Assert.Same(GameHost.Get<Sprite>(cheats, "unselectedSprite"), noDamage.IconSprite);
		GameHost.Get<Transform>(cheats, "tabContainer").Find("DataModify").GetComponent<LootyButton>().onClick.Invoke();
		Frames(1);
		GameHost.Get<Transform>(cheats, "buttonContainer").Find("AddDifficulty").GetComponent<LootyButton>().onClick.Invoke();
		// AddDifficulty still toasts the difficulty, which stays at 0.
		Assert.Equal("Current Difficulty : 0", Yodo1Manager.toasts.Last());
		cheats.CloseButtonClicked();
		Frames(30);
		Assert.Equal(InterfaceScreenType.Options, Screen);
		Assert.Equal(1f, Time.timeScale);

		// The debug panel removes itself, and nothing registers on it.
		GameObject panel = new GameObject("Debug UI", typeof(CanvasGroup), typeof(DebugUI));
		Frames(1);
		Assert.True(panel == null);
		Assert.Null(DebugUI.instance);
		// With no panel present, registering a call returns null.
		Assert.Null(RecordingManager.Instance.GetComponent<DebugUIComponent>().AddMethodCall(() => { }, "Nothing"));
		AssertNoExceptions();
	}

	[Fact]
	public void AnalyticsEventsCarryTheValuesTheCodeComputed()
	{
		BootTo(InterfaceScreenType.Options);
		Press("qualityButton");
		Press("qualityButton");
		Press("playSoundsButton");
		// Two quality presses cycle Extra then Fast, and the sound press logs SetMuted:True, in
		// that order.
		Assert.Equal(new[] { "Design ButtonClicked:Options:SetQuality:Extra", "Design ButtonClicked:Options:SetQuality:Fast", "Design ButtonClicked:Options:SetMuted:True" }, GameAnalytics.events);

		Press("Close Button");
		WaitForScreen(InterfaceScreenType.StartOfRun);
		Press("Prize Machine Button");
		Frames(30);
		// Opening the prize machine from the start screen sends the gacha entry event.
		Assert.Contains("Event EventGachaInto start", Yodo1Manager.analytics);
		AssertNoExceptions();
	}

	[Fact]
	public void DeathSnapshotIsSharedWithItsScoreAndRecordingIsUnsupported()
	{
		BootTo(InterfaceScreenType.StartOfRun);
		Player hero = PlayerManager.Instance.CurrentPlayer;
		InterfaceManager.Instance.CaptureSnapshotOfHeroDeath(hero, false);
		// Ten frames let the death snapshot become the Death share texture that the overlay shows.
		Frames(10);
		Assert.NotNull(CollusionManager.Instance.GetShareTexture(ShareTextureType.Death));

		InterfaceManager.Instance.OpenShareDeathOverlay();
		ShareOverlay overlay = Any<ShareOverlay>();
		Assert.True(overlay.IsActive);
		Assert.NotNull(GameHost.Get<Image>(overlay, "snapshotImage").sprite);
		Press("deathGroup/Share Button", overlay);
		// The share request carries the player's total score for all types and is sent with the
		// image.
		Assert.Contains("Share I scored " + PlayerManager.Instance.GetTotalScoreForAllTypes() + " points in the dungeon! with image", Yodo1Manager.requests);

		// Recording cannot start here, so the options screen hides the recording group at alpha 0.
		Assert.False(RecordingManager.StartRecording(true));
		Assert.False(RecordingManager.IsRecordingInProgess);
		Press("optionsButton", InterfaceManager.Instance);
		Frames(30);
		Assert.Equal(0f, GameHost.Get<CanvasGroup>(Any<OptionsInterfaceScreen>(), "recordingGroup").alpha);
		AssertNoExceptions();
	}

	[Fact]
	public void QualityLevelSetsShadowsMaterialsFrameRateAndResolution()
	{
		BootTo(InterfaceScreenType.Options);
		MaterialManager materials = QualityManager.Instance.GetComponent<MaterialManager>();
		Material material = materials.Materials[0].GetMaterial();
		// A known 1280x720 screen makes the halving at Fast checkable: 640x360.
		UnityEngine.Screen.SetResolution(1280, 720, true);

		// Extra -> Fast, as the options button cycles.
		Press("qualityButton");
		Press("qualityButton");
		Frames(2);
		Assert.Equal((int)LootyDungeon.QualityLevel.Fast, QualitySettings.GetQualityLevel());
		Assert.Equal(ShadowMode.Off, ShadowManager.Instance.Mode);
		Assert.False(FS_ShadowManager.Manager().Enabled);
		Assert.Equal("Fast", material.shader.name);
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(640, UnityEngine.Screen.width);
		Assert.Equal(360, UnityEngine.Screen.height);

		// A third press reaches Normal: shadows at Fast, the Normal shader and full width again.
		Press("qualityButton");
		Frames(2);
		Assert.Equal(ShadowMode.Fast, ShadowManager.Instance.Mode);
		Assert.Equal("Normal", material.shader.name);
		Assert.Equal(1280, UnityEngine.Screen.width);
		AssertNoExceptions();
	}

	[Fact]
	public void SamplePanelButtonsReachThePublisherStandIn()
	{
		// Loads the sample scene instead of the game; the buttons are siblings of the demo under
		// its parent.
		GameHost.Start(dataPath, "Yodo1SampleDemo");
		Frames(1);
		Yodo1SampleDemo demo = Object.FindObjectOfType<Yodo1SampleDemo>();
		GameHost.Get<InputField>(demo, "purchaseID").text = "hero_pack";
		GameHost.Get<Dropdown>(demo, "analyticsDropdown").value = (int)AnalyticsType.EventAdClick;
		foreach (string button in new[] { "ShowVideoButton", "UserLoginButton", "PurchaseButton", "AnalyticsEvent" })
		{
			demo.transform.parent.Find(button).GetComponent<Button>().onClick.Invoke();
		}
		Assert.Equal(new[] { "ShowVideoAd not ready", "UserLogin refused", "Purchase hero_pack unpaid" }, Yodo1Manager.requests);
		Assert.Equal(new[] { "Event EventAdClick" }, Yodo1Manager.analytics);
		// The log lists every step and its result in press order, each tagged with the demo's
		// name.
		Assert.Equal("Debug Log:\n[Yodo1SampleDemo] Show Video\n[Yodo1SampleDemo] video failed\n[Yodo1SampleDemo] User Login\n[Yodo1SampleDemo] User Login failure\n[Yodo1SampleDemo] purchaseId==hero_pack\n[Yodo1SampleDemo] AnalyticsEvent\n[Yodo1SampleDemo] AnalyticsEvent:EventAdClick", GameHost.Get<Text>(demo, "logText").text);
		AssertNoExceptions();
	}
}
