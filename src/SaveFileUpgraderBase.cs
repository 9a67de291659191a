using UnityEngine;

public abstract class SaveFileUpgraderBase  {

    /// <summary>
    /// Versions this converter reads; the manager picks the first match.
    /// </summary>
    public int[] acceptedVersions;
    public int outputVersion;

    /// <summary>
    /// Converts old save file JSON to output version and returns new save file JSON.
    /// </summary>
    public abstract string ConvertJSONToNewFormat(string oldJSON);

}
