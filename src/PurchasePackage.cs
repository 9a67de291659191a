/*
 * Serializable data record for one purchasable package, holding its identifiers, reward type,
 * player names, bonus, prefab, description, ratio and price text, plus flags for whether it was
 * purchased and rewarded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PurchasePackage
{
    public enum PurchaseRewardType
    {
        None,
        CoinPickupsTripled,
        DoubleExperience
    }

    public string localizationID;

    public string id;

    public PurchaseRewardType rewardType;

    public List<string> players;

    public int bonus;

    public GameObject prefab;

    public string desc;

    public float ratio;

    /// <summary>
    /// Only the initial value; serialized data can replace it.
    /// </summary>
    public string defaultPrice = "$2.99";

    public bool purchased;

    public bool rewarded;
}
