using System.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// Parses with the newest upgrader and walks older saves through registered converters until the
/// version equals the current output version.
/// </summary>
public class SaveFileUpgradeManager
{
    List<SaveFileUpgraderBase> upgraders = new List<SaveFileUpgraderBase>();

    //Make sure this class always matches the current version output because we'll inherit from this one as we add newer one for new versions
    SaveFileUpgraderV3 latestUpgrader = new SaveFileUpgraderV3();

    public SaveFileUpgradeManager()
    {
        //These all must be instantiated in force because otherwise SaveFileUpgraderV2 will never be 
        //used because we reference a SaveFileUpgraderV3 clas
        upgraders.Add(new SaveFileUpgraderV2());
        upgraders.Add(new SaveFileUpgraderV3());
    }
    /// <summary>
    /// Returns latest save data from incoming save file by applying different upgrader classes repeatedly
    /// </summary>
    public SaveDataV2 HandleSaveDataJSON(string saveFileJSON)
    {
        // Any version is parsed with the latest reader; only its version field matters before
        // conversion.
        var saveData = latestUpgrader.TryGetSaveData(saveFileJSON);

        if (saveData == null)
        {
            UnityEngine.Debug.LogError("error Save Data : " + saveFileJSON) ;
            return null;
        }
        if (saveData.version == latestUpgrader.outputVersion)
            return saveData;

        var modifiedJSON = saveFileJSON;
        var startVersion = saveData.version;
      
        int tryCount = 0;
        do
        {
            // First upgrader whose acceptedVersions holds the version wins, so list order decides
            // overlaps.
            var applicableUpgrader = upgraders.Where(x => x.acceptedVersions.Contains(saveData.version)).FirstOrDefault();
            if (applicableUpgrader == null)
            {
                UnityEngine.Debug.LogError("Could not find applicable save data upgrader for version number: " + saveData.version);
                return null;
            }
                
            modifiedJSON = applicableUpgrader.ConvertJSONToNewFormat(modifiedJSON);

            // Reparse after each conversion; the loop ends only when the reported version reaches
            // the output version.
            saveData = latestUpgrader.TryGetSaveData(modifiedJSON);

            tryCount++;
            // Stops a converter that never advances the version from looping forever; 100
            // conversions is the cap.
            if (tryCount >= 100)
            {
                UnityEngine.Debug.LogError("Could not upgrade savedata from version " + startVersion + " to " + latestUpgrader.outputVersion + " after 100 attempts");
                return null;
            }

        } while (saveData.version != latestUpgrader.outputVersion);

        return saveData;
    }
}
