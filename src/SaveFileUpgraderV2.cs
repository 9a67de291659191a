using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// Upgrades saves of version 0 or 1 to version 2.
/// </summary>
public class SaveFileUpgraderV2 : SaveFileUpgraderBase
{
    SaveDataV2 saveData;


    public SaveFileUpgraderV2()
    {
        acceptedVersions = new int[] { 0, 1 };
        outputVersion = 2;
    }

    /// <summary>
    /// True only when the JSON parses as SaveDataV2 and is already at version 2. A parse failure is
    /// logged and gives false.
    /// </summary>
    public bool IsJSONAppropriate(string json)
    {
        SaveDataV2 data = TryGetSaveData(json);
        return data != null && data.version == outputVersion;
    }

    /// <summary>
    /// Returns a modern save version from an outdated format
    /// </summary>
    public override string ConvertJSONToNewFormat(string oldJSON)
    {        
        UnityEngine.Debug.Log("Upgrading old save format to version " + outputVersion);

        SaveDataV2 result = ConvertOldJSONToSaveDataV2(oldJSON);
        result.version = outputVersion;

        return JsonConvert.SerializeObject(result);
    }

    /// <summary>
    /// Converts the JSON format from SaveDataV1 to SaveDataV2
    /// </summary>
    /// <param name="saveJSON">A string of json data representing a SaveDataV1</param>
    /// <returns>A save object of the new SaveDataV2 format</returns>
    public SaveDataV2 ConvertOldJSONToSaveDataV2(string saveJSON)
    {
        // Only coins, currentCharacter and per-character unlock flags carry over. Options, quests
        // and stats start from fixed defaults.
        SaveDataV1 oldSave = JsonConvert.DeserializeObject<SaveDataV1>(saveJSON);

        Dictionary<string, CharacterSaveDataV2> charactersUnlockedNew = new Dictionary<string, CharacterSaveDataV2>();
        // A save with no charactersUnlocked carries no unlocks over.
        foreach (var kvp in oldSave.charactersUnlocked ?? new Dictionary<string, bool>())
        {
            var characterData = new CharacterSaveDataV2();
            characterData.unlocked = kvp.Value;
            charactersUnlockedNew.Add(kvp.Key, characterData);
        }

        OptionsSaveDataV2 defaultOptions = new OptionsSaveDataV2(QualityOptionSetting.Unspecified, 5, false, false, false);
        QuestSaveDataV2 defaultQuests = new QuestSaveDataV2("1.0", null, 0, 0);

        return new SaveDataV2(outputVersion, "1.0.0", 1, 0, 1,
                              oldSave.coins, 0, false, oldSave.currentCharacter, charactersUnlockedNew, defaultOptions, defaultQuests,
                              new StatsSaveDataV2());
    }

    /// <summary>
    /// Parse failures are logged and return null instead of throwing.
    /// </summary>
    public SaveDataV2 TryGetSaveData(string saveJSON)
    {
        try
        {
            return JsonConvert.DeserializeObject<SaveDataV2>(saveJSON);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("Could not TryGetSaveData. " + e.Message);
            return null;
        }
    }

}
