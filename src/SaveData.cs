/*
 * Plain serializable records for saved player state: per-character progress, option settings,
 * quest state, stat counters and package purchase flags. Each class is a bag of public fields, and
 * its parameterized constructor copies every argument into the field of the same name without
 * checking it. Newtonsoft.Json reads and writes these public fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Newtonsoft.Json;

[Serializable]
public class CharacterSaveDataV2
{

    public bool unlocked;
    public bool announced;
    public bool inspected;
    

    public CharacterPlayState state;

    public int highscore, coinsEarned, level, experience;
    
    public int costumeIndex;
    /// <summary>
    /// Leaves every field at its default: false flags, zero counts and the enum's default value.
    /// </summary>
    public CharacterSaveDataV2()
    {

    }
    /// <summary>
    /// Json.NET calls this constructor when deserializing, matching JSON property names to
    /// parameter names regardless of case. Without the attribute, the parameterless constructor
    /// would be the one used.
    /// </summary>
    [JsonConstructor]
    public CharacterSaveDataV2(bool unlocked, int highscore, int coinsEarned, bool announced, bool inspected, CharacterPlayState state, int level, int experience, int costumeIndex)
    {
        this.unlocked = unlocked;
        this.highscore = highscore;
        this.coinsEarned = coinsEarned;
        this.announced = announced;
        this.inspected = inspected;
        this.state = state;
        this.level = level;
        this.experience = experience;
        this.costumeIndex = costumeIndex;
    }
}
[Serializable]
public class OptionsSaveDataV2
{

    public QualityOptionSetting quality;
    public int freeCreditsLeft;
    /// <summary>
    /// When the JSON lacks this property, Json.NET fills in true rather than leaving false.
    /// </summary>
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool enabledRecording;
    public bool mutedSounds, mutedMusic;
    /// <summary>
    /// This is the class's only constructor, so Json.NET uses it and binds its parameters by name.
    /// </summary>
    public OptionsSaveDataV2(QualityOptionSetting quality, int freeCreditsLeft, bool enabledRecording, bool mutedSounds, bool mutedMusic)
    {
        this.quality = quality;
        this.freeCreditsLeft = freeCreditsLeft;
        this.enabledRecording = enabledRecording;
        this.mutedSounds = mutedSounds;
        this.mutedMusic = mutedMusic;
    }
}
[Serializable]
public class QuestSaveDataV2
{

    public List<Quest> quests;
    
    public long endTime;
    public long lastCooldownSkip;
    public string version;
    public QuestSaveDataV2(string version, List<Quest> quests, long endTime, long lastCooldownSkip)
    {
        this.version = version;
        this.quests = quests;
        this.endTime = endTime;
        this.lastCooldownSkip = lastCooldownSkip;
    }
}
[Serializable]
public class StatsSaveDataItemV2
{
    public QuestEventType type;
    public string gridObjectID;
    public int amount;
    public StatsSaveDataItemV2(QuestEventType type, string gridObjectID, int amount)
    {
        this.type = type;
        this.gridObjectID = gridObjectID;
        this.amount = amount;
    }
}

[Serializable]
public class PackagePurchaseState
{
    public string id;
    public bool purchased;
    public bool rewarded;
    /// <summary>
    /// Keeps purchased and rewarded as two independent flags, and the constructor does not check
    /// either one against the other.
    /// </summary>
    public PackagePurchaseState(string id, bool purchased, bool rewarded)
    {
        this.id = id;
        this.purchased = purchased;
        this.rewarded = rewarded;
    }
}
