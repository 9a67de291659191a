/*
 * Holds three attack-timer values in serializable form and copies them onto the AttackTimer of a
 * spawned grid object. ApplyValues does nothing when the object is null or has no AttackTimer.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class CustomAttackTimerData {
    public float initialDelay;
    public float delayDuration;
    public float randomDelayAmount;

    public CustomAttackTimerData(float initialDelay, float delayDuration, float randomDelayAmount) {
        this.initialDelay = initialDelay;
        this.delayDuration = delayDuration;
        this.randomDelayAmount = randomDelayAmount;
    }

    /// <summary>
    /// Overwrites all three timer fields at once; GridObjectSpawnerData.SpawnPrefab calls this only
    /// when delayDuration is not zero.
    /// </summary>
    public void ApplyValues(GridObject go)
    {
        if (go == null)
        {
            return;
        }

        AttackTimer attackTimer = go.GetComponent<AttackTimer>();
        if (attackTimer == null)
        {
            return;
        }
        
        attackTimer.initialDelay = initialDelay;
        attackTimer.delayDuration = delayDuration;
        attackTimer.randomDelayAmount = randomDelayAmount;
    }

}
