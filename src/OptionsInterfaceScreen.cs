/*
 * Options menu screen. Each toggle method changes a setting in the manager that owns it, saves it
 * where needed, logs an analytics design event, and then calls Refresh. Refresh redraws every
 * button icon, label and visibility group from the managers' current state, not from stored
 * fields. The language label is also updated by the InterfaceManager language-change event.
 * Account actions run asynchronously behind a waiting indicator, which is switched off inside the
 * completion callback; Refresh then updates the login and sync buttons.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class OptionsInterfaceScreen : InterfaceScreen
{
	[Header("Language and Leaderboards")]
	[SerializeField] private LootyButton languageButton;
	
	[Header("Quality")]
	[SerializeField] private LootyButton qualityButton;
	[SerializeField] private Sprite qualityFast;
	[SerializeField] private Sprite qualityNormal;
	[SerializeField] private Sprite qualityExtra;

	[Header("Recording")]
	[SerializeField] private LootyButton recordingButton;
	[SerializeField] private LootyButton everyplayButton;
	[SerializeField] private Sprite recordingOn;
	[SerializeField] private Sprite recordingOff;
	[SerializeField] private CanvasGroup recordingGroup;

	[Header("Sounds")]
	[SerializeField] private LootyButton playSoundsButton;
	[SerializeField] private LootyButton playMusicButton;
	[SerializeField] private Sprite playSoundsOn;
	[SerializeField] private Sprite playSoundsOff;
	[SerializeField] private Sprite playMusicOn;
	[SerializeField] private Sprite playMusicOff;

	[Header("Social")]
	[SerializeField] private LootyButton loginButton;
	[SerializeField] private LootyButton syncButton;
	[SerializeField] private CanvasGroup loginGroup;
	[SerializeField] private CanvasGroup loginIntroGroup;

	protected override void Awake()
	{
		base.Awake();
		
		// Subscribed in Awake, so the label takes language changes even while the screen is
		// inactive; a button does not redraw while inactive, so Refresh sets it again on Enter.
		Singleton<InterfaceManager>.Instance.onLanguageChange += LanguageChanged;
	}

	private void LanguageChanged(SystemLanguage language)
	{
		languageButton.UnlocalizedTitle = Singleton<InterfaceManager>.Instance.LanguageNames[language];
	}

	public override void Enter ()
	{
		base.Enter();
		// Refresh follows base.Enter, so the icons match the current settings each time the screen
		// opens.
		Refresh();
	}

	private QualityOptionSetting GetActiveQualitySetting ()
	{
		// Outside play mode the button shows the Extra icon without reading save data.
		if (!Application.isPlaying) { return QualityOptionSetting.Extra; }

		var setting = Singleton<SaveManager>.Instance.optionSettings.quality;
		// If no quality has been saved (Unspecified), this falls back to the level QualityManager
		// is currently running, so the icon matches the applied quality before the player has
		// chosen one.
		return setting == QualityOptionSetting.Unspecified ? GetQualityOption(QualityManager.QualityLevel) : setting;
	}

	private QualityOptionSetting GetQualityOption (LootyDungeon.QualityLevel qualityLevel)
	{
		switch (qualityLevel) {
			case LootyDungeon.QualityLevel.Fast:
				return QualityOptionSetting.Fast;
			case LootyDungeon.QualityLevel.Normal:
				return QualityOptionSetting.Normal;
			case LootyDungeon.QualityLevel.Extra:
				return QualityOptionSetting.Extra;
			default:
				// Any other level is logged as an error and shown as Normal, so the quality button
				// still gets an icon.
				Debug.LogError("Unknown QualityLevel " + qualityLevel + ", could not convert into QualityOptionSetting. Defaulting to Normal.");
				return QualityOptionSetting.Normal;
		}
	}

	private void Refresh ()
	{
		LanguageChanged(Singleton<InterfaceManager>.Instance.CurrentLanguage);
		// An Unspecified save never reaches this switch, because GetActiveQualitySetting converts
		// it first.
		switch (GetActiveQualitySetting()) {
			case QualityOptionSetting.Fast:
				qualityButton.IconSprite = qualityFast;
				break;
			case QualityOptionSetting.Normal:
				qualityButton.IconSprite = qualityNormal;
				break;
			case QualityOptionSetting.Extra:
				qualityButton.IconSprite = qualityExtra;
				break;
		}

		recordingButton.IconSprite = RecordingManager.EnabledRecording ? recordingOn : recordingOff;
		playSoundsButton.IconSprite = Singleton<AudioManager>.Instance.MutedByUser ? playSoundsOff : playSoundsOn;
		// The music icon shows off when the user has muted either all sounds or only ambience.
		// While all sounds are muted the music button is not interactable, so music can be toggled
		// only while sounds are on.
		playMusicButton.IconSprite = Singleton<AudioManager>.Instance.MutedByUser || Singleton<AudioManager>.Instance.MutedAmbience ? playMusicOff : playMusicOn;
		playMusicButton.interactable = !Singleton<AudioManager>.Instance.MutedByUser;
		
		everyplayButton.disabledAndHidden = true;
		
		// The recording and login groups are shown only when the platform reports support for
		// them.
		MitabexHelper.SetVisibleAndInteractable(recordingGroup, Singleton<CollusionManager>.Instance.RecordingSupport, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		MitabexHelper.SetVisibleAndInteractable(loginGroup, Yodo1Manager.Instance.GooglePlayServiceSupport, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		
		if (Yodo1Manager.Instance.UserIsSignedIn ()) {
			loginButton.LootyText.LocalizationID = "google_logout_button";
		}
		else {
			loginButton.LootyText.LocalizationID = "google_login_button";	
		}
		
		// The sync button appears only when cloud saves are supported and the user is signed in.
		if (Yodo1Manager.Instance.SaveGameToCloudSupport) {
			syncButton.disabledAndHidden = !Yodo1Manager.Instance.UserIsSignedIn ();
		} else {
			syncButton.disabledAndHidden = true;
		}
		
		// The login intro is shown only to users who are signed out.
		MitabexHelper.SetVisibleAndInteractable(loginIntroGroup, !Yodo1Manager.Instance.UserIsSignedIn (), MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
	}
	
	public void RestorePurchases ()
	{
		GameAnalytics.NewDesignEvent("ButtonClicked:Options:RestorePurchases");
		Singleton<CollusionManager>.Instance.RestorePurchases();
	}

	public void OpenLeaderboards ()
	{
		GameAnalytics.NewDesignEvent("ButtonClicked:Options:Leaderboards");
		Singleton<CollusionManager>.Instance.ShowLeaderboards(null);
	}

	public void OpenEveryplay ()
	{
		GameAnalytics.NewDesignEvent("ButtonClicked:Options:Everyplay");
		RecordingManager.OpenRecordingSocialNetwork();
	}


	public void ToggleQuality ()
	{
		// Each press moves one step through the cycle Fast, Normal, Extra and back to Fast,
		// applying the level in QualityManager and saving the choice. For example, with an
		// Unspecified save on a device running Normal, the first press sets Extra.
		switch (GetActiveQualitySetting()) {
			case QualityOptionSetting.Fast:
				GameAnalytics.NewDesignEvent("ButtonClicked:Options:SetQuality:Normal");
				Singleton<QualityManager>.Instance.SetQualityLevel(LootyDungeon.QualityLevel.Normal);
				Singleton<SaveManager>.Instance.SetQualitySetting(QualityOptionSetting.Normal);
				break;
			case QualityOptionSetting.Normal:
				GameAnalytics.NewDesignEvent("ButtonClicked:Options:SetQuality:Extra");
				Singleton<QualityManager>.Instance.SetQualityLevel(LootyDungeon.QualityLevel.Extra);
				Singleton<SaveManager>.Instance.SetQualitySetting(QualityOptionSetting.Extra);
				break;
			case QualityOptionSetting.Extra:
				GameAnalytics.NewDesignEvent("ButtonClicked:Options:SetQuality:Fast");
				Singleton<QualityManager>.Instance.SetQualityLevel(LootyDungeon.QualityLevel.Fast);
				Singleton<SaveManager>.Instance.SetQualitySetting(QualityOptionSetting.Fast);
				break;
		}

		Refresh();
	}

	public void ToggleRecording ()
	{
		// The analytics event is logged after the change, so it records the new state.
		RecordingManager.SetShouldRecordScreen(!RecordingManager.EnabledRecording);
		GameAnalytics.NewDesignEvent("ButtonClicked:Options:SetRecording:" + RecordingManager.EnabledRecording);

		Refresh();
	}

	public void ToggleMuteSounds ()
	{
		// The new mute state is read back from AudioManager and copied into the saved options
		// before ResaveOptions writes them.
		Singleton<AudioManager>.Instance.SetMutedByUser(!Singleton<AudioManager>.Instance.MutedByUser);
		Singleton<SaveManager>.Instance.optionSettings.mutedSounds = Singleton<AudioManager>.Instance.MutedByUser;
		Singleton<SaveManager>.Instance.ResaveOptions();
		GameAnalytics.NewDesignEvent("ButtonClicked:Options:SetMuted:" + Singleton<AudioManager>.Instance.MutedByUser);

		Refresh();
	}

	public void ToggleMuteMusic ()
	{
		// Toggles ambience only, and the saved mutedMusic flag is set to match.
		Singleton<AudioManager>.Instance.SetMutedAmbience(!Singleton<AudioManager>.Instance.MutedAmbience);
		Singleton<SaveManager>.Instance.optionSettings.mutedMusic = Singleton<AudioManager>.Instance.MutedAmbience;
		Singleton<SaveManager>.Instance.ResaveOptions();
		GameAnalytics.NewDesignEvent("ButtonClicked:Options:SetMusicMuted:" + Singleton<AudioManager>.Instance.MutedAmbience);

		Refresh();
	}

	public void ToggleCheat ()
	{
		Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.Cheat);
	}

	public void CloseButtonClicked ()
	{
		Singleton<InterfaceManager>.Instance.TransitionBackToPreviousScreen();
	}

	public void CreditsButtonClicked ()
	{
		Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.Credits);
		
		
		// yodo1
		Yodo1Manager.Instance.DebugPoint("CreditsButtonClicked");
	}

	public void UserLoginOrLogout ()
	{
		// A signed-in user gets a confirm dialog first. On confirm, data is synced and then the
		// user is logged out. The waiting indicator is turned off and the screen refreshed only
		// when the logout callback runs.
		if (Yodo1Manager.Instance.UserIsSignedIn ()) {
			Singleton<InterfaceManager>.Instance.ShowConfirmDialog(Singleton<InterfaceManager>.Instance.GetLocalizedString("google_logout_text"),
				()=> {
					Singleton<InterfaceManager>.Instance.ShowWaiting(true, 30);
					
					// Logout goes ahead whether or not the sync succeeded; the result is only
					// logged.
					Singleton<SaveManager>.Instance.SyncData((bool success) => {
						Debug.Log("Data sync " + (success ? "success" : "failed"));
						
						Yodo1Manager.Instance.UserLogout ((bool isSignedIn, bool isCancel) => {
							Refresh ();
							Singleton<InterfaceManager>.Instance.ShowWaiting(false, 30);
						});
					}, true, false);
					
					// HideDialog runs right after SyncData is called, not inside its callback.
					Singleton<InterfaceManager>.Instance.HideDialog();
				}, null, Singleton<InterfaceManager>.Instance.GetLocalizedString("google_logout_button"), 
					Singleton<InterfaceManager>.Instance.GetLocalizedString("google_cancel_button"), null);
		} else {
			Singleton<InterfaceManager>.Instance.ShowWaiting(true, 30);
			Yodo1Manager.Instance.UserLogin ((isSignedIn, isCancel) => {
				// A toast appears only for a real failure; a cancelled sign-in just refreshes the
				// screen.
				if (!isSignedIn && !isCancel) {
					Yodo1Manager.Instance.ShowToast (Singleton<InterfaceManager>.Instance.GetLocalizedString ("google_login_failure"));	
				}
				
				Refresh ();
				Singleton<InterfaceManager>.Instance.ShowWaiting(false, 30);
			});
		}
	}

	public void UserSyncData ()
	{
		Singleton<InterfaceManager>.Instance.ShowConfirmDialog(Singleton<InterfaceManager>.Instance.GetLocalizedString("sync_confirm_text"),
			()=> {
				Singleton<InterfaceManager>.Instance.ShowWaiting(true, 30);
				
				// Unlike the logout path, the sync result here is shown to the user as a toast.
				Singleton<SaveManager>.Instance.SyncData((bool success) => {
					if (success) Yodo1Manager.Instance.ShowToast (Singleton<InterfaceManager>.Instance.GetLocalizedString ("sync_complete_text"));
					else Yodo1Manager.Instance.ShowToast (Singleton<InterfaceManager>.Instance.GetLocalizedString ("sync_failure_text"));
					
					Singleton<InterfaceManager>.Instance.ShowWaiting(false, 30);
				}, true, true);				
				
				Singleton<InterfaceManager>.Instance.HideDialog();
			}, null, null, null, null);
	}

	public void ShowHelp ()
	{
		Singleton<InterfaceManager>.Instance.TransitionToTip("help_button", "help_content");
	}
	
	public override void HandleEscape()
	{
		// Escape acts like the close button and returns to the previous screen.
		CloseButtonClicked();
	}
}
