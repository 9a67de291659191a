/*
 * Wraps screen recording behind static calls that route to one of two backends: ReplayKit when the
 * static debug flag is set, Everyplay otherwise. Every call is gated by CanRecord, and the start,
 * pause, finish and thumbnail calls are also gated by EnabledRecording, which LoadSettings fills
 * from saved options. Start subscribes to Everyplay's ready event and adds a debug UI toggle for
 * the flag. StartRecording on the Everyplay path only proceeds once that event has reported ready.
 */
using AOT;
using System;
using UnityEngine;

public class RecordingManager : Singleton<RecordingManager> {
	public static bool EnabledRecording { get; private set; }
	/// <summary>
	/// The answer depends on which backend debug_mode currently selects, so toggling the flag
	/// changes it immediately.
	/// </summary>
	public static bool CanRecord { get {
			if(debug_mode) {
				return ISN_ReplayKit.Instance.IsAvailable;
			} else {
				return Everyplay.IsSupported() && Everyplay.IsRecordingSupported();
			}
		}
	}
	public static bool IsRecordingInProgess { get {
			if(debug_mode) {
				return ISN_ReplayKit.Instance.IsRecording;
			} else {
				// A paused Everyplay recording still counts as in progress, which lets
				// StartRecording resume it instead of starting over.
				return Everyplay.IsRecording() || Everyplay.IsPaused();
			}
		}
	}

	public static bool IsFaceCamRecordingSupported { get { return Everyplay.FaceCamIsVideoRecordingSupported(); } }
	public static bool IsMicrophoneRecordingSupported { get { return Everyplay.FaceCamIsAudioRecordingSupported(); } }

	static bool debug_mode = false;
	DebugUIElement toggleDebugMode;

	static bool everyplayReady = false;

	/// <summary>
	/// Attempts to start recording (either with Everyplay or ReplayKit).
	/// If recording is already in progress, it is either discarded before a new one starts, or
	/// resumed in place of a new one.
	/// </summary>
	/// <param name="discardPreviousRecording">Whether to discard previous recording or not</param>
	public static bool StartRecording(bool discardPreviousRecording) {
		if(CanRecord && EnabledRecording) {
			if(IsRecordingInProgess) {
				// With discard false, the existing recording is resumed through
				// SetRecordingPaused(false) and true is returned. Under ReplayKit that resume does
				// nothing.
				if(discardPreviousRecording) {
					FinishRecording();
				} else {
					SetRecordingPaused(false);
					return true;
				}
			}

			if(debug_mode) {
				Debug.Log("Debug recording with ReplayKit.");
				ISN_ReplayKit.Instance.StartRecording(false);
			} else {
				if(everyplayReady) {
					// The Everyplay start is deferred to the end of the frame, so true is returned
					// before recording has actually begun.
					CoAnimator.CallbackAtEndOfFrame(() => {
						Debug.Log("Started recording with Everyplay");
						Everyplay.StartRecording();
					}, null);
					return true;
				} else {
					Debug.LogWarning("Tried starting Everyplay recording, but it wasn't ready!");
				}
			}
		}
		// Reached when recording is unavailable or disabled, when Everyplay isn't ready, and also
		// after the ReplayKit branch starts recording.
		return false;
	}

	/// <summary>
	/// Toggles recording pause (Everyplay). If using ReplayKit, pausing stops the recording and resuming has no effect.
	/// </summary>
	/// <param name="setPaused">Whether to set recording paused or not (if disabled any paused recording is resumed)</param>
	public static void SetRecordingPaused(bool setPaused) {
		if (CanRecord && IsRecordingInProgess && EnabledRecording) {
			if(debug_mode) {
				// ReplayKit has no pause here, so a pause request stops the recording outright.
				if(setPaused) {
					ISN_ReplayKit.Instance.StopRecording();
				}
			} else {
				if(setPaused) {
					Everyplay.PauseRecording();
				} else {
					Everyplay.ResumeRecording();
				}
			}
		}
	}

	/// <summary>
	/// Finishes (or discards) recording.
	/// </summary>
	public static void FinishRecording() {
		if (CanRecord && IsRecordingInProgess && EnabledRecording) {
			if(debug_mode) {
				ISN_ReplayKit.Instance.StopRecording();
			} else {
				Everyplay.FaceCamStopSession();
				Everyplay.StopRecording();

				// Tags the stopped Everyplay recording with the killer, rooms completed as the
				// score, and the localized name of the previous player prefab as the hero.
				Everyplay.SetMetadata("killedby", Singleton<PlayerManager>.Instance.PlayerKilledBy);
				Everyplay.SetMetadata("score", Singleton<PlayerManager>.Instance.RoomsCompleted);
				Everyplay.SetMetadata("hero", Singleton<InterfaceManager>.Instance.GetLocalizedString(Singleton<PlayerManager>.Instance.PreviousPlayerPrefab.localizationID, true));
			}
		}
	}

