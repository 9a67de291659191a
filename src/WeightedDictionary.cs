using System.Collections.Generic;

/// <summary>
/// Keys with weights, picked at random in proportion to their weight. A key of weight 2 comes up
/// twice as often as one of weight 1; a key of weight 0 never does.
/// </summary>
public class WeightedDictionary<T>
{
	private Dictionary<T, float> weights = new Dictionary<T, float>();

	public int Count
	{
		get { return weights.Count; }
	}

	/// <summary>
	/// Adds the key, or replaces its weight when it is already there.
	/// </summary>
	public void Set(T key, float weight)
	{
		weights[key] = weight;
	}

	public void Remove(T key)
	{
		weights.Remove(key);
	}

	public void Clear()
	{
		weights.Clear();
	}

	/// <summary>
	/// Rolls with UnityEngine.Random over the total weight. Gives default(T) when nothing has a
	/// positive weight.
	/// </summary>
	public T Random()
	{
		float total = 0f;
		foreach (float weight in weights.Values)
		{
			if (weight > 0f)
			{
				total += weight;
			}
		}
		if (total <= 0f)
		{
			return default(T);
		}

		float roll = UnityEngine.Random.value * total;
		T picked = default(T);
		foreach (KeyValuePair<T, float> pair in weights)
		{
			if (pair.Value <= 0f)
			{
				continue;
			}
			// The last key with a weight is kept, so a roll of exactly the total still picks one.
			picked = pair.Key;
			roll -= pair.Value;
			if (roll < 0f)
			{
				break;
			}
		}
		return picked;
	}
}
