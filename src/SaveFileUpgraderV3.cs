using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// Takes version 2 and writes version 3 in the same SaveDataV2 shape.
/// </summary>
public class SaveFileUpgraderV3 : SaveFileUpgraderBase
{
    SaveDataV2 saveData;


    public SaveFileUpgraderV3()
    {
        acceptedVersions = new int[] { 2 };
        outputVersion = 3;
    }

    /// <summary>
    /// True only for JSON already at version 3. A parse failure is logged and gives false.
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

        SaveDataV2 result = ConvertOldJSONToSaveDataV3(oldJSON);
        result.version = outputVersion;

        return JsonConvert.SerializeObject(result);
    }

    /// <summary>
    /// Replaces the old save data with a fresh save in the new format
    /// </summary>
    /// <param name="saveJSON">A string of json data in the old format; its contents are not carried over</param>
    /// <returns>A fresh save object in the SaveDataV2 format</returns>
    public SaveDataV2 ConvertOldJSONToSaveDataV3(string saveJSON)
    {
        // Nothing is read from saveJSON. Coins, current character and unlocks are reset, and the
        // option defaults differ from those of the V2 upgrader.
        Dictionary<string, CharacterSaveDataV2> charactersUnlockedNew = new Dictionary<string, CharacterSaveDataV2>();

        OptionsSaveDataV2 defaultOptions = new OptionsSaveDataV2(QualityOptionSetting.Unspecified, 2, true, false, false);
        QuestSaveDataV2 defaultQuests = new QuestSaveDataV2("1.0", null, 0, 0);

        return new SaveDataV2(outputVersion, "1.0.0", 1, 0, 1, 
                              0, 0, false, null, charactersUnlockedNew, defaultOptions, defaultQuests,
                              new StatsSaveDataV2());
    }

    /// <summary>
    /// Parse failures are logged and return null.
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
