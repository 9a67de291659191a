/*
 * Base class for a canvas-based menu screen with an enter and exit lifecycle. Enter activates the
 * object and calls EnterTransition, which schedules a callback that plays the intro sound and runs
 * EnterTransitionCompleted. Exit mirrors this through ExitTransition and ExitTransitionCompleted,
 * which deactivates the object last. Interaction is switched off at the start of Enter and Exit
 * and is switched back on only when an entry completes, so input never reaches a screen
 * mid-transition. Subclasses extend the flow through the virtual hooks and HandleEscape, and other
 * code can subscribe to the four Action events.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof (CanvasGroup))]
public class InterfaceScreen : MonoBehaviour
{
	public Action<InterfaceScreen> onExitTransitionComplete;
	public Action<InterfaceScreen> onEnterTransitionComplete;
	public Action<InterfaceScreen> onEnter;
	public Action<InterfaceScreen> onExit;
	
	public bool allowsScreenSleep = true;
	
	[Header("Screen settings")]
	public InterfaceScreenType type;
	public InterfaceScreenType backButtonDestinationOverride = InterfaceScreenType.Unknown;
	public InterfaceUnderlayType underlayType = InterfaceUnderlayType.LightUnderlay;
	private CanvasGroup _cg;
	[SerializeField] private float enterDuration = .6f;
	[SerializeField] private float exitDuration = .6f;
	public GameObject defaultHighlightedButton;
	/// <summary>
	/// When set, this replaces the serialized duration. ExitTransitionCompleted sets both overrides
	/// back to null, so an override lasts only until the next exit finishes.
	/// </summary>
	public float? overrideEnterDuration;
	public float? overrideExitDuration;
	
	public bool playEnterSound = true;
	public bool playExitSound = true;
	
	[Header("Overlay settings")]
	public bool displayGameplayInterface;
	public bool displayCoins;
	public bool displayLevel;
	public bool displayLogo;
	public bool displayBackButton;
	public bool displayOptionsButton;
	[FormerlySerializedAs("requiresEnterTransitionColorUnderlay")] public bool requiresLogoTransition;
	/// <summary>
	/// Stores the instant flag from the latest Exit call so subclasses can read it.
	/// </summary>
	protected bool lastExitWasInstant;
		
	public CanvasGroup Group {
		// RequireComponent keeps a CanvasGroup on this object, so the lookup finds one, and the
		// result is cached after the first call.
		get {
			if (_cg == null) {
				_cg = GetComponent<CanvasGroup>();
			}
			return _cg;
		}
	}

	public float EnterDuration {
		get { return overrideEnterDuration ?? enterDuration; }
	}

	public float ExitDuration {
		get { return overrideExitDuration ?? exitDuration; }
	}

	public bool Active { get; protected set; }

	protected virtual void Awake ()
	{
	}

	public virtual void PrepareToEnter (InterfaceScreen previousScreen)
	{
	}

	public virtual void Enter ()
	{
		gameObject.SetActive(true);
		Active = true;

		Group.interactable = false;

		Screen.sleepTimeout = allowsScreenSleep ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
		
		MitabexHelper.ForEach(GetComponentsInChildren<HideDuringTutorial>(), x => x.Enter());

		if (onEnter != null) {
			onEnter(this);
		}

		// Outside play mode the transition is instant, and EnterTransitionCompleted then returns
		// early, so the screen stays non-interactable.
		EnterTransition(!Application.isPlaying);
	}

	protected virtual void PlayTransitionSound(bool intro)
	{
		if (intro) {
			// The interface is appearing
			if (playEnterSound)
				Singleton<InterfaceSoundsList>.Instance.screenTransitionIntro.Play();
		} else {
			// The interface is disappearing
			if (playExitSound)
				Singleton<InterfaceSoundsList>.Instance.screenTransitionOutro.Play();
		}
	}
	
	protected virtual void EnterTransition (bool instant)
	{
		// The callback gets EnterDuration, or 0 when instant, so the intro sound and the
		// completion step happen together at that point, not at the start of the transition.
		CoAnimator.Callback(() => {
			PlayTransitionSound(true);
			EnterTransitionCompleted();
		}, instant ? 0 : EnterDuration);
	}

	protected void EnterTransitionCompleted ()
	{
		if (!Application.isPlaying) return;
		Group.interactable = true;

		// With controller input a button must be selected to navigate. The gameplay screen is the
		// only one exempt from the missing-button warning.
		if (LootyEnvironment.usesControllerInput) {
			if (defaultHighlightedButton != null) {
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(defaultHighlightedButton);
			}
			else if (type != InterfaceScreenType.Gameplay) {
				Debug.LogWarning(this + " is missing default button.");
			}
		}

		if (onEnterTransitionComplete != null) {
			onEnterTransitionComplete(this);
		}

		AfterEnterTransitionCompleted();
	}

	protected virtual void AfterEnterTransitionCompleted ()
	{
	}


	public virtual void Exit (bool instant)
	{
		Active = false;
		this.lastExitWasInstant = instant;
		
		// An instant exit skips onExit, but onExitTransitionComplete still fires later.
		if (onExit != null && !instant) {
			onExit(this);
		}

		Group.interactable = false;

		ExitTransition(instant);
	}

	protected virtual void ExitTransition (bool instant)
	{
		// Transition
		CoAnimator.Callback(() => {
			PlayTransitionSound(false);
			ExitTransitionCompleted();
		}, instant ? 0 : ExitDuration);
	}

	protected void ExitTransitionCompleted ()
	{
		if (!Application.isPlaying) {
			return;
		}
		
		// Reset screen overrides
		MitabexHelper.ForEach(GetComponentsInChildren<AnimateInterfacePosition>(), x => x.ResetOverrides());
		MitabexHelper.ForEach(GetComponentsInChildren<AnimateInterfaceAlpha>(), x => x.ResetOverrides());
		overrideEnterDuration = null;
		overrideExitDuration = null;

		if (onExitTransitionComplete != null) {
			onExitTransitionComplete(this);
		}

		AfterExitTransitionCompleted();

		// Deactivation comes last, so the event and the subclass hook run while the object is
		// still active.
		gameObject.SetActive(false);
	}

	protected virtual void AfterExitTransitionCompleted ()
	{
	}

	public virtual void HandleEscape()
	{
		Debug.LogWarning("HandleEscape is not override for " + this);
	}
}
