/*
 * Checks the rules beneath the options: how the language is chosen and looked up, nested dialogs,
 * how quality maps to resolution and frame rate, ambience muting, audio group playback and pitch
 * ratios, debug enum rows, and the tween animator. Most tests set values directly on the managers
 * instead of pressing through screens, then assert on the result.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the options, language and graphics rest on, and their error paths.
/// </summary>
public class OptionsRulesTests : GameTest
{
	[Fact]
	public void LanguageFollowsTheSystemUntilChosenAndMissingTextsShowTheirId()
	{
		// Set before Boot so the first language choice sees it; Chinese resolves to
		// ChineseSimplified.
		Application.systemLanguage = SystemLanguage.Chinese;
		Boot();
		InterfaceManager interfaceManager = InterfaceManager.Instance;
		Assert.Equal(SystemLanguage.ChineseSimplified, interfaceManager.CurrentLanguage);
		Assert.Equal("是", interfaceManager.GetLocalizedString("dialog_confirm"));
		// The second argument true returns the English text whatever the current language.
		Assert.Equal("Yes", interfaceManager.GetLocalizedString("dialog_confirm", true));
		// A missing id comes back wrapped in brackets instead of failing.
		Assert.Equal("[no_such_text]", interfaceManager.GetLocalizedString("no_such_text"));

		// A text puts its number where the string has 100, between its prefix and suffix.
		interfaceManager.CurrentLanguage = SystemLanguage.English;
		LootyText text = new GameObject("Countdown", typeof(RectTransform), typeof(LootyText)).GetComponent<LootyText>();
		text.LocalizationID = "quest_countdown";
		text.ReplaceNumber100 = "5m";
		text.Suffix = "!";
		Assert.Equal("New quests in 5m!", text.TextMesh.text);
		interfaceManager.CurrentLanguage = SystemLanguage.German;
		// Changing the current language updates a text that already exists.
		Assert.Equal("Neue Quests in 5m!", text.TextMesh.text);
		// A button given its text's id before it first shows takes it when it shows.
		GameObject buttonObject = new GameObject("Confirm", typeof(RectTransform));
		// The object is inactive before the button is added, so the id set while hidden is applied
		// on activation.
		buttonObject.SetActive(false);
		LootyButton button = buttonObject.AddComponent<LootyButton>();
		button.LocalizationID = "dialog_confirm";
		buttonObject.SetActive(true);
		Assert.Equal("Ja", button.LootyText.TextMesh.text);

		// With no supported system language and no choice, English.
		Application.systemLanguage = SystemLanguage.Dutch;
		// With no saved choice and an unsupported system language, the fallback is English.
		SaveManager.Instance.PreferredLanguage = null;
		Assert.Equal(SystemLanguage.English, interfaceManager.CurrentLanguage);
	}

	[Fact]
	public void ADialogThatAConfirmOpensKeepsItsOwnConfirm()
	{
		Boot();
		DialogOverlay dialog = Object.FindObjectOfType<DialogOverlay>();
		bool noticeConfirmed = false;
		// The confirm callback opens a notice on the same overlay, so the second press must reach
		// the notice's own confirm.
		InterfaceManager.Instance.ShowConfirmDialog("Watch a video?", () => InterfaceManager.Instance.ShowNoticeDialog("No video", () => noticeConfirmed = true));
		Press("confirmButton", dialog);
		Press("confirmButton", dialog);
		Assert.True(noticeConfirmed);
		AssertNoExceptions();
	}

	[Fact]
	public void ResolutionFollowsQualityButNeverBelowTheMinimumSide()
	{
		Boot();
		Frames(30);
		QualityManager quality = QualityManager.Instance;
		UnityEngine.Screen.SetResolution(960, 540, true);

		// Fast halves the screen, held at 360 on its short side: 480x270 becomes 640x360.
		quality.SetQualityLevel(LootyDungeon.QualityLevel.Fast);
		Frames(2);
		// Worked case: 960x540 halved is 480x270; the short side of 270 is raised to 360, scaling
		// by 4/3 to 640x360.
		Assert.Equal(new[] { 640, 360, 30 }, new[] { UnityEngine.Screen.width, UnityEngine.Screen.height, Application.targetFrameRate });
		// Extra brings back the full size at 60 frames a second.
		quality.SetQualityLevel(LootyDungeon.QualityLevel.Extra);
		Frames(2);
		Assert.Equal(new[] { 960, 540, 60 }, new[] { UnityEngine.Screen.width, UnityEngine.Screen.height, Application.targetFrameRate });

		// An unknown saved setting, and auto, both take the device's default.
		quality.LoadQualityLevel((QualityOptionSetting)9);
		Assert.Equal(LootyDungeon.QualityLevel.Normal, QualityManager.QualityLevel);
		// Fast is set first so that loading Unspecified can be seen to change it back to Normal.
		quality.SetQualityLevel(LootyDungeon.QualityLevel.Fast);
		quality.LoadQualityLevel(QualityOptionSetting.Unspecified);
		Assert.Equal(LootyDungeon.QualityLevel.Normal, QualityManager.QualityLevel);
		AssertNoExceptions();
	}

	[Fact]
	public void SoundsOffSilencesTheAmbienceAndItsLoopComesBackOnlyWithMusicAndSoundsOn()
	{
		Boot();
		AmbientEffectsManager.Instance.CurrentTheme.AmbienceLoop = new AudioClip { name = "Drips" };
		AudioSource ambience = GameHost.Get<List<AudioSource>>(SoundEffectManager.Instance.AmbienceGroup, "_sources")[0];
		AudioManager audio = AudioManager.Instance;

		audio.SetMutedByUser(true);
		Assert.False(ambience.isPlaying);
		// Turning off the user mute while ambience stays muted keeps the loop silent; it plays
		// only once both are off.
		audio.SetMutedAmbience(true);
		audio.SetMutedByUser(false);
		Assert.False(ambience.isPlaying);
		audio.SetMutedAmbience(false);
		Assert.True(ambience.isPlaying);
		Assert.Equal("Drips", ambience.clip.name);
		AssertNoExceptions();
	}

	[Fact]
	public void AnEffectPlaysOnceOnTheStoppedLoopsSourceTonesBelowTheClipAreInverseRatiosAndAVoiceListensOnlyWhileEnabled()
	{
		BootAfterTutorial();
		AudioSourceGroup group = SoundEffectManager.Instance.SFXMasterGroup;
		AudioSource first = GameHost.Get<List<AudioSource>>(group, "_sources")[0];
		group.PlayLoopedEffect(new AudioClip { name = "Wind" });
		// Passing null stops the loop, which frees the first source for the one-shot effect.
		group.PlayLoopedEffect(null);
		SoundEffectBase hit = new SoundEffectBase();
		GameHost.Set(hit, "_clip", new AudioClip { name = "Hit", length = 0.5f });
		group.PlayEffect(hit, 0);
		Assert.Equal("Hit", first.clip.name);
		Frames(30);
		// After the frames the half-second clip has ended and is not repeated.
		Assert.False(first.isPlaying);

		// One half tone and one whole tone down.
		Assert.Equal(0.944, NicePitcher.GetRandomHalfTonePitch(-1, 0), 3);
		Assert.Equal(0.891, NicePitcher.GetRandomWholeTonePitch(-1, 0), 3);

		// The pool disables a hero and enables it again; a destroyed voice hears nothing.
		VoiceSFXBehavior voice = Hero.gameObject.AddComponent<VoiceSFXBehavior>();
		Hero.gameObject.SetActive(false);
		Hero.gameObject.SetActive(true);
		// After a disable and enable the voice is registered exactly once, and destroying it
		// removes it.
		Assert.Single(PlayerManager.Instance.onPlayerCompletedRoom.GetInvocationList(), x => x.Target == (object)voice);
		Object.Destroy(voice);
		Frames(1);
		Assert.DoesNotContain(PlayerManager.Instance.onPlayerCompletedRoom.GetInvocationList(), x => x.Target == (object)voice);
		AssertNoExceptions();
	}

	[Fact]
	public void ADebugEnumRowsDropdownPositionIsTheMembersPlaceNotItsNumber()
	{
		GAErrorSeverity severity = GAErrorSeverity.Critical;
		DebugEnumElement<GAErrorSeverity> row = new DebugEnumElement<GAErrorSeverity>(() => severity, x => severity = x, "Severity");
		// GetCurrentValue is a position in GetNames, not the enum's numeric value; position 0 sets
		// the first member, Debug.
		Assert.Equal("Critical", row.GetNames()[row.GetCurrentValue()]);
		row.OnSetValue(0);
		Assert.Equal(GAErrorSeverity.Debug, severity);
	}

	[Fact]
	public void ATweenPastTheSkippedFrameRunsNoFasterAndAMovingTargetsPingpongSwingsBack()
	{
		// Over 200 tweens: the animator waits a frame partway through a pass.
		float[] progress = new float[202];
		for (int i = 0; i < progress.Length; i++)
		{
			int k = i;
			CoAnimator.Generic(x => progress[k] = x, 10f, 0f, Ease.Linear);
		}
		Frames(11);
		Assert.True(progress[0] > 0f);
		Assert.True(progress[201] <= progress[0], "the tween after the skip ran ahead");

		Vector3 position = new Vector3(1, 0, 0);
		CoAnimator.SetPingpong(CoAnimator.LerpNamed("pos", () => position, x => position = x, () => new Vector3(1, 10, 0), 1f, 0f, Ease.Linear), true);
		// The target stays at y 10, which is reached within 60 frames; pingpong then brings y back
		// below 5, and x never changes.
		Assert.True(GameHost.RunUntil(() => position.y == 10f, 60));
		Assert.True(GameHost.RunUntil(() => position.y < 5f, 30));
		Assert.Equal(1f, position.x);
		AssertNoExceptions();
	}
}
