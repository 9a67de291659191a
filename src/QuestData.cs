/*
 * Static quest definition parsed from one tab-separated row. It holds per-difficulty candidate
 * lists from which GetParam1 draws a random number and GetParam2 draws a random target string.
 * Depending on PlayerType, GetParam2 may instead draw from all players or from unlocked heroes.
 * GetRewardKey maps a difficulty to a key count, and HasData tells whether a difficulty has usable
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class QuestData
{
    [ReadOnly]
    public int Id;
    [ReadOnly]
    public QuestEventType Type;
    [ReadOnly]
    public QuestGroupType GroupType;
    [ReadOnly]
    public QuestClearType ClearType;
    [ReadOnly]
    public int PreQuestId;
    [ReadOnly]
    public QuestReviveType ReviveType;
    [ReadOnly]
    public QuestPlayerType PlayerType;
    [ReadOnly]
    public Dictionary<QuestDifficulty, List<int>> Param1;
    [ReadOnly]
    public Dictionary<QuestDifficulty, List<string>> Param2;
    [ReadOnly]
    public string LocalizationId;

    public QuestData(string dataString)
    {
        // Expected columns: Id, Type name, GroupType name, PreQuestId (blank means 0), ClearType,
        // ReviveType and PlayerType as integers, Param1 Easy/Medium/Hard, Param2 Easy/Medium/Hard,
        // LocalizationId, which makes 14 in all.
        var data = dataString.Split('\t').ToArray();

        // A short row leaves only Type and GroupType set to Unknown; Param1 and Param2 stay null,
        // so HasData and the GetParam methods would throw on such an object.
        if (data.Length < 14)
        {
            this.Type = QuestEventType.Unknown;
            this.GroupType = QuestGroupType.Unknown;
            return;

        }

        int i = 0;

        Id = Convert.ToInt32(data[i]);
        i++;

        // Names must match enum members exactly; an unknown name is logged and mapped to Unknown
        // rather than throwing.
        if (Enum.IsDefined(typeof(QuestEventType), data[i]))
        {
            Type = (QuestEventType)Enum.Parse(typeof(QuestEventType), data[i]);
        }
        else
        {
            Type = QuestEventType.Unknown;
            UnityEngine.Debug.LogWarning("Undefined Type : " + data[i]);
        }
        i++;

        if (Enum.IsDefined(typeof(QuestGroupType), data[i]))
        {
            GroupType = (QuestGroupType)Enum.Parse(typeof(QuestGroupType), data[i]);
        }
        else
        {
            GroupType = QuestGroupType.Unknown;
            UnityEngine.Debug.LogWarning("Undefined GroupType : " + data[i]);
        }
        i++;


        if (data[i] == string.Empty)
            PreQuestId = 0;
        else
            PreQuestId = Convert.ToInt32(data[i]);
        i++;

        ClearType = (QuestClearType)Convert.ToInt32(data[i]);
        i++;

        ReviveType = (QuestReviveType)Convert.ToInt32(data[i]);
        i++;

        PlayerType = (QuestPlayerType)Convert.ToInt32(data[i]);

        Param1 = new Dictionary<QuestDifficulty, List<int>>();
        i++;
        // Blank entries are dropped, so "" gives an empty list and "5,,10" gives [5, 10]; a
        // non-numeric entry throws FormatException.
        Param1[QuestDifficulty.Easy] = data[i].Split(',').Where(x => x != string.Empty).Select(x => Convert.ToInt32(x)).ToList();
        i++;
        Param1[QuestDifficulty.Medium] = data[i].Split(',').Where(x => x != string.Empty).Select(x => Convert.ToInt32(x)).ToList();
        i++;
        Param1[QuestDifficulty.Hard] = data[i].Split(',').Where(x => x != string.Empty).Select(x => Convert.ToInt32(x)).ToList();

        Param2 = new Dictionary<QuestDifficulty, List<string>>();
        i++;
        Param2[QuestDifficulty.Easy] = data[i].Split(',').Where(x => x != string.Empty).ToList();
        i++;
        Param2[QuestDifficulty.Medium] = data[i].Split(',').Where(x => x != string.Empty).ToList();
        i++;
        Param2[QuestDifficulty.Hard] = data[i].Split(',').Where(x => x != string.Empty).ToList();

        i++;
        LocalizationId = data[i];
    }

    /// <summary>
    /// Easy gives 1, Medium 2 and Hard 3; any other value falls back to 1.
    /// </summary>
    public int GetRewardKey(QuestDifficulty diff)
    {
        switch (diff)
        {
            case QuestDifficulty.Easy:
                return 1;
            case QuestDifficulty.Medium:
                return 2;
            case QuestDifficulty.Hard:
                return 3;
        }
        return 1;
    }

    public int GetParam1(QuestDifficulty diff)
    {
        // The integer Random.Range excludes its upper bound, so any index can be chosen; an empty
        // list throws, which HasData can check beforehand.
        return Param1[diff][UnityEngine.Random.Range(0, Param1[diff].Count)];
    }

    public string GetParam2(QuestDifficulty diff)
    {
        // Specify uses the listed names when there are any, otherwise any player from the full
        // roster.
        if (PlayerType == QuestPlayerType.Specify)
        {
            if (Param2.ContainsKey(diff) && Param2[diff] != null && Param2[diff].Count > 0)
                return Param2[diff][UnityEngine.Random.Range(0, Param2[diff].Count)];
            var users = ResourcesManager.GetAllPlayers().Select(x => x.localizationID).ToList();
            return users[UnityEngine.Random.Range(0, users.Count)];
        }
        else if (PlayerType == QuestPlayerType.SpecifyOwn)
        {
            // SpecifyOwn prefers listed names the player has unlocked, e.g. list [A, B] with only
            // B unlocked gives B; if neither is unlocked, the full list is used; with no list, any
            // unlocked hero is used.
            var allUnlockPlayers = ResourcesManager.GetAllPlayers().Where(x => Singleton<SaveManager>.Instance.IsHeroUnlocked(x)).Select(x => x.localizationID).ToList();
            List<string> targetPool = null;
            if (Param2.ContainsKey(diff) && Param2[diff] != null && Param2[diff].Count > 0)
            {
                if (Param2[diff].Count > 1 || Param2[diff][0] != string.Empty)
                {
                    targetPool = Param2[diff].Where(x => allUnlockPlayers.Contains(x)).ToList();
                }
            }
            if (targetPool == null || targetPool.Count == 0)
            {
                if (Param2.ContainsKey(diff) && Param2[diff] != null && Param2[diff].Count > 0)
                {
                    if (Param2[diff].Count > 1 || Param2[diff][0] != string.Empty)
                        targetPool = Param2[diff];
                    else
                        targetPool = allUnlockPlayers;
                }
                else
                    targetPool = allUnlockPlayers;
            }

            // Throws if the chosen pool is empty, for example when no heroes are unlocked and no
            // names are listed.
            return targetPool[UnityEngine.Random.Range(0, targetPool.Count)];
        }
        else
        {
            // For other player types an empty string means no target, and HandleQuestEvent then
            // accepts events from any source.
            if (Param2.ContainsKey(diff) && Param2[diff] != null && Param2[diff].Count > 0)
                return Param2[diff][UnityEngine.Random.Range(0, Param2[diff].Count)];
            return string.Empty;
        }
    }

    public bool HasData(QuestDifficulty diff)
    {
        // The first value must also be positive, so a list such as [0, 5] counts as having no
        // data.
        return Param1.ContainsKey(diff) && Param1[diff] != null && Param1[diff].Count > 0 && Param1[diff][0] > 0;
    }
}
