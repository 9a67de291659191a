/*
 * Keeps the player's lasting progress in memory: coins, account level and level keys, per-hero
 * records, stats, options, purchases and a keyed store of dynamic configs. It writes all of it to
 * one file under the persistent data path. Loading starts once the resource pool reports ready:
 * the file is read, XOR-decoded when encryption is on, parsed through SaveFileUpgradeManager,
 * copied into fields and pushed to the quest, interface, recording, quality and audio managers.
 * Most mutators save at once, and SaveData must succeed once before quit and pause saves run.
 * SyncData downloads and merges the cloud copy once per session, then uploads the local save on
 * later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Other code reaches this state through Singleton&lt;SaveManager&gt;.Instance, and the fields
/// below hold the live copy that SaveData serialises.
/// </summary>
public class SaveManager : Singleton<SaveManager>
{
	/// <summary>
	/// Price of one random hero unlock. It is also the amount the debug coin button grants, and a
	/// grant of exactly this size is left out of the analytics source event in AddCoins.
	/// </summary>
	[SerializeField]
	[Header("Settings")]
	private int coinsToUnlockCharacters = 500;

	/// <summary>
	/// Balance given by ResetSaveData and ResetTutorial to a fresh player.
	/// </summary>
	[SerializeField]
	private int coinsForNewPlayer = 300;

	/// <summary>
	/// IDs unlocked in a fresh save by GetDefaultUnlocks and unlocked again on every load by
	/// EnsureDefaultsAreUnlocked.
	/// </summary>
	[SerializeField]
	private string[] startingCharacters;

	/// <summary>
	/// IsHeroUnlocked reports this ID as unlocked whatever the saved records say.
	/// </summary>
	[SerializeField]
	private string randomCharacterID;

	/// <summary>
	/// Inspector-configured packages; their purchased and rewarded flags are restored on load and
	/// merge, and they drive the reward multipliers and special hero unlocks.
	/// </summary>
	[SerializeField]
	private List<PurchasePackage> purchasePackages;

    [SerializeField]
    private bool dev_autoUnlockAllHeroes;

    /// <summary>
    /// The UTF-8 bytes of this string are the repeating XOR key used by EncryptString and
    /// DecryptString.
    /// </summary>
    [SerializeField]
    private string sceretKey;

    /// <summary>
    /// When set, the save file is written and read as XOR-encoded bytes instead of plain UTF-8
    /// JSON.
    /// </summary>
    [SerializeField]
    private bool isEncrypt;

    /// <summary>
    /// With encryption on, a file that does not parse after decoding is read again as plain text,
    /// so a plain-text save still loads.
    /// </summary>
    [SerializeField]
    private bool mergeUnencrypt;

	/// <summary>
	/// Fired with the new balance after every coin change and after a load.
	/// </summary>
	[Header("Events")]
	public Action<int> onCoinsChanged;
	/// <summary>
	/// Fired only by UnlockNewRandomCharacter, for both new and repeat results.
	/// </summary>
	public Action<PlayerUnlockResult> onPlayerUnlocked;
    /// <summary>
    /// Fired by AddLevelKeys on a level-up and after a load.
    /// </summary>
    public Action<int> onLevelChanged;
    /// <summary>
    /// Fired after cloud data has been merged into the local state.
    /// </summary>
    public Action onSyncDataUpdate;

    /// <summary>
    /// Read by TryLoadSaveData to write the loaded state back out at once in the current format.
    /// </summary>
    public bool requireResavingAfterInitialLoad;

	public int? PreferredLanguage
	{
		get
		{
			return this.prefLang;
		}
		// Each assignment writes the whole save file.
		set
		{
			this.prefLang = value;
			this.SaveData();
		}
	}

	/// <summary>
	/// Turns the JSON of a local or cloud save into a SaveDataV2, or null when it cannot.
	/// </summary>
	private SaveFileUpgradeManager saveFileUpgradeManager = new SaveFileUpgradeManager();

	/// <summary>
	/// Per-hero records keyed by hero id; several getters below add an empty record for an unknown
	/// id as a side effect.
	/// </summary>
	private Dictionary<string, CharacterSaveDataV2> charactersSaveData = new Dictionary<string, CharacterSaveDataV2>();

	/// <summary>
	/// Set only by TryLoadSaveData, from the stored options.
	/// </summary>
	public OptionsSaveDataV2 optionSettings { get; private set; }

	public int Level
	{
		get
		{
			return this.level;
		}
	}

    /// <summary>
    /// Keys collected toward the next account level; cleared on each level-up.
    /// </summary>
    public int LevelKeys
    {
		get
		{
			return this.levelKeys;
		}
    }

	/// <summary>
	/// Highest account level whose quest reward has been paid; ReissueRewardedLevel pays any gap up
	/// to Level - 1.
	/// </summary>
	public int RewardedLevel
	{
		get
		{
			return this.rewardedLevel;
		}
	}

	public int Coins
	{
		get
		{
			return this.coins;
		}
	}

	public int CostToUnlockNewCharacter
	{
		get
		{
			return this.coinsToUnlockCharacters;
		}
	}

	public int CostToContinue
	{
		get
		{
			// Scales with rooms cleared: 3 rooms cost CeilToInt(15.0) = 15, and 0 rooms still cost
			// the floor of 1.
			return Mathf.Max(Mathf.CeilToInt(Singleton<PlayerManager>.Instance.RoomsCompleted * 5.0f), 1);
		}
	}

	public bool CanAffordToUnlockCharacter
	{
		get
		{
			return this.Coins >= this.coinsToUnlockCharacters;
		}
	}

	public string CurrentCharacterID { get; private set; }

	public StatsSaveDataV2 Stats { get; set; }

	/// <summary>
	/// Coins from pickups and quests in the current run, after the triple-pickup bonus; cleared by
	/// ResetCoinsThisRun.
	/// </summary>
	public int coinsThisRun { get; private set; }

	/// <summary>
	/// Null means no timer; the file holds the DateTime binary form, with 0 standing for null.
	/// </summary>
	public DateTime? DailyChestTimer { get; set; }

	/// <summary>
	/// Holds a TutorialStage value cast to int.
	/// </summary>
	public int TutorialCompleted
	{
		get
		{
			return this.tutorialCompleted;
		}
	}

	public bool AskedForNotifications
	{
		get
		{
			return this.askedForNotifications;
		}
        set
        {
            this.askedForNotifications = value;
        }
	}

	public bool DisabledNotifications
	{
		get
		{
			// Reports notifications as disabled until the player has been asked, whatever the
			// stored flag holds.
			if (askedForNotifications)
				return disabledNotifications;
			else
				return true;
		}
        set
        {
            this.disabledNotifications = value;
        }
	}

	public List<PurchasePackage> GetPurchasePackages()
	{
		return this.purchasePackages;
	}

	public bool PurchaseRewardAvailable(PurchasePackage.PurchaseRewardType type)
	{
        // True when any purchased package grants the given reward; AddCoins and
        // AddExperienceToHero check this on every grant.
        return (from x in this.purchasePackages where x.rewardType == type && x.purchased select x).ToList().Count > 0;
    }

    /// <summary>
    /// A hero counts as special when any package lists its id, purchased or not.
    /// </summary>
    public bool IsSpecialHero(string playerId)
    {
        return (from x in this.purchasePackages where x.players.Contains(playerId) select x).ToList().Count > 0;
    }

    public List<string> SpecialHeroOrder()
    {
        // Flattens the players lists in package order, so a hero listed in two packages appears
        // twice.
        return (from x in this.purchasePackages select x.players).SelectMany(x => x).ToList();
    }

	public PurchasePackage GetPurchasePackage(string availableId)
	{
        // Matches a package by its id, its localization id or any hero it lists, and returns the
        // first match in list order, or null.
        return (from x in this.purchasePackages where x.id == availableId || x.localizationID == availableId || x.players.Contains(availableId) select x).ToList().FirstOrDefault();
	}

    /// <summary>
    /// Two-level store, group name then key, to arbitrary values; replaced from the save on load
    /// and written back by SaveData.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> dynamicConfigs = new Dictionary<string, Dictionary<string, object>>();

	/// <summary>
	/// Creates the group on first use and overwrites an existing key; nothing reaches disk until
	/// the next SaveData.
	/// </summary>
	public void setConfig(string key, object value, string group = "Default")
	{
        if (!dynamicConfigs.ContainsKey(group))
            dynamicConfigs[group] = new Dictionary<string, object>();
        dynamicConfigs[group][key] = value;
	}

    public T getConfig<T>(string key, T defaultValue, string group = "Default")
	{
        if (dynamicConfigs.ContainsKey(group) && dynamicConfigs[group].ContainsKey(key))
        {
            // Read back from the save, a number is a long or double and an object a JSON token.
            object value = dynamicConfigs[group][key];
            // For example a value saved as 5 loads back as a long, and getConfig<int> converts it
            // through JToken to 5 instead of failing the cast.
            return value == null || value is T ? (T)value : Newtonsoft.Json.Linq.JToken.FromObject(value).ToObject<T>();
        }
        return defaultValue;
	}

	/// <summary>
	/// Returns the live inner dictionary itself, so edits through it are saved with the next
	/// SaveData; an unknown group gives null.
	/// </summary>
	public Dictionary<string, object> getConfigGroup(string group)
	{
        if (dynamicConfigs.ContainsKey(group))
        {
            return dynamicConfigs[group];
        }
        return null;
	}

    /// <summary>
    /// Ends up replacing the whole group with the given dictionary instance.
    /// </summary>
    public void setConfigGroup(string group, Dictionary<string, object> value)
    {
        if (!dynamicConfigs.ContainsKey(group))
            dynamicConfigs[group] = new Dictionary<string, object>();
        dynamicConfigs[group] = value;
    }

	/// <summary>
	/// Reading this can rewrite CurrentCharacterID: an empty id, or one naming a missing or locked
	/// hero, becomes "random", and each read of "random" picks again among unlocked heroes.
	/// </summary>
	public Player SelectedPlayer
	{
		get
		{
			if (string.IsNullOrEmpty(this.CurrentCharacterID))
			{
				CurrentCharacterID = "random";
			}
			if (this.CurrentCharacterID == "random")
			{
				return GetRandomPlayer();
			}
			Player player = ResourcesManager.GetAllPlayers().Where(x => x.id == this.CurrentCharacterID).FirstOrDefault();
			if (player == null || !IsHeroUnlocked(player))
			{
				Debug.LogError("Unknown character (or character not unlocked), going with random. Old ID: " + this.CurrentCharacterID);
				this.CurrentCharacterID = "random";
				return GetRandomPlayer();
			}
			return player;
		}
	}

	/// <summary>
	/// Chooses among every hero IsHeroUnlocked accepts, so the cheat switches widen the choice.
	/// </summary>
	private Player GetRandomPlayer()
	{
		return ResourcesManager.GetAllPlayers().Where(x => IsHeroUnlocked(x)).Random();
	}

	public bool ShouldShowRateTheGame { get; set; }

	/// <summary>
	/// Loading waits for the resource pool because default unlocks and hero lookups read the player
	/// list from ResourcesManager.
	/// </summary>
	private void Start()
	{
		ResourcesManager.Instance.onPoolReady += () =>
		{
			// A missing or unparsable file gives false: a fresh save is written with coins,
			// unlocks and selection reset, and the second load applies that file to the other
			// managers.
			if (!TryLoadSaveData())
			{
				Debug.Log("Creating save data for (hopefully) the first time.");
				ResetSaveData(true, true, true, false);
				TryLoadSaveData();
			}

			// Subscribed inside the handler, so quest regeneration only saves after a save has
			// been loaded or created.
			QuestsManager.onNewQuestsGenerated += () =>
			{
				SaveData();
			};
		};

		// Registers debug menu entries, each calling the same methods the game itself uses.
		DebugUIComponent debugUiComponent = gameObject.AddComponent<DebugUIComponent>();
		debugUiComponent.AddMethodCall(() =>
		{
			ResetSaveData(true, false, false, true);
		}, "Reset Coins SaveData");

		debugUiComponent.AddMethodCall(() =>
		{
			AddCoins(CostToUnlockNewCharacter, CoinSourceReason.Cheating, "DebugMenu");
		}, "Gain 500 Gold");

        debugUiComponent.AddMethodCall(() =>
        {
            ToggleAllCharactersUnlocked();
        }, "Toggle All Characters Unlocked");

		debugUiComponent.AddMethodCall(() =>
		{
			ResetSaveData(false, true, false, true);
		}, "Reset Unlocked Characers SavaData");

		debugUiComponent.AddMethodCall(() =>
		{
			ResetSaveData(true, true, true, true);
		}, "Reset All SaveData");

		debugUiComponent.AddMethodCall(() =>
		{
			this.optionSettings.freeCreditsLeft = 5;
			SaveData();

		}, "Reset free credits");

		debugUiComponent.AddMethodCall(() =>
		{
			Player player = Singleton<PlayerManager>.Instance.CurrentPlayer;
			if (player == null)
				player = Singleton<PlayerManager>.Instance.PreviousPlayerPrefab;

			// Grants the full threshold for the current level, enough for AddExperienceToHero to
			// level the hero once.
			int level = GetHeroLevel(player);
			int experiences = Singleton<PlayerManager>.Instance.GetExperienceToLevelUp(level);
			AddExperienceToHero(player, experiences);

		}, "Level Up Hero");

        // Every completed run writes the save.
        Singleton<InterfaceManager>.Instance.onRunComplete += () =>
        {
            SaveData();
        };
	}

    private void ToggleAllCharactersUnlocked()
    {
        allCharactersUnlockedCheat = !allCharactersUnlockedCheat;
    }

	private void OnApplicationQuit()
	{
		// autoSave stays false until SaveData first succeeds, so quitting before any save exists
		// leaves the file untouched.
		if (!this.autoSave)
		{
			return;
		}
		// Nothing is saved when the game quits from the cheat screen.
		if (Singleton<InterfaceManager>.Instance.CurrentScreen && Singleton<InterfaceManager>.Instance.CurrentScreen.type == InterfaceScreenType.Cheat)
		{
			return;
		}
		SaveData();
	}

	private void OnApplicationPause(bool paused)
	{
		if (!autoSave)
		{
			return;
		}
		// Saves only on entering pause, not on resume.
		if(paused == true)
			SaveData();
	}

	public void ResetCoinsThisRun()
	{
		this.coinsThisRun = 0;
	}

    /// <summary>
    /// 增加等级道具，达到当前等级升级需求后自动升级并置零，返回溢出量，返回-1表示没有溢出
    /// </summary>
    /// <param name="keys">道具数量</param>
    public int AddLevelKeys(int keys = 1)
    {
        // Zero or negative counts change nothing and report no overflow.
        if (keys <= 0)
            return -1;
        int newKeys = this.levelKeys + keys;
        // The key threshold comes from the quest data for the current level.
        int needKeys = QuestsManager.GetQuestLevelData(this.Level).NeedKeys;
        // For example with 3 keys stored, 4 added and 5 needed, newKeys is 7: the level rises by
        // one, keys reset to 0 and 2 is returned.
        if (newKeys >= needKeys)
        {
            //达成升级
            this.level++;
            // The overflow is not carried into the new level, and one call gains at most one
            // level; nothing is saved here.
            this.levelKeys = 0;
            if(onLevelChanged != null)
                onLevelChanged(this.level);
            return newKeys - needKeys;
        }
        else
        {
            //没有达成升级
            this.levelKeys += keys;
            return -1;
        }
    }

    /// <summary>
    /// Stores the level whose reward was paid and saves at once.
    /// </summary>
    public void SetRewardedLevel(int level)
    {
        this.rewardedLevel = level;
        SaveData();
    }

    /// <summary>
    /// Pays the quest rewards of every level from rewardedLevel + 1 up to Level - 1; for example
    /// rewardedLevel 1 at level 4 pays levels 2 and 3 and leaves rewardedLevel at 3.
    /// </summary>
    public void ReissueRewardedLevel()
    {
        if (rewardedLevel < level - 1)
        {
            for (int i = rewardedLevel + 1; i < level; i++)
            {
                var quest = QuestsManager.GetQuestLevelData(i);
                AddCoins(quest.RewardCoins, CoinSourceReason.Quest, "reissue");
                // A quest with a hero reward unlocks the hero whose localization id matches; a
                // hero already unlocked is left as it is.
                if (quest.RewardHero != string.Empty)
                {
                    var player = ResourcesManager.GetAllPlayers().Where(x => x.localizationID == quest.RewardHero).FirstOrDefault();
                    if (player != null)
                    {
                        this.UnlockSpecificCharacter(player.id);
                    }
                }
            }
            rewardedLevel = level - 1;
        }
        // Saves even when nothing was owed.
        SaveData();
    }

	public void AddCoins(int coinsToAdd, CoinSourceReason sourceReason, string extraInfo = null)
	{
		// A non-positive amount is only logged, then still applied.
		if (coinsToAdd <= 0)
		{
			Debug.LogError("HEY! Pay attention, we changed this.");
		}

		int formattedAmount = coinsToAdd;
		// Tripling applies only to pickup coins, and only once a package granting that reward is
		// purchased.
		if (PurchaseRewardAvailable(PurchasePackage.PurchaseRewardType.CoinPickupsTripled) && sourceReason == CoinSourceReason.Pickup)
		{
			formattedAmount = coinsToAdd * 3;
		}

		// During the tutorial the balance gets the base amount and no analytics event is sent,
		// while the run total and sounds below still use formattedAmount.
		if (TutorialManager.IsTutorialInProgress)
		{
			this.coins += coinsToAdd;
			if (this.onCoinsChanged != null)
			{
				this.onCoinsChanged(this.coins);
			}
		}
		else
		{
			this.coins += formattedAmount;
			// Pickups are not sent to analytics here, and neither is any grant equal to the unlock
			// cost.
			if (sourceReason != CoinSourceReason.Pickup && formattedAmount != CostToUnlockNewCharacter)
			{
				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source,
                                                                 "Gold",
	                                                             formattedAmount,
	                                                             sourceReason.ToString(), extraInfo);
			}
			if (this.onCoinsChanged != null)
			{
				this.onCoinsChanged(this.coins);
			}
		}
		// Only pickups and quests add to coinsThisRun; other reasons play a sound or nothing, and
		// an unlisted reason logs a warning.
		switch (sourceReason)
		{
		case CoinSourceReason.Pickup:
			Singleton<InterfaceSoundsList>.Instance.getACoin.Play();
			this.coinsThisRun += formattedAmount;
			break;
		case CoinSourceReason.Quest:
			this.coinsThisRun += formattedAmount;
			Singleton<InterfaceSoundsList>.Instance.getALotOfCoins.Play();
			break;
		case CoinSourceReason.Ad:
			Singleton<InterfaceSoundsList>.Instance.getALotOfCoins.Play();
			break;
		case CoinSourceReason.PurchaseBonus:
		case CoinSourceReason.Cheating:
		case CoinSourceReason.SocialReward:
			Singleton<InterfaceSoundsList>.Instance.getALotOfCoins.Play();
			break;
		case CoinSourceReason.CompleteTutorial:
        case CoinSourceReason.Activity:
			break;
		default:
			Debug.LogWarning("Unknown source type for sound: " + sourceReason);
			break;
		}
        // A second report per source goes to the platform analytics; cheating, tutorial completion
        // and unlisted reasons are not reported there.
        switch (sourceReason)
        {
            case CoinSourceReason.Pickup:
                Yodo1Manager.Instance.AnalyticsReward(formattedAmount, AnalyticsType.CurrencyEarnGame, null);
                break;
            case CoinSourceReason.Ad:
                Yodo1Manager.Instance.AnalyticsReward(formattedAmount, AnalyticsType.CurrencyEarnAd, extraInfo);
                break;
            case CoinSourceReason.Quest:
                Yodo1Manager.Instance.AnalyticsReward(formattedAmount, AnalyticsType.CurrencyEarnQuest, null);
                break;
            case CoinSourceReason.PurchaseBonus:
                Yodo1Manager.Instance.AnalyticsReward(formattedAmount, AnalyticsType.CurrencyEarnBuy, null);
                break;
            case CoinSourceReason.SocialReward:
                Yodo1Manager.Instance.AnalyticsReward(formattedAmount, AnalyticsType.CurrencyEarnSocial, null);
                break;
            case CoinSourceReason.Activity:
                Yodo1Manager.Instance.AnalyticsReward(formattedAmount, AnalyticsType.CurrencyEarnActivity, extraInfo);
                break;
        }
	}

	public void RemoveCoins(int coinsToRemove, CoinSinkReason sinkReason, string extraInfo)
	{
		// A negative amount is only logged, not rejected.
		if (coinsToRemove < 0)
		{
			Debug.LogError("HEY! Pay attention, negative subtractions aren't what we want.");
		}

		// The balance is floored at zero, so removing 600 from 500 leaves 0, while the analytics
		// event still reports 600.
		this.coins -= coinsToRemove;

		if (this.coins < 0)
		{
			this.coins = 0;
		}

		if (!TutorialManager.IsTutorialInProgress)
		{
			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink,
			                                                 "Gold",
			                                                 coinsToRemove,
			                                                 sinkReason.ToString(), extraInfo);
		}
		if (this.onCoinsChanged != null)
		{
			this.onCoinsChanged(this.coins);
		}

		// The pay sound plays even during the tutorial.
		Singleton<InterfaceSoundsList>.Instance.payCoins.Play();
        // Only raffle spends go to the platform analytics, each as one gacha purchase.
        switch (sinkReason)
        {
            case CoinSinkReason.HeroRaffle:
            case CoinSinkReason.TutorialHeroRaffle:
                Yodo1Manager.Instance.AnalyticsPurchase(AnalyticsType.CurrencyCostGacha, 1, coinsToRemove);
                break;
        }
	}

	/// <summary>
	/// Builds a record for every known hero, unlocked only when listed in startingCharacters.
	/// </summary>
	private Dictionary<string, CharacterSaveDataV2> GetDefaultUnlocks()
	{
		Dictionary<string, CharacterSaveDataV2> defaults = new Dictionary<string, CharacterSaveDataV2>();
		foreach (Player player in ResourcesManager.GetAllPlayers())
		{
			CharacterSaveDataV2 characterData = new CharacterSaveDataV2();
			characterData.unlocked = this.startingCharacters.Contains(player.id);
			defaults.Add(player.id, characterData);
		}
		return defaults;
	}

	/// <summary>
	/// Unlocks each starting hero without a save per hero, then writes the file once if any was
	/// newly unlocked; each new unlock still triggers SyncData inside the helper.
	/// </summary>
	private void EnsureDefaultsAreUnlocked()
	{
		bool dirty = false;
		foreach (string characterId in this.startingCharacters)
		{
			if (UnlockCharacterSaveDataAndSave(characterId, false))
			{
				dirty = true;
			}
		}
		if (dirty)
		{
			Debug.Log("Unlocking default characters.");
			SaveData();
		}
	}

	public bool IsHeroAnnounced(Player hero)
	{
		if (this.charactersSaveData.ContainsKey(hero.id))
		{
			return this.charactersSaveData[hero.id].announced;
		}
		return false;
	}

	/// <summary>
	/// A hero without a record gets a fresh default record.
	/// </summary>
	public void SetHeroAnnounced(Player hero)
	{
		if (this.charactersSaveData.ContainsKey(hero.id))
		{
			this.charactersSaveData[hero.id].announced = true;
		}
		else
		{
			this.charactersSaveData.Add(hero.id, new CharacterSaveDataV2());
		}
	}

	public bool IsHeroInspected(Player hero)
	{
		if (this.charactersSaveData.ContainsKey(hero.id))
		{
			return this.charactersSaveData[hero.id].inspected;
		}
		return false;
	}

	/// <summary>
	/// A new record marks the hero both inspected and announced.
	/// </summary>
	public void SetHeroInspected(Player hero)
	{
		if (this.charactersSaveData.ContainsKey(hero.id))
		{
			this.charactersSaveData[hero.id].inspected = true;
		}
		else
		{
			this.charactersSaveData.Add(hero.id,
			                            new CharacterSaveDataV2
			                            {
				inspected = true, 
				announced = true
			});
		}
	}

	/// <summary>
	/// Unknown heroes are ignored; no record is created and nothing is saved.
	/// </summary>
	public void SetHeroPlayState(Player hero, CharacterPlayState state)
	{
		if (this.charactersSaveData.ContainsKey(hero.id))
		{
			this.charactersSaveData[hero.id].state = state;
		}
	}

	public CharacterPlayState GetHeroPlayState(Player hero)
	{
		if (this.charactersSaveData.ContainsKey(hero.id))
		{
			return this.charactersSaveData[hero.id].state;
		}
		return CharacterPlayState.None;
	}

    /// <summary>
    /// Only unlocked heroes count; asking for NotPlayAfterUpdated also matches heroes still in
    /// InfoUpdated, the state every fresh unlock receives.
    /// </summary>
    public bool IsAnyHeroNeedNotice(CharacterPlayState state)
    {
        foreach (var item in this.charactersSaveData)
        {
            if (item.Value.unlocked)
            {
                if (item.Value.state == state)
                    return true;
                else if (state == CharacterPlayState.NotPlayAfterUpdated 
                         && item.Value.state == CharacterPlayState.InfoUpdated)
                    return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Debug toggle; while set, IsHeroUnlocked accepts every hero. It is not saved.
	/// </summary>
	private bool allCharactersUnlockedCheat;

	/// <summary>
	/// A null hero or one with no record gives 0 without adding a record.
	/// </summary>
	public int GetHighscore(Player hero)
	{
		if (hero == null)
		{
			return 0;
		}
		if (this.charactersSaveData.ContainsKey(hero.id))
		{
			return this.charactersSaveData[hero.id].highscore;
		}
		return 0;
	}

	/// <summary>
	/// Sum of the best scores over every stored record, locked heroes included.
	/// </summary>
	public int GetLootyScore()
	{
        return charactersSaveData.Sum(x => x.Value.highscore);
	}

	public int GetHeroCostumeIndex(Player hero)
	{
		if (!this.charactersSaveData.ContainsKey(hero.id))
		{
			this.charactersSaveData.Add(hero.id, new CharacterSaveDataV2());
		}
		return this.charactersSaveData[hero.id].costumeIndex;
	}

	public void SetHeroCostumeIndex(Player hero, int costumeIndex)
	{
		if (!this.charactersSaveData.ContainsKey(hero.id))
		{
			this.charactersSaveData.Add(hero.id, new CharacterSaveDataV2());
		}
		this.charactersSaveData[hero.id].costumeIndex = costumeIndex;
		SaveData();
	}

	/// <summary>
	/// Levels are stored zero-based and reported one-based, so a new record reads as level 1.
	/// </summary>
	public int GetHeroLevel(Player hero)
	{
		if (!this.charactersSaveData.ContainsKey(hero.id))
		{
			this.charactersSaveData.Add(hero.id, new CharacterSaveDataV2());
		}
		return this.charactersSaveData[hero.id].level + 1;
	}

	public int GetHeroExperience(Player hero)
	{
		if (!this.charactersSaveData.ContainsKey(hero.id))
		{
			this.charactersSaveData.Add(hero.id, new CharacterSaveDataV2());
		}
		return this.charactersSaveData[hero.id].experience;
	}

	/// <summary>
	/// Adds at most one level per call: the excess over the threshold becomes the new experience.
	/// </summary>
	public HeroAddExperienceResult AddExperienceToHero(Player hero, int experienceToAdd)
	{
        int formatedExperience = experienceToAdd;
        // Doubling happens before the max-level check and before the threshold comparison.
        if (PurchaseRewardAvailable(PurchasePackage.PurchaseRewardType.DoubleExperience))
        {
            Debug.Log("Doubling experience earned!");
            formatedExperience *= 2;
        }

		Debug.Log("Adding " + formatedExperience + " experience to " + hero);

		int currentLevel = this.GetHeroLevel(hero);
		// At or above the max level nothing is added and nothing is saved.
		if (currentLevel >= Singleton<PlayerManager>.Instance.GetMaxLevel(hero))
		{
			Debug.Log(hero + " is already max level.");
			return HeroAddExperienceResult.HeroAlreadyMaxLevel;
		}

		// Remaining experience to the next level: at level 2 with a threshold of 100 and 30
		// stored, 70 remain; adding 90 levels up and leaves 20.
		int experienceToLevelUp = Singleton<PlayerManager>.Instance.GetExperienceToLevelUp(currentLevel) - GetHeroExperience(hero);
		if (formatedExperience >= experienceToLevelUp)
		{
			// GetHeroLevel above already added a record if one was missing, so the indexer finds
			// it.
			this.charactersSaveData[hero.id].level++;
			this.charactersSaveData[hero.id].experience = formatedExperience - experienceToLevelUp;
			this.SaveData();
			Debug.Log("Hero leveled up!");
			return HeroAddExperienceResult.LeveledUp;
		}
		else
		{
			this.charactersSaveData[hero.id].experience += formatedExperience;
			this.SaveData();
			return HeroAddExperienceResult.ExperienceAdded;
		}
	}

	/// <summary>
	/// Order follows ResourcesManager.GetAllPlayers; either cheat switch makes every hero count.
	/// </summary>
	public List<Player> GetAllUnlockedPlayers()
	{
		List<Player> ret = new List<Player>();
		List<Player> allPlayers = ResourcesManager.GetAllPlayers();
		for (int i = 0; i < allPlayers.Count; i++)
		{
			if (IsHeroUnlocked(allPlayers[i]))
			{
				ret.Add(allPlayers[i]);
			}
		}
		return ret;
	}

	/// <summary>
	/// Scores of zero or less, and any score during the tutorial, never count. A hero without a
	/// record gets one holding this score right away, so a first positive score always counts.
	/// </summary>
	public bool IsScoreHighscoreForHero(Player player, int score)
	{
		if (score <= 0)
		{
			return false;
		}
		if (TutorialManager.IsTutorialInProgress)
		{
			return false;
		}
		if (this.charactersSaveData.ContainsKey(player.id))
		{
			return score > this.charactersSaveData[player.id].highscore;
		}
		this.charactersSaveData.Add(player.id, new CharacterSaveDataV2
		{
			highscore = score
		});
		return true;
	}

	/// <summary>
	/// Only a new best is written, reported to the leaderboard and analytics, and saved.
	/// </summary>
	public void SaveHighscore(Player player, int score)
	{
		if (IsScoreHighscoreForHero(player, score))
		{
			this.charactersSaveData[player.id].highscore = score;
			Singleton<CollusionManager>.Instance.ReportScoreToLeaderboard(player);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("NewHighscore:" + player.name, score);
			SaveData();
		}
	}

	public void DidRateTheGame()
	{
		this.ratedTheGame = true;
        SaveData();
	}

	/// <summary>
	/// Counts the opening as a quest event; CombineData later compares these counts to choose whose
	/// chest timer to keep.
	/// </summary>
	public void DailyChestOpen()
	{
        Stats.HandleQuestEvent(new QuestEvent(QuestEventType._OpenDailyChest, null, 1));
		SaveData();
	}

	/// <summary>
	/// Account level starts at 1; a stored 0 is read back as 1.
	/// </summary>
	private int level = 1;
	private int levelKeys = 0;
    private int rewardedLevel = 0;
	private int tutorialCompleted;
	private bool ratedTheGame;

	/// <summary>
	/// The stage is stored as its int value.
	/// </summary>
	public void SetTutorialCompleted(TutorialStage completeStage)
	{
		this.tutorialCompleted = (int)completeStage;
		SaveData();
	}

	/// <summary>
	/// The path is the same whether the file is encrypted or not.
	/// </summary>
	public string SaveDataPath
	{
		get
		{
			return Application.persistentDataPath + "/save.dat";
		}
	}

	private int coins;
	private bool askedForNotifications;
	private bool disabledNotifications;
	/// <summary>
	/// False until SaveData succeeds once; the quit and pause handlers check it.
	/// </summary>
	private bool autoSave = false;

	private int? prefLang;

	/// <summary>
	/// Delay passed to CoAnimator.Callback before a pending SyncData callback is answered with
	/// false.
	/// </summary>
	[SerializeField]
	private int syncDataTimeout = 20;

    /// <summary>
    /// Reports the outcome once through a callback. The first successful call downloads and merges
    /// the cloud save; after that each call writes the local save and uploads it.
    /// </summary>
    public void SyncData(Action<bool> callback = null ,bool startTimeout = true, bool forceReload = false)
    {
		// When cloud saves are unsupported, both the pending and the new callback hear false.
		if (!Yodo1Manager.Instance.SaveGameToCloudSupport)
		{
			Debug.LogWarning("Saving game to cloud is not supported!");
            if (this.SyncDataCallback != null)
            {
                SyncDataCallback(false);
                SyncDataCallback = null;
            }
            if (callback != null)
                callback(false);
            return;
		}

		// Return if user is not login
		if (!Yodo1Manager.Instance.UserIsSignedIn())
		{
			// When signed out, only the new callback hears false; a pending one waits for its
			// timeout.
			if (callback != null)
				callback(false);
			return;
		}

		// Filter many button click
		TimeSpan span = System.DateTime.Now - lastSyncTime;
		// Calls less than 10 seconds apart are refused; a negative span, from a clock set back, is
		// let through.
		if (span.TotalSeconds >= 0 && span.TotalSeconds < 10)
		{
			Debug.Log("Wait a moment to syncdata");
			if (callback != null)
				callback(false);
			return;
		}
		// The time is stamped before the work starts, so a failed attempt also blocks retries for
		// 10 seconds.
		lastSyncTime = System.DateTime.Now;

		// Start count down callback
		if(startTimeout)
		{
			// The callback is held in SyncDataCallback and cleared once answered, so success,
			// failure or timeout each reach it at most once; a new call with startTimeout replaces
			// any callback still pending. Without startTimeout the given callback is not stored,
			// and only an earlier pending one is answered.
			SyncDataCallback = callback;
			CoAnimator.Callback(() =>
			{
				if(SyncDataCallback != null)
				{
					SyncDataCallback(false);
					SyncDataCallback = null;
				}	
			}, this.syncDataTimeout);
		}

        // forceReload sends the call down the download path even after cloud data has been loaded.
        if (!forceReload && loadedFromCloud)
        {
            var data = SaveData();
            // A save that could not be written gives no data, and an empty upload would wipe the cloud
            // save: the timeout reports the failure.
            if (data == string.Empty)
                return;
            Yodo1Manager.Instance.SaveGameToCloud(data,
                     (bool success) =>
                     {
						if(SyncDataCallback != null)
						{
							SyncDataCallback(success);
							SyncDataCallback = null;
						}
                     });
        }
        else
        {
	        // A successful download marks the cloud as loaded even when the merge fails, so later
	        // calls take the upload path.
	        Yodo1Manager.Instance.LoadGameFromCloud((bool success, string value) =>
			{
				var combine = false;
				if (success)
				{
					this.loadedFromCloud = true;
					combine = this.CombineData(value);
				}
				// The recursive call takes the upload path without a new timeout, and the upload
				// result answers the callback held from this call.
				if(combine)
				{
					// The merged save goes up at once, past the wait between two syncs.
					lastSyncTime = new DateTime();
					this.SyncData(null, false, false);
				}
				else if (SyncDataCallback != null)
				{
					// A failed download or merge answers the pending callback with false.
					SyncDataCallback(false);
					SyncDataCallback = null;
				}
			});
        }
    }

    /// <summary>
    /// Becomes true after the first successful cloud download and stays true for the session.
    /// </summary>
    private bool loadedFromCloud = false;

    private Action<bool> SyncDataCallback;

    /// <summary>
    /// The default DateTime lets the first sync through the 10-second check.
    /// </summary>
    private DateTime lastSyncTime = new DateTime();
    
    /// <summary>
    /// Merges a cloud save into the live state, keeping the furthest progress from each side.
    /// Returns true when there was nothing to merge or the merge finished, false when the data
    /// could not be parsed or an exception was thrown. The autoSave parameter hides the field of
    /// the same name and only controls the save at the end.
    /// </summary>
    private bool CombineData(string value, bool autoSave = true)
    {
        // Empty cloud data counts as merged, so SyncData goes on to upload the local save.
        if (value == null || value == string.Empty)
        {
            Debug.Log("Empty cloud data, not combine");
            return true;
        }
        try
		{
			SaveDataV2 saveData = this.saveFileUpgradeManager.HandleSaveDataJSON(value);
			if (saveData != null)
			{
				Debug.Log("Combining Data From " + saveData.gameVersion);
                // A higher cloud level wins together with its keys and rewarded level; at equal
                // levels each is maxed, so local 4 keys and cloud 2 keys keep 4; a lower cloud
                // level leaves local progress alone.
                if (this.level < saveData.level)
                {
					this.level = saveData.level;
					this.levelKeys = saveData.levelKeys;
					this.rewardedLevel = saveData.rewardedLevel;
                }
				else if (this.level == saveData.level)
				{
					this.levelKeys = Math.Max(LevelKeys, saveData.levelKeys);
                    this.rewardedLevel = Math.Max(rewardedLevel, saveData.rewardedLevel);
				}

				// Tutorial progress only moves forward, and a running tutorial is told of the new
				// stage.
				if (saveData.completedTutorial > this.tutorialCompleted)
				{
                    this.tutorialCompleted = saveData.completedTutorial;
                    if (TutorialManager.IsTutorialInProgress)
                    {
                        TutorialManager.LoadTutorialCompleted((TutorialStage)this.tutorialCompleted);
                    }
				}

				// Each of these flags marks the first package whose localization id contains the
				// matching text as purchased and rewarded.
				if (saveData.rewardedBonusCoinsForPirate)
				{
					PurchasePackage pirate = this.purchasePackages.Where(x => x.localizationID.IndexOf("player_pirate") >= 0).FirstOrDefault();
					if (pirate != null)
					{
						pirate.purchased = true;
						pirate.rewarded = true;
					}
				}
				if (saveData.rewardedBonusCoinsForDungeonMaster)
				{
					PurchasePackage dungeon = this.purchasePackages.Where(x => x.localizationID.IndexOf("player_dungeon_master") >= 0).FirstOrDefault();
					if (dungeon != null)
					{
						dungeon.purchased = true;
						dungeon.rewarded = true;
					}
				}

                // Purchase flags are OR-ed, so a package bought on either side stays bought.
                if (saveData.purchaseState != null)
				{
					foreach (PackagePurchaseState element in saveData.purchaseState)
					{
						PurchasePackage package = GetPurchasePackage(element.id);
						if (package != null)
						{
							package.purchased |= element.purchased;
							package.rewarded |= element.rewarded;
						}
					}
				}

                // Heroes only in the cloud are added as they are; shared heroes OR their flags and
                // take the larger value of each number, while costume index and play state keep
                // the local value.
                if (saveData.characters != null)
				{
					foreach (KeyValuePair<string, CharacterSaveDataV2> character in saveData.characters)
					{
                        if (!this.charactersSaveData.ContainsKey(character.Key))
						{
                            // cloud character not exist in local, add it.
                            this.charactersSaveData.Add(character.Key, character.Value);
                            Debug.Log("cloud character merge add to local....key: " + character.Key);
						}
						else
						{
                            // cloud character exist in local, merge it.
                            this.charactersSaveData[character.Key].unlocked |= character.Value.unlocked;
                            this.charactersSaveData[character.Key].highscore =
								Math.Max(
                                   this.charactersSaveData[character.Key].highscore,
                                   character.Value.highscore);
                            this.charactersSaveData[character.Key].coinsEarned =
								Math.Max(
                                   this.charactersSaveData[character.Key].coinsEarned, 
                                   character.Value.coinsEarned);
                            this.charactersSaveData[character.Key].announced |= character.Value.announced;
                            this.charactersSaveData[character.Key].inspected |= character.Value.inspected;
                            this.charactersSaveData[character.Key].level = 
								Math.Max(
								   this.charactersSaveData[character.Key].level,
		                           character.Value.level);
							this.charactersSaveData[character.Key].experience =
								Math.Max(
									this.charactersSaveData[character.Key].experience,
                                   character.Value.experience);
						}
					}
				}
				// Each stat keeps the larger count from either side.
				if (saveData.stats != null)
				{
                    if (saveData.stats.statItems != null)
                    {
                        foreach (StatsSaveDataItemV2 statItem in saveData.stats.statItems)
                        {
							if (this.Stats.GetStatAmount(statItem.type, statItem.gridObjectID) < statItem.amount)
							{
                                this.Stats.SetStatAmount(statItem.type, statItem.gridObjectID, statItem.amount);
							}
                        }
                    }
                    if (saveData.stats.dupedBoys != null)
                    {
						foreach (KeyValuePair<string, int> dupedEntry in saveData.stats.dupedBoys)
						{

	                        if (this.Stats.dupedBoys.ContainsKey(dupedEntry.Key))
							{
								this.Stats.dupedBoys[dupedEntry.Key] = Math.Max(this.Stats.dupedBoys[dupedEntry.Key], dupedEntry.Value);
							}
							else
							{
		                        this.Stats.dupedBoys[dupedEntry.Key] = dupedEntry.Value;
							}
						}
                    }
				}
                // The daily chest timer comes from the cloud only when the cloud has opened more
                // daily chests; otherwise the local timer stays.
                if (saveData.stats.GetStatAmount(QuestEventType._OpenDailyChest) > this.Stats.GetStatAmount(QuestEventType._OpenDailyChest))
				{
					if (saveData.dailyChestTimer == 0L)
					{
						this.DailyChestTimer = null;
					}
					else
					{
						this.DailyChestTimer = System.DateTime.FromBinary(saveData.dailyChestTimer);
					}
				}
                // Writing here keeps the merged state on disk before any upload.
                if (autoSave)
                {
                    this.SaveData();
                }
                if (onSyncDataUpdate != null)
                    onSyncDataUpdate();
            }
            else
            {
				Debug.Log("can not sync data,cloud data not exist!!!");
				return false;
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Sync data combine error : " + ex.Message);
			return false;
        }
        return true;
    }

	/// <summary>
	/// Encodes the text as UTF-8 and XORs it with the key bytes; DecryptString reverses it because
	/// XOR with the same key twice restores the input.
	/// </summary>
	public byte[] EncryptString(string str)
	{
		UTF8Encoding utf8Encoding = new UTF8Encoding();
		byte[] bytes = utf8Encoding.GetBytes(str);
		byte[] keyBytes = utf8Encoding.GetBytes(this.sceretKey);
        return this.EncryptBytes(bytes, keyBytes);
	}

	public string DecryptString(byte[] bytes)
	{
		UTF8Encoding utf8Encoding = new UTF8Encoding();
		byte[] keyBytes = utf8Encoding.GetBytes(this.sceretKey);
        var newBytes = this.DecryptBytes(bytes, keyBytes);
        return utf8Encoding.GetString(newBytes);
	}

	/// <summary>
	/// XORs each byte with the key, cycling through it; with a 3-byte key, byte 4 uses key index 1.
	/// The input array is changed in place and returned.
	/// </summary>
	public byte[] EncryptBytes(byte[] src, byte[] key)
	{
		int keyIndex = 0;
		for (int i = 0; i < src.Length; i++)
		{
			if (keyIndex >= key.Length)
				keyIndex = 0;
			// Convert.ToByte cannot overflow here, since XOR of two bytes stays within 0 to 255.
			src[i] = Convert.ToByte((int)src[i] ^ (int)key[keyIndex]);
			keyIndex++;
		}
		return src;
	}

	/// <summary>
	/// Same operation as EncryptBytes, since XOR is its own inverse.
	/// </summary>
	public byte[] DecryptBytes(byte[] src, byte[] key)
	{
		return this.EncryptBytes(src, key);
	}

    /// <summary>
    /// 恢复购买时，调整离线保存未保存的奖励。
    /// </summary>
    /// <param name="packageId">Package identifier.</param>
    public void PackageBonusReward(string packageId)
    {
        var package = GetPurchasePackage(packageId);
        // Only a package that is purchased and not yet rewarded pays; any other state is only
        // logged.
        if (package == null || !package.purchased || package.rewarded)
        {
            // 找不到该package或未购买
            Debug.LogWarning("can not find package " + packageId + " or can not reward");
            return;
        }
        // A package with no bonus coins is still marked rewarded, so it is not considered again.
        if (package.bonus > 0)
        {
            var name = Singleton<InterfaceManager>.Instance.GetLocalizedString(package.localizationID);
            Debug.Log("reward package bonus : " + name);
            AddCoins(package.bonus, CoinSourceReason.PurchaseBonus, name);
        }
        package.rewarded = true;
        SaveData();
    }

	/// <summary>
	/// Returns false when there is no file, the contents cannot be parsed, or reading fails before
	/// a save is parsed; Start answers false by writing a fresh save.
	/// </summary>
	private bool TryLoadSaveData()
	{
		SaveDataV2 saveData = null;
		try
		{
			if (File.Exists(this.SaveDataPath))
			{
				string json;
				// With encryption on, the bytes are XOR-decoded before parsing.
				if (this.isEncrypt)
				{
					byte[] encrypted = File.ReadAllBytes(this.SaveDataPath);
					json = this.DecryptString(encrypted);
					saveData = this.saveFileUpgradeManager.HandleSaveDataJSON(json);

                    if (saveData == null && mergeUnencrypt)
                    {
						Debug.LogWarning("Load data failed, try to load without decrypt");
						json = File.ReadAllText(this.SaveDataPath, Encoding.UTF8);
						saveData = this.saveFileUpgradeManager.HandleSaveDataJSON(json);
                    }
				}
				else
				{
					json = File.ReadAllText(this.SaveDataPath, Encoding.UTF8);
					saveData = this.saveFileUpgradeManager.HandleSaveDataJSON(json);
				}
				if (saveData == null)
				{
                    Debug.LogError("SaveData was unrecoverable from saveFileUpgradeManager.HandleSaveDataJSON! Oh boy...");
					return false;
				}
				// A stored level of 0 resets level, keys and rewarded level to a fresh start.
				if (saveData.level == 0)
				{
                    this.level = 1;
					this.levelKeys = 0;
                    this.rewardedLevel = 0;
				}
				else
				{
					this.level = saveData.level;
                    this.levelKeys = saveData.levelKeys;
                    this.rewardedLevel = saveData.rewardedLevel;
				}
				this.coins = saveData.coins;
				this.CurrentCharacterID = saveData.currentCharacter;
				// The stored dictionaries and option objects are taken as they are, replacing the
				// ones in memory.
				this.charactersSaveData = saveData.characters;
                this.optionSettings = saveData.optionSettings;
                this.prefLang = saveData.preferredLanguage;
				this.Stats = saveData.stats;
                this.askedForNotifications = saveData.askedForNotifications;
                this.disabledNotifications = saveData.disabledNotifications;
				if (saveData.dailyChestTimer == 0L)
				{
					this.DailyChestTimer = null;
				}
				else
				{
					this.DailyChestTimer = System.DateTime.FromBinary(saveData.dailyChestTimer);
				}
                // Same package flag handling as in CombineData.
                if (saveData.rewardedBonusCoinsForPirate)
                {
                    PurchasePackage pirate = this.purchasePackages.Where(x => x.localizationID.IndexOf("player_pirate") >= 0).FirstOrDefault();
                    if (pirate != null)
                    {
                        pirate.purchased = true;
                        pirate.rewarded = true;
                    }
                }
                if (saveData.rewardedBonusCoinsForDungeonMaster)
                {
                    PurchasePackage dungeon = this.purchasePackages.Where(x => x.localizationID.IndexOf("player_dungeon_master") >= 0).FirstOrDefault();
                    if (dungeon != null)
                    {
                        dungeon.purchased = true;
                        dungeon.rewarded = true;
                    }
                }
                // Loaded purchase flags are OR-ed into the inspector values, never cleared.
                if (saveData.purchaseState != null)
				{
					foreach (PackagePurchaseState element in saveData.purchaseState)
					{
						PurchasePackage package = GetPurchasePackage(element.id);
						if (package != null)
						{
							package.purchased |= element.purchased;
							package.rewarded |= element.rewarded;
						}
					}
				}

                // A save without configs keeps whatever configs were set before loading.
                if (saveData.dynamicConfigs != null)
                {
                    dynamicConfigs = saveData.dynamicConfigs;
				}
				// A missing stats block becomes an empty one, so later stat calls have an object.
				if (this.Stats == null)
				{
					this.Stats = new StatsSaveDataV2(null, null);
				}
				QuestsManager.LoadQuests(saveData.quests);
				Singleton<InterfaceManager>.instance.LoadPreferredLanguage(this.PreferredLanguage);
				Singleton<RecordingManager>.Instance.LoadSettings(this.optionSettings);
				this.tutorialCompleted = saveData.completedTutorial;
				if (this.level > 2 || saveData.completedTutorial == 1)
				{
					// 0.3.6 already passed first Demo level, so skip the tutorial.
					this.tutorialCompleted = 5;
				}
				if (TutorialManager.IsTutorialInProgress)
				{
                    TutorialManager.LoadTutorialCompleted((TutorialStage)this.tutorialCompleted);
				}
				Singleton<QualityManager>.Instance.LoadQualityLevel(this.optionSettings.quality);
				Singleton<AudioManager>.Instance.LoadSettings(this.optionSettings);
				// ratedTheGame is kept only for saves from the same game version, so a version
				// change allows the rating prompt again.
				if (saveData.gameVersion != Singleton<CollusionManager>.Instance.VersionNumber)
				{
					this.ratedTheGame = false;
				}
				else
				{
					this.ratedTheGame = saveData.ratedTheGame;
				}
				Singleton<PlayerManager>.Instance.RefreshSecretHeroes();
				// Listeners get the loaded coin balance and level at once.
				if (this.onCoinsChanged != null)
				{
					this.onCoinsChanged(this.coins);
				}
				if (this.onLevelChanged != null)
				{
	                this.onLevelChanged(this.level);
				}
				// Default unlocks run after stats and purchases are loaded, and save and sync only
				// if a starting hero was still locked.
				this.EnsureDefaultsAreUnlocked();
				if (this.requireResavingAfterInitialLoad)
				{
					this.SaveData();
				}
                // Missed level rewards are paid, and the file saved, on every successful load.
                this.ReissueRewardedLevel();
				this.LoadSettings();
				// One delayed pass, skipped while the tutorial runs, unlocks every hero of each
				// purchased package and pays any unpaid bonus once; the rewarded flag set here
				// reaches the file with a later save.
				CoAnimator.Callback(() =>
				{
					if (!TutorialManager.IsTutorialInProgress)
					{
						foreach (PurchasePackage package in purchasePackages)
						{
							if (package.purchased)
							{
                                //unlock special characters
								var packageName = Singleton<InterfaceManager>.Instance.GetLocalizedString(package.localizationID);
								foreach (var special in package.players)
								{
									if (!IsHeroUnlocked(special))
							        {
										Debug.Log("unlock hero : " + special + ", in package : " + packageName);
										UnlockSpecificCharacter(special);
							        }
								}
                                //reward package bonus
								
								if (!package.rewarded)
								{
									if (package.bonus > 0)
									{
										Debug.Log("reward package bonus : " + packageName);
										AddCoins(package.bonus, CoinSourceReason.PurchaseBonus, packageName + " Fix");
									}
									package.rewarded = true;
								}
							}
						}
					}
				}, 1f);
				return true;
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Could not load save file...");
			Debug.LogError(ex.Message);
			// A save that was read is not taken for no save: the caller would write a new one over it.
			return saveData != null;
		}
		return false;
	}

	private void LoadSettings()
	{
	}

	/// <summary>
	/// Resets account level and coins in memory only; nothing is saved, and hero data is kept.
	/// </summary>
	public void ResetTutorial()
	{
		this.level = 1;
        this.levelKeys = 0;
        this.rewardedLevel = 0;
		this.coins = this.coinsForNewPlayer;
	}

	/// <summary>
	/// Each flag picks what is reset, and the file is saved in every case. Resetting unlocks
	/// rebuilds all hero records from defaults, dropping scores and levels; both unlock and
	/// starting-character resets send the selection back to "random". resetStartup also resets
	/// StartupManager.
	/// </summary>
	public void ResetSaveData(bool resetCoins, bool resetUnlocked, bool resetStartingCharacter, bool resetStartup)
	{
		if (resetCoins)
		{
			this.coins = this.coinsForNewPlayer;
		}
		if (resetUnlocked)
		{
			this.charactersSaveData = this.GetDefaultUnlocks();
		}
		if (resetUnlocked || resetStartingCharacter)
		{
			CurrentCharacterID = "random";
		}
		Debug.Log("Resetting save file...");
		SaveData();
		Debug.Log("Save file successfully reset at location: '" + this.SaveDataPath + "'");
		if (resetCoins && this.onCoinsChanged != null)
		{
			this.onCoinsChanged(this.coins);
		}
		// Runs after the save, so a starting hero unlocked here triggers a second save.
		this.EnsureDefaultsAreUnlocked();
		if (resetStartup)
		{
			StartupManager.instance.Reset();
		}
	}

	public void SetQualitySetting(QualityOptionSetting setting)
	{
		this.optionSettings.quality = setting;
		this.SaveData();
	}

	public void ResaveOptions()
	{
		this.SaveData();
	}

	/// <summary>
	/// Serialises all live state into one SaveDataV2 and writes it in full. Returns the JSON, or an
	/// empty string when serialising or writing throws, which SyncData treats as nothing to upload.
	/// </summary>
	private string SaveData()
	{
		Debug.Log("Data Saving...");
		// Editor runs write indented JSON; player builds write compact JSON.
		Formatting formatting = Application.isEditor ? Formatting.Indented : Formatting.None;
		try
		{
			// Only packages already rewarded are written, with their purchased flag; a null timer
			// is written as 0, matching how loading reads 0.
			string json = JsonConvert.SerializeObject(new SaveDataV2(3, Singleton<CollusionManager>.Instance.VersionNumber, 
			                                                               this.level, this.levelKeys, this.rewardedLevel, this.coins,
			                                                               this.tutorialCompleted,
			                                                               this.ratedTheGame, this.CurrentCharacterID,
			                                                               this.charactersSaveData, this.optionSettings,
			                                                               QuestsManager.GetQuestsSaveData(),
			                                                               Stats, this.PreferredLanguage,
			                                                               this.askedForNotifications, this.disabledNotifications,
			                                                               this.DailyChestTimer == null ? 0 : this.DailyChestTimer.Value.ToBinary(),
			                                                               this.purchasePackages.Where(x => x.rewarded).Select(x => new PackagePurchaseState(x.id, x.purchased, x.rewarded)).ToList(),
                                                                           this.dynamicConfigs, false, false), formatting);
			// Encrypted saves get a plain-text copy beside them in the editor only.
			if (this.isEncrypt)
			{
				File.WriteAllBytes(this.SaveDataPath, this.EncryptString(json));
				if (Application.isEditor)
				{
					File.WriteAllText(this.SaveDataPath + ".txt", json, Encoding.UTF8);
				}
			}
			else
			{
				File.WriteAllText(this.SaveDataPath, json, Encoding.UTF8);
			}
			// Quit and pause saves are enabled from here on.
			this.autoSave = true;

            return json;
		}
		catch (Exception ex)
		{
			Debug.LogError("Coud not create save file...");
			Debug.LogError(ex.Message);
		}
        return string.Empty;
	}

	/// <summary>
	/// Takes the unlock cost unless useCoins is false, then picks among heroes that are in the
	/// vending machine or already unlocked, so the coins can buy a repeat.
	/// </summary>
	public PlayerUnlockResult UnlockNewRandomCharacter(bool useCoins = true)
	{
		if (useCoins)
		{
			if (!this.CanAffordToUnlockCharacter)
			{
				return new PlayerUnlockResult(PlayerUnlockResultType.CannotAfford, null);
			}
			this.RemoveCoins(this.coinsToUnlockCharacters, CoinSinkReason.HeroRaffle, null);
		}

        // With the SameGacha cheat on, the raffle returns the selected hero through
        // UnlockSpecificCharacter; coins already taken stay spent, and onPlayerUnlocked does not
        // fire.
        if (CheatsManager.GetSwitch(CheatSwitchType.SameGacha))
        {
            var selectPlayer = ResourcesManager.GetAllPlayers().Where(x => x.id == CurrentCharacterID).FirstOrDefault();
            if (selectPlayer != null)
                return this.UnlockSpecificCharacter(this.CurrentCharacterID);
        }

		Player player = (from x in ResourcesManager.GetAllPlayers() where x.availableInVendingMachine || IsHeroUnlocked(x) select x).ToList().Random();
		bool isAlreadyUnlocked = IsHeroUnlocked(player);
		// This sink event reports the unlock cost even when useCoins is false.
		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink,
		                                           "Gold", this.coinsToUnlockCharacters, "HeroRaffle",
		                                           isAlreadyUnlocked ? "OldHero" : "NewHero");

		PlayerUnlockResult unlockResult;
		if (isAlreadyUnlocked)
		{
			unlockResult = new PlayerUnlockResult(PlayerUnlockResultType.OldCharacterUnlocked, player);
		}
		else
		{
			List<Player> all = ResourcesManager.GetAllPlayers();
			var unlocked = from x in all where this.IsHeroUnlocked(x) select x;
			// Reports the unlocked share of all heroes before this unlock is recorded, for example
			// 6 of 20 as 0.3.
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("UnlockedHeroes", (float)unlocked.Count() / all.Count());
            UnlockCharacterSaveDataAndSave(player.id);
			unlockResult = new PlayerUnlockResult(PlayerUnlockResultType.NewCharacterUnlocked, player);
		}
		if (this.onPlayerUnlocked != null)
		{
			this.onPlayerUnlocked(unlockResult);
		}
        // Runs for repeats too; after a new unlock the helper has already called SyncData, so this
        // call usually falls inside the 10-second window.
        SyncData(null);
		return unlockResult;
	}

	/// <summary>
	/// An unknown id logs an error and comes back as CannotAfford with no player; no coins are
	/// involved either way.
	/// </summary>
	public PlayerUnlockResult UnlockSpecificCharacter(string id)
	{
        var player = ResourcesManager.GetAllPlayers().Where(x => x.id == id).FirstOrDefault();
        if (player != null)
		{
            PlayerUnlockResult unlockResult;
			if (IsHeroUnlocked(id))
    		{
    			unlockResult = new PlayerUnlockResult(PlayerUnlockResultType.OldCharacterUnlocked, player);
			}
			else
			{
                UnlockCharacterSaveDataAndSave(id);
				unlockResult = new PlayerUnlockResult(PlayerUnlockResultType.NewCharacterUnlocked, player);
			}
            SyncData(null);
            return unlockResult;
		}
		Debug.LogError("Attempted to buy unknown character with id: " + id);
		return new PlayerUnlockResult(PlayerUnlockResultType.CannotAfford, null);
	}

    /// <summary>
    /// Marks the hero unlocked and in InfoUpdated state, creating the record if needed, and returns
    /// true only when the hero was not unlocked before. A new record is also marked announced; an
    /// existing record keeps its announced flag.
    /// </summary>
    private bool UnlockCharacterSaveDataAndSave(string id, bool save = true)
    {
		bool newUnlock = false;

        if (this.charactersSaveData.ContainsKey(id) && !this.charactersSaveData[id].unlocked)
        {
            var characterData = this.charactersSaveData[id];
            characterData.unlocked = true;
            characterData.state = CharacterPlayState.InfoUpdated;
            this.charactersSaveData[id] = characterData;
			newUnlock = true;
        }
        else if (!this.charactersSaveData.ContainsKey(id))
        {
            this.charactersSaveData.Add(id, new CharacterSaveDataV2
                    {
					unlocked = true,
					announced = true,
					state = CharacterPlayState.InfoUpdated
                    });
			newUnlock = true;
        }

        // save false lets a caller batch several unlocks into one write; the sync below still runs
        // for each new unlock.
        if (save)
        {
            SaveData();
        }

		if (newUnlock)
		{
			int unlockedCount = GetAllUnlockedPlayers().Count;
			// Every third unlocked hero, for example at 3, 6 or 9, raises the rating prompt unless
			// the game was rated.
			if (unlockedCount % 3 == 0)
			{
				ShouldShowRateTheGame = !ratedTheGame;
			}
            // From five unlocked heroes on, each new unlock reports the achievement step.
            if (GetAllUnlockedPlayers().Count >= 5)
            {
                Yodo1Manager.Instance.UnlockAchievementStep(AchievementType.BigFamily, -1);
            }
			SyncData(null);
		}

        return newUnlock;
    }

	/// <summary>
	/// The id is stored as given; SelectedPlayer falls back to random if it is unknown or locked.
	/// </summary>
	public void SetSelectedPlayer(string id)
	{
		this.CurrentCharacterID = id;
		SaveData();
	}

	public bool IsHeroUnlocked(Player player)
	{
		return this.IsHeroUnlocked(player.id);
	}

	/// <summary>
	/// True under either cheat, for a saved unlocked record, or for the id configured as
	/// randomCharacterID.
	/// </summary>
	public bool IsHeroUnlocked(string playerId)
	{
		return this.allCharactersUnlockedCheat || CheatsManager.GetSwitch(CheatSwitchType.UnlockAllHeros) || (this.charactersSaveData.ContainsKey(playerId) && this.charactersSaveData[playerId].unlocked) || playerId == this.randomCharacterID;
	}

	/// <summary>
	/// Decrements the count kept in the option settings and saves.
	/// </summary>
	public void UseFreeCredit()
	{
		this.optionSettings.freeCreditsLeft--;
		SaveData();
	}
}
