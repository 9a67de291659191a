/*
 * Runs the quest system: at Awake it reads a level table and a quest table from two CSV assets,
 * then keeps the player's active quest list, creates new quests, passes game events to them, and
 * restores or saves their state. The static methods all forward to the single instance, so
 * LoadQuestData must have filled the tables before any quest is created or loaded. A new quest
 * comes from a group not already in use and from a quest id not used recently, at the difficulty
 * the player's level calls for. NewQuestsTime holds when the next refill is due; it is set while
 * fewer than MaxQuestNum quests are visible and cleared once the list is full.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class QuestsManager : Singleton<QuestsManager> {
	[SerializeField]
	private QuestPanel questPanelPrefab;
	[SerializeField]
	private TextAsset[] questCsv;
	/// <summary>
	/// Built from level rows after the header; each entry's first constructor argument is its
	/// position plus one, and only entries with a positive Level are kept.
	/// </summary>
	private List<QuestLevelData> levelData;
	/// <summary>
	/// A repeated id replaces the earlier row here, but both rows stay in the group lists of
	/// allGroupData.
	/// </summary>
	private Dictionary<int, QuestData> allData;
	private Dictionary<QuestGroupType, List<QuestData>> allGroupData;

	[SerializeField]
	public int MaxQuestNum = 3;

	public static Action onNewQuestsGenerated; // new quests generated
	
	/// <summary>
	/// Filled on the first event handled outside the tutorial, then reused for every later event.
	/// </summary>
	private List<CustomHeroUnlock> specialHeroUnlocks = null;
	public static DateTime? NewQuestsTime { get; private set; }

	public static bool AnyQuestsHaveProgress {
		// True when a shown quest is not completed and has nonzero progress.
		get { return Singleton<QuestsManager>.Instance.SortedQuests.Where(x => !x.completed && x.TotalProgressPercent != 0).Count() > 0; }
	}

	// Quest Event Handle
	public static void HandleQuestEvent(QuestEvent qe)
	{
		Singleton<QuestsManager>.Instance.HandleQuestEventInternal(qe);
	}

	// Quest Reset
	public static void ClearQuestsProgress(QuestClearType clearType, QuestEventType eventType = QuestEventType.Unknown)
	{
		Singleton<QuestsManager>.Instance.ClearQuestsProgressInternal(clearType, eventType);
	}

	// About Quest Display
	public static bool ShowQuestProgress {
		// True when forced, or when a shown quest is completed but not yet rewarded.
		get { return ForceShowQuestProgress || Singleton<QuestsManager>.Instance.SortedQuests.Where(x => x.completed && !x.rewarded).Count() > 0; }
	}

	public static bool ForceShowQuestProgress { get; set; }

	public static void UpdateQuestCount()
	{
		// Counts a run on every quest, hidden prerequisite quests included.
		Singleton<QuestsManager>.Instance.Quests.ForEach (x => { x.runCount++; });
	}
		
	private List<Quest> Quests { get; set; }
	private List<int> RecentQuestsId { get; set; }

	public List<Quest> HeroUnlockQuests { get; private set; }

	public List<Quest> SortedQuests {
		get {
			// Visible quests are those outside the Hidden group that are not yet rewarded; every
			// quest's dataId must be in allData, because GetQuestData returns null otherwise.
			List<Quest> quests = Quests.Where(x => GetQuestData(x).GroupType != QuestGroupType.Hidden && !x.rewarded).ToList();
			// During the tutorial its own list replaces the real one, unsorted; otherwise quests
			// are ordered by ascending currentProgress.
			if (TutorialManager.IsTutorialInProgress) {
				List<Quest> fakeQuests = TutorialManager.GetCustomTutorialQuests();
				if (fakeQuests != null) {
					Debug.Log("Getting fake quests from tutorial!");
					quests = fakeQuests;
				}
			}
			else {
				quests.Sort((x, y) => x.currentProgress.CompareTo(y.currentProgress));
			}
			return quests;
		}
	}

	protected override void Awake() {
		base.Awake();
		Quests = new List<Quest>();
		RecentQuestsId = new List<int>();
		ForceShowQuestProgress = false;

		LoadQuestData();
	}

	void Start()
	{
		DebugUIComponent debugUI = gameObject.AddComponent<DebugUIComponent>();
		debugUI.AddMethodCall(() =>
			{
				ResetQuests(true);
			}, "Force Reset Quests (get new)");
	}

	private void LoadQuestData()
	{
		// Level Data
		levelData = new List<QuestLevelData>();
		// Element 0 of questCsv is the level table and element 1 the quest table; rows split on
		// '\n' and row 0 is a header.
		string[] level_csv = questCsv[0].text.Split(new char[] { '\n' });
		for (int i = 0; i < level_csv.Length; ++i)
		{
			if (i == 0) { continue; }
			if (string.IsNullOrEmpty(level_csv[i])) { continue; }
			QuestLevelData data = new QuestLevelData(levelData.Count + 1, level_csv[i]);
			if (data.Level > 0)
			{
				levelData.Add(data);
			}
		}

		// Quest Data
		allData = new Dictionary<int, QuestData>();
		allGroupData = new Dictionary<QuestGroupType, List<QuestData>>();

		string[] quest_csv = questCsv[1].text.Split(new char[] { '\n' });
		for (int i = 0; i < quest_csv.Length; ++i)
		{
			if (i == 0) { continue; }

			QuestData data = new QuestData(quest_csv[i]);
			// Rows that parse to an Unknown event type, blank ones among them, are dropped.
			if (data.Type == QuestEventType.Unknown) { continue; }

			if (allData.ContainsKey(data.Id)) { Debug.LogWarning("Dunplicate Quest Data for Id : " + data.Id); }
			allData[data.Id] = data;

			if (!allGroupData.ContainsKey(data.GroupType)) { allGroupData[data.GroupType] = new List<QuestData>(); }
			allGroupData[data.GroupType].Add(data);
		}

		Debug.Log("Load QuestData List : " + quest_csv.Length + ", Available : " + allData.Count + ", Group : " + allGroupData.Count);
	}
		

	public static void LoadQuests(QuestSaveDataV2 saveData)
	{
		// An empty list or any version other than "1.0" gives a full regeneration instead of a
		// load.
		if (saveData.quests == null || saveData.quests.Count == 0 || string.IsNullOrEmpty(saveData.version) || saveData.version != "1.0") {
			Debug.Log("Generating quests for the first time");
			ResetQuests(true);
			return; 
		}

		// Zero means no refill is pending; any other value is read as DateTime.ToBinary output, as
		// written by GetQuestsSaveData.
		if (saveData.endTime == 0)
			NewQuestsTime = null;
		else
			NewQuestsTime = DateTime.FromBinary(saveData.endTime);

		bool hasErrorQuest = false;
		// Entries that are null or have no Data are dropped, and the flag then forces a partial
		// refill below.
		Singleton<QuestsManager>.Instance.Quests = saveData.quests.Where(x => {
			if (x == null || x.Data == null) {
				Debug.LogWarning("Old quest, discard");
				hasErrorQuest = true;
				return false;
			}
			return true;
		}).ToList();

		// Counted once, before any reset; with 4 visible and MaxQuestNum 3 the list is rebuilt,
		// and the refill test below still sees 4, so 4 < 3 skips the time-based refill.
		int nQuestNumber = Singleton<QuestsManager>.Instance.SortedQuests.Count;
		if (nQuestNumber > Singleton<QuestsManager>.Instance.MaxQuestNum) {
			Debug.LogWarning("Too much quests created, clear and recreate");
			ResetQuests(true);
		}

		// A partial refill runs when an entry was discarded, or when the refill time has passed
		// and fewer than MaxQuestNum quests are visible.
		if (hasErrorQuest || (NewQuestsTime != null && UnbiasedTime.Instance.Now().CompareTo(NewQuestsTime) >= 0 && nQuestNumber < Singleton<QuestsManager>.Instance.MaxQuestNum))
		{
			Debug.Log("Loaded old completed quests (all completed), need to generate new ones.");
			ResetQuests(false);
		}
		UpdateNewQuestsTime();
	}

	public static QuestPanel InstantiateQuestPanel(Quest quest, RectTransform container, bool showSkip)
	{
		QuestPanel panel = MitabexHelper.Instantiate(Singleton<QuestsManager>.Instance.questPanelPrefab, container, true, true, true);
		panel.SetQuest(quest, showSkip);
		return panel;
	}

	public static void EnterStartOfRun()
	{
		// Only visible quests get the start-of-run call, or the tutorial list while the tutorial
		// runs.
		foreach (Quest quest in Singleton<QuestsManager>.Instance.SortedQuests) {
			if (quest != null) { quest.StartOfRun(); }
		}
	}

	public static Quest GetMostProgressedQuest()
	{
		if (TutorialManager.IsTutorialInProgress) { return null; }

		Quest maxQuest = null;
		foreach (Quest quest in Singleton<QuestsManager>.Instance.Quests) {
			// Completed and hidden quests are skipped; because the test is >=, a tie goes to the
			// later quest, and the result is null if nothing qualifies.
			if (quest.completed || quest.Data.GroupType == QuestGroupType.Hidden) { continue; }
			if (maxQuest == null) {
				maxQuest = quest;
			}
			else if (quest.TotalProgressPercent >= maxQuest.TotalProgressPercent) {
				maxQuest = quest;
			}
		}
		return maxQuest;
	}
		

	public static void ResetQuests(bool resetAll)
	{
		// resetAll : new all quests
		
		Debug.Log("Quest Reset");

		if (resetAll) { 
			// Every current id goes into the recent list so the new quests avoid them; the loop
			// then asks for three, and CreateQuest itself stops at MaxQuestNum.
			Singleton<QuestsManager>.Instance.Quests.ForEach(x => {
				if (!Singleton<QuestsManager>.Instance.RecentQuestsId.Contains(x.dataId)) {
					Singleton<QuestsManager>.Instance.RecentQuestsId.Add(x.dataId);
				}
			});
			Singleton<QuestsManager>.Instance.Quests.Clear();
			for(int i = 0; i < 3; ++i) {
				Singleton<QuestsManager>.Instance.CreateQuest();
			}
			if(onNewQuestsGenerated != null) onNewQuestsGenerated();
		} else {

			// The partial path removes only rewarded quests and their prerequisite quests; a
			// prerequisite's own id is not added to the recent list.
			List<Quest> completedQuests = Singleton<QuestsManager>.Instance.Quests.Where(x => x.rewarded).ToList();
			if (completedQuests.Count > 0) {
				completedQuests.ForEach(x => {
					Quest preQuest = Singleton<QuestsManager>.Instance.GetPreQuest(x);
					if (preQuest != null) {
						Singleton<QuestsManager>.Instance.Quests.Remove(preQuest);
					}
					if (!Singleton<QuestsManager>.Instance.RecentQuestsId.Contains(x.dataId)) {
						Singleton<QuestsManager>.Instance.RecentQuestsId.Add(x.dataId);
					}
					Singleton<QuestsManager>.Instance.Quests.Remove(x);
				});
			}

			// With 3 visible and one removed, visibleCount is 2 and one CreateQuest call follows;
			// the event fires even if that call returns null.
			int visibleCount = Singleton<QuestsManager>.Instance.SortedQuests.Count;
			if(visibleCount < 3)
			{
				for(int i = 0; i < 3 - visibleCount; ++i) {
					Singleton<QuestsManager>.Instance.CreateQuest();
				}
				if(onNewQuestsGenerated != null) onNewQuestsGenerated();
			}
		}

		UpdateNewQuestsTime();
	}

	public static void UpdateNewQuestsTime()
	{
		if (Singleton<QuestsManager>.Instance.SortedQuests.Count < Singleton<QuestsManager>.Instance.MaxQuestNum) {
			// The timer starts only when not already running, so repeated calls do not push it
			// back: 6 hours, or 30 seconds with the QuickQuest cheat.
			if (!NewQuestsTime.HasValue) {
				if (CheatsManager.GetSwitch(CheatSwitchType.QuickQuest)) {
					NewQuestsTime = UnbiasedTime.Instance.Now().AddMinutes(0.5);
				}
				else {
					NewQuestsTime = UnbiasedTime.Instance.Now().AddHours(6);
				}
			}
		}
		else {
			NewQuestsTime = null;
		}
	}
		
	public static Quest ReplaceQuest(Quest quest)
	{
		if (quest == null) { return null; }
		// Marking the id as recent keeps the replacement from being the same quest; only this
		// quest is removed, and the result is null when it was not in the list.
		if (!Singleton<QuestsManager>.Instance.RecentQuestsId.Contains(quest.dataId)) {
			Singleton<QuestsManager>.Instance.RecentQuestsId.Add(quest.dataId);
		}

		if (Singleton<QuestsManager>.Instance.Quests.Remove(quest)) {
			return Singleton<QuestsManager>.Instance.CreateQuest();
		}
		return null;
	}

	public static QuestLevelData GetQuestLevelData(int level)
	{
		if (level < 1) { 
			level = 1;
		}
		else if (level > Singleton<QuestsManager>.Instance.levelData.Count) {
			// Past the end of the table, the data repeats cyclically while the localization id
			// stays the last row's: with 10 rows, level 13 uses row index 2 and row 10's
			// LocalizationId.
			return new QuestLevelData(level, Singleton<QuestsManager>.Instance.levelData[Singleton<QuestsManager>.Instance.levelData.Count - 1].LocalizationId, Singleton<QuestsManager>.Instance.levelData[(level - 1) % Singleton<QuestsManager>.Instance.levelData.Count]);
		}
		else {
			return Singleton<QuestsManager>.Instance.levelData[level - 1];
		}
		return null;
	}


	// private functions
	private void HandleQuestEventInternal(QuestEvent qe)
	{
		// The hero's room hears every event too, for its wireless broadcasters.
		Player hero = Singleton<PlayerManager>.Instance.CurrentPlayer;
		if (hero != null && hero.room != null)
		{
			hero.room.HandleQuestEvent(qe);
		}

		// During the tutorial the tutorial handles the event and nothing below sees it.
		if (TutorialManager.IsTutorialInProgress) 
		{
			TutorialManager.HandleQuestEvent(qe);
			return;
		}
		
		// Every quest gets the event, hidden prerequisite quests too, followed by the saved stats.
		Quests.ForEach(x => { x.HandleQuestEvent(qe, Singleton<PlayerManager>.Instance.CurrentPlayer); });
		Singleton<SaveManager>.Instance.Stats.HandleQuestEvent (qe);
		if (specialHeroUnlocks == null) {
			//We just want to do this once.
			specialHeroUnlocks = ResourcesManager.GetAllPlayers ().SelectNotNull (x => x.CustomHeroUnlock).ToList ();
		}
		specialHeroUnlocks.ForEach (x => x.HandleQuestEvent (qe));

		if (qe.type == QuestEventType.StepMucus) {
			Singleton<PlayerManager>.Instance.StepMucus = true;
		}
	}

	private Quest CreateQuest()
	{
		try {
			// Refuses once the visible count has reached MaxQuestNum.
			if (SortedQuests.Count >= MaxQuestNum) {
				Debug.LogWarning("Quests num is too much");
				return null;
			}

			// Only the last 10 recent ids are kept, trimmed from the front: with 13, the first 3
			// are removed.
			if(RecentQuestsId.Count > 10) {
				RecentQuestsId.RemoveRange(0, RecentQuestsId.Count - 10);
			}

			// Groups already held, Hidden ones from prerequisite quests included, are left out, so
			// visible quests come from different groups.
			List<QuestGroupType> curGroupTypes = Quests.Select(y => GetGroupType(y)).ToList();
			QuestDifficulty difficulty = GetCurrentNeedDifficulty();
			List<QuestGroupType> enableGroups = new List<QuestGroupType>();
			foreach(QuestGroupType type in Enum.GetValues(typeof(QuestGroupType)))
			{
				if (type == QuestGroupType.Unknown || type == QuestGroupType.Hidden)  { continue; }
				// A group with no CSV rows has no entry here; indexing it throws
				// KeyNotFoundException, which the catch turns into a null result.
				if (allGroupData[type].Where(x => x.HasData(difficulty) && !RecentQuestsId.Contains(x.Id)).ToList().Count == 0) { continue; }
				if (curGroupTypes.Contains(type)) { continue; }
				enableGroups.Add(type);
			}
			// Random.Range with ints excludes its upper bound; an empty enableGroups throws on
			// indexing and ends as null through the catch.
			QuestGroupType selectGroupType = enableGroups[UnityEngine.Random.Range(0, enableGroups.Count)];

			List<QuestData> enableQuestData = allGroupData[selectGroupType].Where(x => x.HasData(difficulty) && !RecentQuestsId.Contains(x.Id)).ToList();
			QuestData questData = enableQuestData[UnityEngine.Random.Range(0, enableQuestData.Count)];

			// cheat
			if (CheatsManager.GetSwitch(CheatSwitchType.QuestSequence))
			{
				// With the sequence cheat on, ids come from CheatsManager until one has a type
				// outside this list, and the easiest difficulty that quest has is used.
				List<QuestEventType> excludedTypes = new List<QuestEventType>() { QuestEventType.Unknown, QuestEventType.CollectCoin, QuestEventType._CompleteQuest, QuestEventType._PlayerDied, QuestEventType._BumpedIntoProp };
				int id = CheatsManager.GetValue(CheatValueType.QuestSequenceIndex, 1, allData.Count);
				while (excludedTypes.Contains(allData[id].Type))
				{
					id = CheatsManager.GetValue(CheatValueType.QuestSequenceIndex, 1, allData.Count);
				}

				Debug.Log("Quest : " + id.ToString() + ", " + allData[id].Type);
				questData = allData[id];

				if (questData.HasData(QuestDifficulty.Easy))
				{
					difficulty = QuestDifficulty.Easy;
				}
				else if(questData.HasData(QuestDifficulty.Medium))
				{
					difficulty = QuestDifficulty.Medium;
				}
				else
				{
					difficulty = QuestDifficulty.Hard;
				}
			}

			// pre quest
			string preId = string.Empty;
			// A prerequisite quest is added first, with reward key 0, and its GUID is stored on
			// the main quest for GetPreQuest.
			if (questData.PreQuestId != 0 && allData.ContainsKey(questData.PreQuestId))
			{
				QuestData preData = allData[questData.PreQuestId];
				Quest preQuest = new Quest(System.Guid.NewGuid().ToString(), preData.Id, false, 0, 0, preData.GetParam1(difficulty), preData.GetParam2(difficulty), string.Empty);
				Quests.Add(preQuest);
				preId = preQuest.id;
			}

			// quest
			Quest quest = new Quest(System.Guid.NewGuid().ToString(), questData.Id, false, questData.GetRewardKey(difficulty), 0, questData.GetParam1(difficulty), questData.GetParam2(difficulty), preId);
			Quests.Add(quest);
			return quest;
		}
		catch (System.Exception e) {
			// Only the stack trace is logged, and the caller gets null.
			Debug.LogError("CreateQuest fail : " + e.StackTrace);
		}
		return null;
	}

	public void ClearQuestsProgressInternal(QuestClearType clearType, QuestEventType eventType = QuestEventType.Unknown)
	{
		// This pass matches on event type and the next on clear type; completed visible quests
		// keep their state, while hidden ones are reset even when completed, together with any
		// linked prerequisite quest.
		if (eventType != QuestEventType.Unknown) {
			foreach (Quest quest in Quests) {
				if (quest.completed && quest.Data.GroupType != QuestGroupType.Hidden) { continue; }
				if (GetQuestData(quest).Type == eventType) {
					quest.SetProgress(0);
					quest.completed = false;
					quest.rewarded = false;
					//All kinds of quests can clear preQuest too
					Quest preQuest = GetPreQuest(quest);
					if (preQuest != null) {
						preQuest.completed = false;
						preQuest.rewarded = false;
						preQuest.currentProgress = 0;
					}
				}
			}
		}

		// With None, only the event-type pass runs.
		if (clearType == QuestClearType.None) { return; }
		foreach (Quest quest in Quests) {
			if (quest.completed && quest.Data.GroupType != QuestGroupType.Hidden) { continue; }
			if (GetQuestData(quest).ClearType == clearType) {
				quest.SetProgress(0);
				quest.completed = false;
				quest.rewarded = false;
				Quest preQuest = GetPreQuest(quest);
				if (preQuest != null) {
					preQuest.completed = false;
					preQuest.rewarded = false;
					preQuest.currentProgress = 0;
				}
			}
		}
	}




	public QuestGroupType GetGroupType(Quest quest)
	{
		try {
			// A missing id is logged and gives Unknown, which never matches a selectable group.
			var questData = allData[quest.dataId];
			return questData.GroupType;
		}
		catch (Exception e) {
			Debug.LogWarning("Group Type not found for quest : " + quest.dataId + ", " + e.Message);
		}
		return QuestGroupType.Unknown;
	}

	public QuestData GetQuestData(int dataId)
	{
		try {
			return allData[dataId];
		}
		catch (Exception e) {
			Debug.LogWarning("Group Type not found for quest : " + dataId + ", " + e.Message);
		}
		return null;
	}

	public QuestData GetQuestData(QuestEventType type)
	{
		// Returns the first match in dictionary enumeration order, or null.
		foreach(QuestData quest in allData.Values)
		{
			if(quest.Type == type)
				return quest;
		}
		return null;
	}
		
	public QuestData GetQuestData(Quest quest)
	{
		return GetQuestData(quest.dataId);
	}

	public Quest GetPreQuest(Quest quest)
	{
		// Quests with no prerequisite carry an empty string here.
		if (quest.preQuestId == string.Empty) { return null; }
		return Quests.Where(x => x.id == quest.preQuestId).FirstOrDefault();
	}

	public QuestDifficulty GetCurrentNeedDifficulty()
	{
		QuestLevelData levelData = GetQuestLevelData(Singleton<SaveManager>.Instance.Level);
		int easyCount = 0, mediumCount = 0, hardCount = 0;
		// Counts active, non-hidden quests by reward key, so the level data can choose the
		// difficulty still missing; with no level data, Easy is used.
		Quests.ForEach(x => {
			if (x.Data.GroupType == QuestGroupType.Hidden || x.completed) { return; }
			switch (x.keyReward) {
			case 1: easyCount++; break;
			case 2: mediumCount++; break;
			case 3: hardCount++; break;
			}
		});

		if (levelData != null)
		{
			return levelData.GetDifficulty(easyCount, mediumCount, hardCount);
		}
		else 
			return QuestDifficulty.Easy;
	}

	public static QuestSaveDataV2 GetQuestsSaveData()
	{
		// The "1.0" version string must match the one LoadQuests checks; a missing refill time is
		// saved as 0.
		return new QuestSaveDataV2("1.0", Singleton<QuestsManager>.Instance.Quests, NewQuestsTime == null ? 0 : NewQuestsTime.Value.ToBinary(), 0);
	}
}
