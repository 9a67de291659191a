/*
 * Stores one value per tier, with a serializable subclass for each value type used. A lookup
 * clamps the tier into 1 to Count and returns the entry at tier minus one. Tier 1 is therefore the
 * first entry, and out-of-range tiers fall back to the nearest end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TieredProperty<T>
{
    [SerializeField]
    protected List<T> _values = new List<T>() { default(T)};

    /// <summary>
    /// Stored but never read by the lookups, which use only _values.
    /// </summary>
    protected T _defaultValue;

    public TieredProperty(T defaultValue)
    {
        _defaultValue = defaultValue;
    }

    /// <summary>
    /// Example: with three values, tier 0 returns the first and tier 5 returns the third.
    /// </summary>
    public T GetValueAtTier(int tier)
    {
        tier = Mathf.Clamp(tier, 1, _values.Count);
        return _values[tier - 1];
    }

    /// <summary>
    /// Same lookup, using the tier the object reports.
    /// </summary>
    public T GetValueForObject(ITieredComponent tieredObject)
    {
        int tier = tieredObject.GetTier();
        tier = Mathf.Clamp(tier, 1, _values.Count);
        return _values[tier - 1];
    }
}

[Serializable]
public class TieredBool : TieredProperty<bool>
{
    /// <summary>
    /// Each subclass seeds the list with the default as the tier 1 value.
    /// </summary>
    public TieredBool(bool defaultValue) : base(defaultValue) { _values = new List<bool>() { defaultValue }; }
}

[Serializable]
public class TieredFloat : TieredProperty<float>
{
    public TieredFloat(float defaultValue) : base(defaultValue) { _values = new List<float>() { defaultValue }; }
}

[Serializable]
public class TieredInt : TieredProperty<int>
{
    public TieredInt(int defaultValue) : base(defaultValue) { _values = new List<int>() { defaultValue }; }
}

[Serializable]
public class TieredProjectile : TieredProperty<Projectile>
{
    public TieredProjectile(Projectile defaultValue) : base(defaultValue) { _values = new List<Projectile>() { defaultValue }; }
}
