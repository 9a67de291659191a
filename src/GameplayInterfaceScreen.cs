/// <summary>
/// Outside the tutorial, ties gameplay recording to screen transitions. Entering starts a
/// recording, passing true only when continue was not used, and logs an analytics design event
/// saying whether recording started. Leaving finishes the recording if continue was used, otherwise
/// pauses it. Escape and GoToPauseScreen pause gameplay with a zero exit duration, unless a
/// launched tutorial overlay blocks them.
/// </summary>
public class GameplayInterfaceScreen : InterfaceScreen
{
    public GameplayInterfaceScreen()
    {
    }

    public override void PrepareToEnter(InterfaceScreen previousScreen)
    {
        if (!TutorialManager.IsTutorialInProgress)
        {
            // The design event depends on StartRecording's boolean result, not on whether it was
            // asked to record.
            if (RecordingManager.StartRecording(!Singleton<InterfaceManager>.Instance.ContinueUsed))
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Recording:Everyplay:Start");
            }
            else
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Recording:DoNotRecord");
            }
        }
    }

    protected override void AfterExitTransitionCompleted()
    {
        if (!TutorialManager.IsTutorialInProgress)
        {
            if (Singleton<InterfaceManager>.Instance.ContinueUsed)
            {
                RecordingManager.FinishRecording();
            }
            else
            {
                RecordingManager.SetRecordingPaused(true);
            }
        }
    }

    public void GoToPauseScreen()
    {
        if (TutorialUIOverlay.Instance != null && TutorialUIOverlay.Instance.Launched)
        {
            return;
        }
        // Set before PauseGameplay so the exit from this screen takes no time.
        overrideExitDuration = 0.0f;
        Singleton<InterfaceManager>.Instance.PauseGameplay();
    }

    public override void HandleEscape()
    {
        GoToPauseScreen();
    }
}
