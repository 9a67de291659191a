/*
 * Rebuilds the language picker on every Enter: old buttons are destroyed and one toggle button is
 * made per LanguageNames entry, labelled with its value and drawn in that language's font. A click
 * logs an analytics event, switches the current language and selects the button. The current
 * language's button is selected after a short delay. Buttons are destroyed again after the exit
 * transition, and Escape returns to Options.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectInterfaceScreen : InterfaceScreen
{
    [SerializeField]
    private TogglableLootyButtonContainer buttonContainer;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Enter()
    {
        base.Enter();

        Setup();
    }

    private void Setup()
    {
        // Outside play mode nothing is built, so edit-time calls leave the container's children
        // untouched.
        if (!Application.isPlaying) return;

        MitabexHelper.DestroyChildren(buttonContainer);

        MitabexHelper.ForEach(Singleton<InterfaceManager>.Instance.LanguageNames, languageTranslation =>
        {
            TogglableLootyButton button = new GameObject(
                $"{languageTranslation.Key} button",
                typeof(TogglableLootyButton)
            ).GetComponent<TogglableLootyButton>();

            button.rectTransform.AttachTo(buttonContainer);

            button.UnlocalizedTitle = languageTranslation.Value;

            button.IconSprite = null;

            button.layoutElement.preferredHeight = 40;

            button.LootyText.OverrideFontAsset =
                InterfaceManager.Instance.GetLocalizedFont(languageTranslation.Key);

            button.onClick.AddListener(() =>
            {
                GameAnalytics.NewDesignEvent($"ButtonClicked:Languages:{languageTranslation.Key}");
                LanguageButtonClicked(languageTranslation.Key, button);
            });

            // Only the current language gets this call. It runs after 0.1 through CoAnimator
            // rather than at once, and calls the click handler directly, so this start-up
            // selection sends no analytics event.
            if (languageTranslation.Key == InterfaceManager.Instance.CurrentLanguage)
            {
                CoAnimator.Callback(
                    () => LanguageButtonClicked(languageTranslation.Key, button),
                    duration: 0.1f
                );
            }
        });
    }

    protected override void AfterExitTransitionCompleted()
    {
        base.AfterExitTransitionCompleted();

        if (Application.isPlaying)
        {
            MitabexHelper.DestroyChildren(buttonContainer);
        }
    }

    private void LanguageButtonClicked(
        SystemLanguage language,
        TogglableLootyButton button
    )
    {
        // The setter is only invoked when the language really changes, so clicking the active
        // language just updates the highlight.
        if (InterfaceManager.Instance.CurrentLanguage != language)
        {
            InterfaceManager.Instance.CurrentLanguage = language;
        }

        buttonContainer.SetSelected(button);
    }

    public void CloseButtonClicked()
    {
        InterfaceManager.Instance.TransitionToScreenType(
            InterfaceScreenType.Options
        );
    }

    public override void HandleEscape()
    {
        CloseButtonClicked();
    }
}
