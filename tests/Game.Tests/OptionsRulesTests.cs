using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the options, language and graphics jobs rest on, and their error paths.
/// </summary>
public class OptionsRulesTests : GameTest
{
	[Fact]
	public void LanguageFollowsTheSystemUntilChosenAndMissingTextsShowTheirId()
	{
		Application.systemLanguage = SystemLanguage.Chinese;
		Boot();
		InterfaceManager interfaceManager = InterfaceManager.Instance;
		Assert.Equal(SystemLanguage.ChineseSimplified, interfaceManager.CurrentLanguage);
		Assert.Equal("是", interfaceManager.GetLocalizedString("dialog_confirm"));
		Assert.Equal("Yes", interfaceManager.GetLocalizedString("dialog_confirm", true));
		Assert.Equal("[no_such_text]", interfaceManager.GetLocalizedString("no_such_text"));

		// A text puts its number where the string has 100, between its prefix and suffix.
		interfaceManager.CurrentLanguage = SystemLanguage.English;
		LootyText text = new GameObject("Countdown", typeof(RectTransform), typeof(LootyText)).GetComponent<LootyText>();
		text.LocalizationID = "quest_countdown";
		text.ReplaceNumber100 = "5m";
		text.Suffix = "!";
		Assert.Equal("New quests in 5m!", text.TextMesh.text);
		interfaceManager.CurrentLanguage = SystemLanguage.German;
		Assert.Equal("Neue Quests in 5m!", text.TextMesh.text);
		// A button given its text's id before it first shows takes it when it shows.
		GameObject buttonObject = new GameObject("Confirm", typeof(RectTransform));
		buttonObject.SetActive(false);
		LootyButton button = buttonObject.AddComponent<LootyButton>();
		button.LocalizationID = "dialog_confirm";
		buttonObject.SetActive(true);
		Assert.Equal("Ja", button.LootyText.TextMesh.text);

		// With no supported system language and no choice, English.
		Application.systemLanguage = SystemLanguage.Dutch;
		SaveManager.Instance.PreferredLanguage = null;
		Assert.Equal(SystemLanguage.English, interfaceManager.CurrentLanguage);
	}

	[Fact]
	public void ADialogThatAConfirmOpensKeepsItsOwnConfirm()
	{
		Boot();
		DialogOverlay dialog = Object.FindObjectOfType<DialogOverlay>();
		bool noticeConfirmed = false;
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
		Assert.Equal(new[] { 640, 360, 30 }, new[] { UnityEngine.Screen.width, UnityEngine.Screen.height, Application.targetFrameRate });
		// Extra brings back the full size at 60 frames a second.
		quality.SetQualityLevel(LootyDungeon.QualityLevel.Extra);
		Frames(2);
		Assert.Equal(new[] { 960, 540, 60 }, new[] { UnityEngine.Screen.width, UnityEngine.Screen.height, Application.targetFrameRate });

		// An unknown saved setting, and auto, both take the device's default.
		quality.LoadQualityLevel((QualityOptionSetting)9);
		Assert.Equal(LootyDungeon.QualityLevel.Normal, QualityManager.QualityLevel);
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
		audio.SetMutedAmbience(true);
		audio.SetMutedByUser(false);
		Assert.False(ambience.isPlaying);
		audio.SetMutedAmbience(false);
		Assert.True(ambience.isPlaying);
		Assert.Equal("Drips", ambience.clip.name);
		AssertNoExceptions();
	}
}
