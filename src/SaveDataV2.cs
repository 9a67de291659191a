using System;
using System.Collections.Generic;

/// <summary>
/// The whole save file. Versions 2 and 3 share this shape; the upgraders fill only the first
/// thirteen values and leave the rest at their defaults.
/// </summary>
[Serializable]
public class SaveDataV2
{
    public int version;
    public string gameVersion;

    public int level, levelKeys, rewardedLevel;
    public int coins;
    public int completedTutorial;
    public bool ratedTheGame;
    public string currentCharacter;

    public Dictionary<string, CharacterSaveDataV2> characters;
    public OptionsSaveDataV2 optionSettings;
    public QuestSaveDataV2 quests;
    public StatsSaveDataV2 stats;

    public int? preferredLanguage;
    public bool askedForNotifications, disabledNotifications;
    public long dailyChestTimer;
    public List<PackagePurchaseState> purchaseState;
    public Dictionary<string, Dictionary<string, object>> dynamicConfigs;

    public bool rewardedBonusCoinsForPirate, rewardedBonusCoinsForDungeonMaster;
    /// <summary>
    /// With no parameterless constructor, Json.NET builds this through this constructor, matching
    /// JSON keys to parameter names; a missing key passes null, zero or false.
    /// </summary>
    public SaveDataV2(int version, string gameVersion, int level, int levelKeys, int rewardedLevel, int coins, int completedTutorial,
                      bool ratedTheGame, string currentCharacter, Dictionary<string, CharacterSaveDataV2> characters,
                      OptionsSaveDataV2 optionSettings, QuestSaveDataV2 quests, StatsSaveDataV2 stats,
                      int? preferredLanguage = null, bool askedForNotifications = false, bool disabledNotifications = false,
                      long dailyChestTimer = 0, List<PackagePurchaseState> purchaseState = null,
                      Dictionary<string, Dictionary<string, object>> dynamicConfigs = null,
                      bool rewardedBonusCoinsForPirate = false, bool rewardedBonusCoinsForDungeonMaster = false)
    {
        this.version = version;
        this.gameVersion = gameVersion;
        this.level = level;
        this.levelKeys = levelKeys;
        this.rewardedLevel = rewardedLevel;
        this.coins = coins;
        this.completedTutorial = completedTutorial;
        this.ratedTheGame = ratedTheGame;
        this.currentCharacter = currentCharacter;
        this.characters = characters;
        // A first save has no options yet: it starts from the current defaults.
        this.optionSettings = optionSettings ?? new OptionsSaveDataV2(QualityOptionSetting.Unspecified, 2, true, false, false);
        this.quests = quests;
        this.stats = stats;
        this.preferredLanguage = preferredLanguage;
        this.askedForNotifications = askedForNotifications;
        this.disabledNotifications = disabledNotifications;
        this.dailyChestTimer = dailyChestTimer;
        this.purchaseState = purchaseState;
        this.dynamicConfigs = dynamicConfigs;
        this.rewardedBonusCoinsForPirate = rewardedBonusCoinsForPirate;
        this.rewardedBonusCoinsForDungeonMaster = rewardedBonusCoinsForDungeonMaster;
    }
}
