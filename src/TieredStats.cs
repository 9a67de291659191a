using UnityEngine;

/// <summary>
/// Holds the tier that the ITieredComponents on this object and its children read their values
/// at. Tiers start at 1. The components are given these stats on Awake and again whenever the
/// tier changes, so they can refresh what depends on it.
/// </summary>
public class TieredStats : MonoBehaviour
{
	private int _tier = 1;

	private void Awake()
	{
		ApplyToComponents();
	}

	public int GetTier()
	{
		return _tier;
	}

	public void SetTier(int tier)
	{
		if (_tier == tier)
		{
			return;
		}
		_tier = tier;
		ApplyToComponents();
	}

	private void ApplyToComponents()
	{
		foreach (ITieredComponent component in GetComponentsInChildren<ITieredComponent>(true))
		{
			component.SetStats(this);
		}
	}
}
