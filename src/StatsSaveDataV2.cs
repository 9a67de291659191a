using System;
using System.Collections.Generic;

/// <summary>
/// Lifetime counts of quest events, one entry per event type and grid object id. Events that come
/// without a grid object are counted under a null id.
/// </summary>
[Serializable]
public class StatsSaveDataV2
{
    public List<StatsSaveDataItemV2> statItems;
    public Dictionary<string, int> dupedBoys;

    public StatsSaveDataV2()
    {
        this.statItems = new List<StatsSaveDataItemV2>();
        this.dupedBoys = new Dictionary<string, int>();
    }

    /// <summary>
    /// A null list or dictionary starts empty, so new StatsSaveDataV2(null, null) is a blank record.
    /// </summary>
    public StatsSaveDataV2(List<StatsSaveDataItemV2> statItems, Dictionary<string, int> dupedBoys)
    {
        this.statItems = statItems ?? new List<StatsSaveDataItemV2>();
        this.dupedBoys = dupedBoys ?? new Dictionary<string, int>();
    }

    /// <summary>
    /// With a grid object id, the count for that object alone. With a null id, the count across
    /// every object, id-less events included; e.g. 3 slimes and 2 bats defeated give 5.
    /// </summary>
    public int GetStatAmount(QuestEventType type, string gridObjectId = null)
    {
        int amount = 0;
        foreach (StatsSaveDataItemV2 item in this.statItems)
        {
            if (item.type == type && (gridObjectId == null || item.gridObjectID == gridObjectId))
            {
                amount += item.amount;
            }
        }
        return amount;
    }

    /// <summary>
    /// A null grid object counts across every object.
    /// </summary>
    public int GetStatAmount(QuestEventType type, GridObject gridObject)
    {
        return GetStatAmount(type, gridObject == null ? null : gridObject.id);
    }

    /// <summary>
    /// Sets the entry of this type and id only (a null id is the id-less entry), adding it when
    /// missing.
    /// </summary>
    public void SetStatAmount(QuestEventType type, string gridObjectId, int amount)
    {
        GetOrAddItem(type, gridObjectId).amount = amount;
    }

    /// <summary>
    /// Adds the event's step to the entry of its type and grid object id.
    /// </summary>
    public void HandleQuestEvent(QuestEvent qe)
    {
        GetOrAddItem(qe.type, qe.gridObject == null ? null : qe.gridObject.id).amount += qe.step;
    }

    /// <summary>
    /// The entry of this type and id; a missing one is added with an amount of 0.
    /// </summary>
    private StatsSaveDataItemV2 GetOrAddItem(QuestEventType type, string gridObjectId)
    {
        foreach (StatsSaveDataItemV2 item in this.statItems)
        {
            if (item.type == type && item.gridObjectID == gridObjectId)
            {
                return item;
            }
        }
        StatsSaveDataItemV2 added = new StatsSaveDataItemV2(type, gridObjectId, 0);
        this.statItems.Add(added);
        return added;
    }
}