	public static void OpenRecordingSocialNetwork() {
		if(CanRecord) {
			if(debug_mode) {
				if(ISN_ReplayKit.Instance.IsRecodingAvailableToShare) {
					ISN_ReplayKit.Instance.ShowVideoShareDialog();
				} else {
					Debug.LogWarning("Could not open ReplayKit share dialog");
				}
			} else {
				Everyplay.Show();
			}
		}
	}

	public static void ShowLastRecording() {
		if(CanRecord) {
			if(debug_mode) {
				if(ISN_ReplayKit.Instance.IsRecodingAvailableToShare) {
					ISN_ReplayKit.Instance.ShowVideoShareDialog();
				} else {
					Debug.LogWarning("Could not open ReplayKit share dialog");
				}
			} else {
				Everyplay.PlayLastRecording();
			}
		}
	}

	public static void Share() {
		if(CanRecord) {
			if(debug_mode) {
				if(ISN_ReplayKit.Instance.IsRecodingAvailableToShare) {
					ISN_ReplayKit.Instance.ShowVideoShareDialog();
				} else {
					Debug.LogWarning("Could not open ReplayKit share dialog");
				}
			} else {
				Everyplay.ShowSharingModal();
			}
		}
	}

	public static void TakeThumbnail() {
		// Thumbnails exist only on the Everyplay path, so debug mode skips this.
		if(CanRecord && EnabledRecording && !debug_mode) {
			Everyplay.TakeThumbnail();
		}
	}

	void Start() {
		//Workaround for a bug in Everyplay, which causes crashes when trying to start recording on a single core device
		Everyplay.SetDisableSingleCoreDevices(true);

		// This subscription is the only way everyplayReady changes. Until the event fires,
		// StartRecording refuses to start Everyplay.
		Everyplay.ReadyForRecording += EveryplayReadyForRecordingEvent;
		DebugUIComponent component = gameObject.AddComponent<DebugUIComponent>();
		toggleDebugMode = component.AddMethodCall(ToggleDebugMode, "Toggle ReplayKit for dev recording");
	}

	static System.Action OnLoginCanceled, OnWillStartRenderingToTexture;
	static Action<bool, bool> OnLoginResult;

	/// <summary>
	/// If the user isn't signed in through Yodo1Manager, a confirm dialog offers login. A
	/// successful login calls RecordingVideo, and a failed, non-cancelled one shows a toast. In
	/// both cases the callback hides the waiting indicator. The dialog itself is hidden as soon as
	/// the login request is sent. Afterwards EnabledRecording and the saved option are both
	/// cleared.
	/// </summary>
	public static void SetShouldRecordScreen(bool enabledRecording) {
		if(!Yodo1Manager.Instance.UserIsSignedIn ()){
			Singleton<InterfaceManager> .Instance.ShowConfirmDialog(Singleton<InterfaceManager>.Instance.GetLocalizedString("google_login_text"), ()=>{
				Singleton<InterfaceManager> .Instance.ShowWaiting(true, 30f);
				Yodo1Manager.Instance.UserLogin (delegate(bool isSignedIn, bool isCancel) {
					if(isSignedIn){
						Yodo1Manager.Instance.RecordingVideo ();
					}else{
						if(!isCancel)
							Yodo1Manager.Instance.ShowToast (Singleton<InterfaceManager> .Instance.GetLocalizedString ("google_login_failure"));
					}
					Singleton<InterfaceManager> .Instance.ShowWaiting (false, 30f);
				});
				Singleton<InterfaceManager> .Instance.HideDialog(true);
			}, null,Singleton<InterfaceManager>.Instance.GetLocalizedString("google_login_button"), Singleton<InterfaceManager>.Instance.GetLocalizedString("google_cancel_button"),null);
		}else{
			Yodo1Manager.Instance.RecordingVideo ();
		}

		EnabledRecording = false;

		Singleton<SaveManager>.Instance.optionSettings.enabledRecording = false;
	}

	public void LoadSettings(OptionsSaveDataV2 settings) {
		EnabledRecording = settings.enabledRecording;
	}

	void ToggleDebugMode() {
		// Production builds can never switch backends.
		if(LootyEnvironment.isProductionBuild) {
			return;
		}
		debug_mode = !debug_mode;
		toggleDebugMode.SetCaption("ReplayKit is " + (debug_mode ? "On" : "Off"));
		if(debug_mode) {
			// Switching to ReplayKit stops any Everyplay recording, since afterwards
			// IsRecordingInProgess and FinishRecording only consult ReplayKit and could no longer
			// reach it.
			Everyplay.StopRecording();
		}
	}

	void EveryplayReadyForRecordingEvent(bool ready) {
		// The event may also report false, which blocks Everyplay starts again.
		everyplayReady = ready;
	}
}
