/*
 * Runs a full-screen overlay, made of a background image and a logo, through three states: Intro
 * covers the screen, WaitAtTop moves the logo to the outro anchor and fades the background, and
 * Outro slides the logo back to the reset anchor. Awake subscribes TakeOver to ResourcesManager's
 * onPoolPopulated, so the first intro starts when that event fires. Each transition sets
 * currentState at once and schedules its work through CoAnimator callbacks, and the callbacks
 * check the state again, so a later transition makes an earlier one's pending steps return early.
 * The intro's end time lets WaitAtTop and Outro keep the screen covered for at least
 * minimumDuration.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RestartOverlay : UIBehaviour
{
    [SerializeField] private Image background;
    [SerializeField] private RectTransform logo;
    [SerializeField] private RectTransform resetPosition;
    [SerializeField] private RectTransform introPosition;
    [SerializeField] private RectTransform outroPosition;
    [SerializeField] private Image logoImage;

    /// <summary>
    /// Time.time at which the intro's logo slide ends; TransitionToTop and TransitionOut subtract
    /// it to find how much of minimumDuration is left.
    /// </summary>
    private float introFinished;
    public Action onScreenCovered;

    private CanvasGroup canvasGroup;
    /// <summary>
    /// Background colour taken in Awake with alpha forced to 1; the fades out go to its zero-alpha
    /// version.
    /// </summary>
    private Color color;
    /// <summary>
    /// Set for one second by TransitionOut; TransitionIntro and TransitionToTop return early while
    /// it is true.
    /// </summary>
    private bool offscreenCooldown;
    [SerializeField] private float transitionIntroOutroDuration = .35f;
    [SerializeField] private float minimumDuration = 0.5f;
    public bool ScreenCovered { get; private set; }
    [SerializeField] [ReadOnly] private RestartOverlayState currentState;
    public RestartOverlayState CurrentState => currentState;
    public bool Running { get; private set; }

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        canvasGroup = GetComponent<CanvasGroup>();
        color = background.color.WithAlpha(1);
        background.raycastTarget = true;
        ResourcesManager.Instance.onPoolPopulated += TakeOver;
    }

    /// <summary>
    /// After a layout change, moves the logo again to the anchor of the current state at half the
    /// transition time so it ends on the anchor's current position; the Intro state is not handled.
    /// </summary>
    protected override void OnRectTransformDimensionsChange()
    {
        if (currentState == RestartOverlayState.Outro)
        {
            CoAnimatorHelper.LerpLocalPositionTo(logo, resetPosition.localPosition,
                transitionIntroOutroDuration * 0.5f, 0, Ease.EaseInBack, true);
        }
        else if (currentState == RestartOverlayState.WaitAtTop)
        {
            CoAnimatorHelper.LerpLocalPositionTo(logo, outroPosition.localPosition,
                transitionIntroOutroDuration * 0.5f, 0, Ease.EaseInOutBack, true);
        }
    }

    private void TakeOver()
    {
        // The group becomes visible but the background starts fully transparent, so the intro's
        // background lerp fades it in from zero.
        canvasGroup.alpha = 1;
        background.color = background.color.WithAlpha(0);
        TransitionIntro();
    }

    public void TransitionIntro()
    {
        if (!Application.isPlaying) return;
        // Ignores repeat calls while the intro is already the current state.
        if (CurrentState == RestartOverlayState.Intro) return;
        if (offscreenCooldown) return;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        Running = true;
        CoAnimatorHelper.LerpColorTo(logoImage, Color.white.WithAlpha(1),
            transitionIntroOutroDuration * .5f, 0, Ease.EaseInOutCubic, true);
        ScreenCovered = false;
        currentState = RestartOverlayState.Intro;
        introFinished = Time.time + transitionIntroOutroDuration;
        CoAnimatorHelper.LerpColorTo(background, background.color.WithAlpha(1),
            .2f, 0, Ease.EaseInOutCubic, true);
        CoAnimatorHelper.LerpLocalPositionTo(logo, introPosition.localPosition, transitionIntroOutroDuration,
            0, Ease.EaseOutBack, true);
        Singleton<InterfaceSoundsList>.Instance.logoMovementOnScreen.Play();
        // ScreenCovered and onScreenCovered only change after the full slide time, once the logo
        // has reached the intro anchor.
        CoAnimator.Callback(() =>
        {
            ScreenCovered = true;
            onScreenCovered?.Invoke();
        }, transitionIntroOutroDuration);
    }
    

    public void TransitionToTop()
    {
        if (!Application.isPlaying) return;
        if (CurrentState == RestartOverlayState.WaitAtTop) return;
        if (offscreenCooldown) return;
        currentState = RestartOverlayState.WaitAtTop;
        ScreenCovered = false;
        Running = true;
        // Example with minimumDuration 0.5: called 0.2 s after the intro ended gives a wait of
        // 0.3; called 1 s after gives -0.5, clamped to 0; called 0.1 s before the intro ends gives
        // 0.6, clamped to 0.5.
        var waitRemaining = Mathf.Clamp(minimumDuration - (Time.time - introFinished), 0, minimumDuration);
        CoAnimator.Callback(() =>
        {
            if (!Application.isPlaying) return;
            // If another transition changed the state during the wait, this scheduled outro step
            // is dropped.
            if (CurrentState != RestartOverlayState.WaitAtTop) return;
            CoAnimatorHelper.LerpColorTo(background, color.WithAlpha(0),
                transitionIntroOutroDuration, 0, Ease.EaseInOutCubic, true);
            CoAnimatorHelper.LerpLocalPositionTo(logo, outroPosition.localPosition,
                transitionIntroOutroDuration, 0, Ease.EaseInOutBack, true);
            Singleton<InterfaceSoundsList>.Instance.logoMovementOnScreen.Play();
            // Input is released at 90% of the slide, and only if no other transition has taken
            // over, so a new intro keeps raycasts blocked; Running is cleared either way.
            CoAnimator.CallbackNamed("restart overlay interactable", () =>
            {
                if (currentState == RestartOverlayState.WaitAtTop)
                {
                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;
                }

                Running = false;
            }, transitionIntroOutroDuration * 0.9f);
        }, waitRemaining);
    }

    public void TransitionOut()
    {
        if (!Application.isPlaying) return;
        if (CurrentState == RestartOverlayState.Outro) return;
        currentState = RestartOverlayState.Outro;
        ScreenCovered = false;
        Running = true;
        var waitRemaining = Mathf.Clamp(minimumDuration - (Time.time - introFinished), 0, minimumDuration);
        CoAnimator.Callback(() =>
        {
            if (!Application.isPlaying) return;
            if (CurrentState != RestartOverlayState.Outro) return;
            CoAnimatorHelper.LerpColorTo(background, color.WithAlpha(0),
                transitionIntroOutroDuration, 0, Ease.EaseInOutCubic, true);
            CoAnimatorHelper.LerpLocalPositionTo(logo, resetPosition.localPosition,
                transitionIntroOutroDuration, 0, Ease.EaseInBack, true);
            Singleton<InterfaceSoundsList>.Instance.logoMovementOnScreen.Play();
            CoAnimator.CallbackNamed("restart overlay interactable", () =>
            {
                if (currentState == RestartOverlayState.Outro)
                {
                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;
                }

                Running = false;
            }, transitionIntroOutroDuration * 0.9f);
        }, waitRemaining);
        // Unlike the other lerps, this one passes transitionIntroOutroDuration where they pass 0,
        // and it is not held back by waitRemaining.
        CoAnimatorHelper.LerpColorTo(logoImage, Color.white.WithAlpha(0),
            transitionIntroOutroDuration, transitionIntroOutroDuration, Ease.EaseInOutCubic, true);
        offscreenCooldown = true;
        CoAnimator.Callback(() => { offscreenCooldown = false; }, 1);
    }
}
