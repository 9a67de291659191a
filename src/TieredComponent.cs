/*
 * Base for components whose settings depend on a tier read from an assigned TieredStats; with none
 * assigned the tier is 1.
 */
using UnityEngine;


public class TieredComponent : MonoBehaviour, ITieredComponent
{
    private TieredStats _stats;

    public virtual void SetStats(TieredStats stats)
    {
        _stats = stats;
    }

    public int GetTier()
    {
        if (!_stats) { return 1; }
        return _stats.GetTier();
    }
}
