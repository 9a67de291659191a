/*
 * Tracks one player quest. The JSON constructor restores the saved fields and looks up the static
 * QuestData definition through the quests manager. HandleQuestEvent filters incoming events by
 * type, prerequisite quest, revive rule and target, then advances progress through SetProgress,
 * which clamps the value and notifies onProgress listeners. Reaching the goal marks the quest
 * completed and raises a completion event through the manager. ShouldRewardPlayer then pays out
 * the owed keys one per call and marks the quest rewarded when none are left.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class Quest
{
    [JsonConstructor]
    public Quest(string id, int dataId, bool completed, int keyReward, int currentProgress, int progressGoal, string target = "", string preQuestId = "", int runCount = 0)
    {
        this.id = id;
        this.dataId = dataId;
        this.completed = completed;
        this.keyReward = keyReward;
        this.currentProgress = currentProgress;
        this.progressGoal = progressGoal;
        this.target = target;
        this.preQuestId = preQuestId;
        this.runCount = runCount;
        // Data is resolved during construction, so the quests manager must already hold the
        // definitions when a saved quest is deserialized; LocalizationID and TargetLocalizationID
        // both check Data for null.
        this.Data = Singleton<QuestsManager>.Instance.GetQuestData(this);
    }

    public string id;

    public int dataId;

    public bool completed;

    public bool rewarded;

    /// <summary>
    /// Number of keys still owed; ShouldRewardPlayer lowers it by one for each key it pays.
    /// </summary>
    public int keyReward;

	public int currentProgress;

	public int progressGoal;

    public string target;

    public string preQuestId;
    
    public int runCount;

	[JsonIgnore]
    public QuestData Data { get; private set; }

    [JsonIgnore]
    public bool tutorialQuest;
    
    /// <summary>
    /// Snapshot of currentProgress taken by StartOfRun; it is not saved.
    /// </summary>
    [JsonIgnore]
	public int progressAtStartOfRun;

    [JsonIgnore]
    public float TotalProgressPercent
    {
        get
        {
            // Normally between 0 and 1 because SetProgress clamps to the goal, e.g. 3 of 10 gives
            // 0.3; a zero goal gives NaN or infinity from float division rather than an exception.
            return (float)this.currentProgress / this.progressGoal;
        }
    }

    [JsonIgnore]
    public int FinalRewardAmount
    {
        get
        {
            return 0;
        }
    }

    [JsonIgnore]
    public string LocalizationID
    {
        get
        {
            // An explicit override beats the definition's id, and "UNKNOWN" is returned when no
            // definition was found.
            if (!string.IsNullOrEmpty(this.overrideLocalizationId))
                return this.overrideLocalizationId;
            if (this.Data == null)
                return "UNKNOWN";
            return this.Data.LocalizationId;
        }
    }

    [JsonIgnore]
    public string TargetLocalizationID
    {
        get
        {
            // Only targets of PlayerType None are rewritten; player targets come back as stored.
            if (Data != null && this.target != string.Empty)
            {
                if (Data.PlayerType == QuestPlayerType.None)
                {
                    // Normalizes and moves the suffix to the front, e.g. "Fire Boss" becomes
                    // "fire_boss" and then "boss_fire"; the 5 and 6 strip "_boss" and "_enemy".
                    string trg = this.target.Trim().ToLower().Replace(" ", "_");
                    if (trg.EndsWith("_boss"))
                        trg = "boss_" + trg.Substring(0, trg.Length - 5);
                    else if (trg.EndsWith("_enemy"))
                        trg = "enemy_" + trg.Substring(0, trg.Length - 6);
                    return trg;
                }
            }
            return this.target;
        }
    }

    [JsonIgnore]
    public string overrideLocalizationId;

    [JsonIgnore]
    public Action<Quest> onProgress;
    
    public void StartOfRun()
    {
		this.progressAtStartOfRun = this.currentProgress;
    }
    
    public void HandleQuestEvent(QuestEvent questEvent, Player player)
    {
        // Once completed, the quest ignores all further events, so progress never moves past
        // completion.
        if (completed)
            return;

        if (Data.Type == questEvent.type)
        {
            //check pre quest
            Quest preQuest = Singleton<QuestsManager>.Instance.GetPreQuest(this);
            if (preQuest != null && !preQuest.completed)
                return;

            // NeedRevive counts events only after a continue was used, and NoRevive counts them
            // only when none was.
            if (Data.ReviveType == QuestReviveType.NeedRevive && !Singleton<InterfaceManager>.Instance.ContinueUsed)
                return;
            if (Data.ReviveType == QuestReviveType.NoRevive && Singleton<InterfaceManager>.Instance.ContinueUsed)
                return;

            // An empty target accepts any source; player targets must match a non-dummy player's
            // localizationID, and other targets must match the grid object's name.
            if (this.target != string.Empty)
            {
                if (Data.PlayerType == QuestPlayerType.Specify || Data.PlayerType == QuestPlayerType.SpecifyOwn)
                {
                    if (player == null || player.localizationID != this.target || player.isDummy)
                        return;
				}
                else
                {
                    if (questEvent.gridObject == null || questEvent.gridObject.name != this.target)
                        return;
                }
            }
            // With the QuickQuest cheat, while more than 3 remain, progress first jumps halfway,
            // e.g. 0 of 10 becomes 5 before the step is added.
            if (CheatsManager.GetSwitch(CheatSwitchType.QuickQuest))
            {
                if (this.progressGoal - this.currentProgress > 3)
                {
                    this.currentProgress += (this.progressGoal - this.currentProgress) / 2;
                }
            }
            this.SetProgress(this.currentProgress + questEvent.step);

            if (this.currentProgress >= this.progressGoal)
            {
                // completed is set before the completion event is raised, so if that event reaches
                // this quest it returns at the first check.
                this.completed = true;
                QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType._CompleteQuest, null, 1));
            }
            // During the tutorial, the first and second progress steps of defence and archer-shot
            // quests send analytics events.
            if (TutorialManager.IsTutorialInProgress)
            {
                switch (Data.Type)
                {
                    case QuestEventType.SpecialRoleResistAttack:
                        if (this.currentProgress == 1)
                            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDefence1, null);
                        else if (this.currentProgress == 2)
                            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDefence2, null);
                        break;
                    case QuestEventType.DefeatMonster:
                        if (TutorialManager.CurrentStage == TutorialStage.ArcherTutorial)
                        {
                            if (this.currentProgress == 1)
                                Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialShot1, null);
                            else if (this.currentProgress == 2)
                                Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialShot2, null);
                        }
                        break;
                }
            }
        }
    }

    public bool ShouldRewardPlayer(bool awardKeys)
    {
        if (this.rewarded || this.keyReward <= 0) return false;
        // An incomplete quest pays only while ForceNewQuests is set.
        if (!this.completed && !Singleton<InterfaceManager>.Instance.ForceNewQuests) return false;
        // With awardKeys false this is only a query and changes nothing; with it true, each call
        // pays exactly one key, e.g. keyReward 3 needs three calls, and the third marks the quest
        // rewarded and updates the new-quests time.
        if (awardKeys)
        {
            this.keyReward--;
            Singleton<SaveManager>.Instance.AddLevelKeys(1);
            if (keyReward <= 0)
            {
                this.rewarded = true;
                QuestsManager.UpdateNewQuestsTime();
            }
            // Reports Complete, or Fail for a forced reward on an incomplete quest, with the goal
            // as the value; tutorial quests are not reported.
            if (!this.tutorialQuest)
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(this.completed ? GameAnalyticsSDK.GAProgressionStatus.Complete : GameAnalyticsSDK.GAProgressionStatus.Fail, "Quest", Data.Type.ToString(), this.progressGoal);
        }
        return true;
    }

    public void SetProgress(int progress)
    {
        // Clamps into 0..goal, and listeners are notified on every call even when the value does
        // not change.
        this.currentProgress = Mathf.Clamp(progress, 0, this.progressGoal);
        if (onProgress != null)
            onProgress(this);
    }
}
