/*
 * Pairs a level-up reward type with its icon and maps the type to a localization key:
 * "costume_unlocked" for Costume, otherwise "stat_" plus the lowercased enum name.
 */
using System;
using UnityEngine;

[Serializable]
public struct LevelUpRewardInfo
{
    public LevelUpRewardType RewardType;

    public Sprite Icon;

    public string GetLocalizationID()
    {
        switch (RewardType)
        {
            case LevelUpRewardType.Costume:
                return "costume_unlocked";
            default:
                return "stat_" + RewardType.ToString().ToLower();
        }
    }
}
