/*
 * Shows one quest as a panel row with a localized title, key icons for its reward, and a progress
 * counter and bar. SetQuest binds the panel to a quest and subscribes to its onProgress event,
 * which is unsubscribed when the quest is replaced or the panel destroyed. Refresh redraws
 * statically, while AnimateProgress and AnimateAndReward tween the bar from a start value to
 * current progress and then play sounds, fades and key animations. With AnimateOnProgress set,
 * each progress event animates from the last animated value kept in previousProgress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanel : MonoBehaviour
{
    public Quest quest { get; private set; }

    [Header("References")]
    [SerializeField] LootyText title;
    [SerializeField] LootyText progressTitle;
    [SerializeField] ProgressBar progressBar;
    [SerializeField] List<CanvasGroup> keys;
    [SerializeField] LootyButton skip;
    [SerializeField] RectTransform rewardSpawnArea;

    public int RewardedCount = 0;

    bool _animateOnProgress;
    public bool AnimateOnProgress {
        get {
            return _animateOnProgress;
        }
        set {
            _animateOnProgress = value;
            Refresh(true);
        }
    }
    /// <summary>
    /// Last value animated to in AnimateOnProgress mode; the animation methods read its Value in
    /// that mode, so it must already be set, which QuestProgress does on the first event.
    /// </summary>
    float? previousProgress = null;

    /// <summary>
    /// Includes the instance ID so each panel gets its own named animation.
    /// </summary>
    string AnimID { get { return GetInstanceID() + " quest"; } }

    public void SetQuest(Quest quest, bool showSkip, bool useAnimation = false) {
        // Collapses the panel's height to zero over 0.5s, rebinds without animation while it is
        // flat, then grows it back; skip stays non-interactable until the rebind re-enables it.
        if (useAnimation) {
            skip.interactable = false;
            RectTransform transform = GetComponent<RectTransform>();
            CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpLocalScaleTo(transform, new Vector3(1, 0, 1), 0.5f, easing: Ease.EaseInOutCubic), () => {
                SetQuest(quest, showSkip);
                CoAnimatorHelper.LerpLocalScaleTo(transform, new Vector3(1, 1, 1), 0.5f, easing: Ease.EaseInOutCubic);
            });
            return;
        }

        if (this.quest != null) {
            this.quest.onProgress -= QuestProgress;
        }
        this.quest = quest;
        quest.onProgress += QuestProgress;
        skip.interactable = true;
        // Skip is hidden unless the caller allows it and the quest has run at least 3 times; the
        // QuickQuest cheat drops the run-count rule.
        skip.disabledAndHidden = !showSkip || quest.runCount < 3;
        if (CheatsManager.GetSwitch(CheatSwitchType.QuickQuest)) {
            skip.disabledAndHidden = !showSkip;
        }
        Refresh(true);
    }
    void OnDestroy() {
        if (quest != null) {
            quest.onProgress -= QuestProgress;
        }
    }


    public void Refresh(bool beforeAnimation, int tempKeyNum = -1) {
        if (quest == null || title == null) {
            return;
        }

        try {
            Quest preQuest = QuestsManager.Instance.GetPreQuest(quest);
            // The template gets the goal as {0} and the target name as {1}; with a pre-quest,
            // slots {2} to {4} are null and the pre-quest's goal and target fill {5} and {6}.
            if (preQuest == null) {
                title.UnlocalizedTitle = string.Format(InterfaceManager.Instance.GetLocalizedString(quest.LocalizationID), quest.progressGoal, InterfaceManager.Instance.GetLocalizedString(quest.TargetLocalizationID));
            }
            else {
                title.UnlocalizedTitle = string.Format(InterfaceManager.Instance.GetLocalizedString(quest.LocalizationID), quest.progressGoal, InterfaceManager.Instance.GetLocalizedString(quest.TargetLocalizationID), null, null, null, preQuest.progressGoal, InterfaceManager.Instance.GetLocalizedString(preQuest.TargetLocalizationID));
            }
        }
        catch (System.Exception e) {
            Debug.LogError("quest error : " + InterfaceManager.Instance.CurrentLanguage + "," + quest.LocalizationID + "\n" + InterfaceManager.Instance.GetLocalizedString(quest.LocalizationID) + "\n" + e.StackTrace);
            title.LocalizationID = quest.LocalizationID;
        }

        for (int i = 0; i < keys.Count; i++) {
            // Shows tempKeyNum icons when it is zero or more, otherwise keyReward icons; extra
            // icons leave the layout.
            MitabexHelper.SetVisibleAndInteractable(keys[i], i < (tempKeyNum < 0 ? quest.keyReward : tempKeyNum), MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        }

        // Before an animation the counter shows start-of-run progress so the tween can grow from
        // there; AnimateOnProgress mode always shows current progress.
        int shownProgress = beforeAnimation ? quest.progressAtStartOfRun : quest.currentProgress;
        if (AnimateOnProgress) {
            shownProgress = quest.currentProgress;
        }
        progressTitle.Prefix = shownProgress + " ";
        progressTitle.Suffix = " " + quest.progressGoal;

        progressBar.value = (float) shownProgress / quest.progressGoal;

        if (quest.rewarded) {
            GetComponent<CanvasGroup>().alpha = 0.5f;
        }
        else {
            GetComponent<CanvasGroup>().alpha = 1;
        }
    }

    public string AnimateProgress(float offset) {
        // Tweens from the last animated value (AnimateOnProgress) or start-of-run progress to
        // current progress clamped to 0..goal, over 1s after offset; goal 10, start 4, current 12
        // moves the bar 0.4 to 1.0 and the counter 4 to 10.
        float startProgress = AnimateOnProgress ? previousProgress.Value : quest.progressAtStartOfRun;
        float totalProgress = Mathf.Clamp(quest.currentProgress, 0, quest.progressGoal);
        if (AnimateOnProgress) {
            previousProgress = quest.currentProgress;
        }
        return CoAnimator.GenericNamed(AnimID, t => {
            if (progressBar == null || quest == null) {
                return;
            }
            progressBar.value = Mathf.Lerp(startProgress, totalProgress, t) / quest.progressGoal;
            progressTitle.Prefix = Mathf.RoundToInt(Mathf.Lerp(startProgress, totalProgress, t)) + " ";
            progressTitle.Suffix = " " + quest.progressGoal;
            progressTitle.LocalizationID = "slash";
        }, 1, offset, Ease.EaseOutCubic);
    }

    public bool AnimateAndReward(float offset, Image targetKey) {
        // Captured now because the callback runs offset seconds later, after which the quest's
        // state may differ.
        bool completed = quest.completed;
        int keyReward = quest.keyReward;
        CoAnimator.Callback(() => {
            // Only a completed quest with no keys left plays the complete sound and fades to half
            // alpha; otherwise the progress sound plays.
            if (completed && keyReward <= 0) {
                InterfaceSoundsList.Instance.questComplete.Play();
                var group = GetComponent<CanvasGroup>();
                CoAnimatorHelper.LerpAlphaTo(group, 0.5f, 0.35f, 0.5f, Ease.EaseInOutCubic);
            }
            else {
                InterfaceSoundsList.Instance.questProgress.Play();
            }
            // Flies one key icon from the reward area to targetKey, tints it 0.7s later, and
            // redraws with one key fewer, so keyReward 3 leaves 2 icons.
            InterfaceManager.Instance.SpawnAnimation(InterfaceSpawnActionType.Line, InterfaceSpawnIconType.Key, 1, rewardSpawnArea, targetKey.GetComponent<RectTransform>());

            CoAnimator.Callback(() => {
                targetKey.color = InterfaceManager.Instance.lightColor;
            }, 0.7f);

            Refresh(false, keyReward - 1);
        }, offset);

        // Returned at once, before the delayed callback has run.
        return quest.ShouldRewardPlayer(true);
    }
    public bool AnimateAndReward(float offset, bool rewardPlayer) {
        float startProgress = AnimateOnProgress ? previousProgress.Value : quest.progressAtStartOfRun;
        float totalProgress = Mathf.Clamp(quest.currentProgress, 0, quest.progressGoal);
        if (AnimateOnProgress) {
            previousProgress = quest.currentProgress;
        }
        string animId = CoAnimator.GenericNamed(AnimID, t => {
            if (progressBar == null || quest == null) {
                return;
            }
            progressBar.value = Mathf.Lerp(startProgress, totalProgress, t) / quest.progressGoal;
            progressTitle.Prefix = Mathf.RoundToInt(Mathf.Lerp(startProgress, totalProgress, t)) + " ";
            progressTitle.Suffix = " " + quest.progressGoal;
            progressTitle.LocalizationID = "slash";
        }, 1, offset, Ease.EaseOutCubic);
        // Runs once the tween ends: the sound and fade need both rewardPlayer and
        // ShouldRewardPlayer(true); in AnimateOnProgress mode a completed quest without reward
        // still plays the progress sound.
        CoAnimator.SetCallbackNamedAfter(animId, AnimID + " after", () => {
            if (rewardPlayer && quest.ShouldRewardPlayer(true)) {
                if (quest.completed) {
                    InterfaceSoundsList.Instance.questComplete.Play();
                }
                else {
                    InterfaceSoundsList.Instance.questProgress.Play();
                }
                var group = GetComponent<CanvasGroup>();
                CoAnimatorHelper.LerpAlphaTo(group, 0.5f, 0.35f, 0.5f, Ease.EaseInOutCubic);
            }
            else if (AnimateOnProgress && quest.completed) {
                InterfaceSoundsList.Instance.questProgress.Play();
            }
			if (!AnimateOnProgress) {
            	Refresh(false);
			}
        });

        // Returned at once, before the after-tween callback calls ShouldRewardPlayer(true).
        return quest.ShouldRewardPlayer(false);
    }
    public void SkipButtonClicked() {
        // After confirmation an ad is shown; only a successful ad replaces the quest, and a
        // non-null replacement is swapped in with the collapse animation. Analytics record the
        // click, then finish or failure.
        InterfaceManager.Instance.ShowConfirmDialog(InterfaceManager.Instance.GetLocalizedString("video_skip_quest_text"), () => {
            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventAdClick, "replaceQuest");
            CollusionManager.Instance.ShowAd(success => {
                InterfaceManager.Instance.HideDialog();
                if (success) {
                    Quest newQuest = QuestsManager.ReplaceQuest(quest);
                    if (newQuest != null) {
                        SetQuest(newQuest, true, true);
                    }
                }
                else {
                    InterfaceManager.Instance.ShowNoticeDialog(InterfaceManager.Instance.GetLocalizedString("video_unavailable_text"));
                }
                // Send analytics event with success as parameter
                Yodo1Manager.Instance.AnalyticsEvent(success ? AnalyticsType.EventAdFinish : AnalyticsType.EventAdFailed, "replaceQuest");
            });
        });
    }
    private void QuestProgress(Quest quest) {
        if (AnimateOnProgress) {
            // Seeds previousProgress on the first event so the tween has a start value, then
            // animates with no delay and no reward step.
            if (previousProgress == null) {
                previousProgress = quest.progressAtStartOfRun;
            }
            AnimateAndReward(0, false);
        }
    }
}
