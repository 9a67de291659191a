/*
 * Stores cheat values and switches in PlayerPrefs, keyed by the enum member name, only while
 * LootyEnvironment.isUseCheats is set; otherwise reads return 0 or false and writes do nothing.
 */
using UnityEngine;

public class CheatsManager
{
	/// <summary>
	/// With autoIncrease, a read returns the current value and stores the next; with max, it wraps
	/// to 0 at max − 1. For example, max 3 and step 1 read 0, 1, 2, 0.
	/// </summary>
	public static int GetValue(CheatValueType type, int autoIncrease = 0, int max = -1)
	{
		if (LootyEnvironment.isUseCheats)
		{
			string key = type.ToString();
			// Seeds a missing key with 0; it is not saved here.
			if (!PlayerPrefs.HasKey(key))
			{
				PlayerPrefs.SetInt(key, 0);
			}
			int ret = PlayerPrefs.GetInt(key);
			if (autoIncrease > 0)
			{
				if (max < 0 || ret < max - 1)
				{
					CheatsManager.SetValue(type, ret + autoIncrease);
				}
				else
				{
					CheatsManager.SetValue(type, 0);
				}
			}

			return ret;
		}
		else
		{
			return 0;
		}
	}

	public static void SetValue(CheatValueType type, int value)
	{
		if (LootyEnvironment.isUseCheats)
		{
			string key = type.ToString();
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}
	}

	public static bool GetSwitch(CheatSwitchType type)
	{
		if (LootyEnvironment.isUseCheats)
		{
			string key = type.ToString();
			if (!PlayerPrefs.HasKey(key))
			{
				PlayerPrefs.SetInt(key, 0);
			}
			// Any nonzero stored value reads as true.
			return System.Convert.ToBoolean(PlayerPrefs.GetInt(key));
		}
		else
		{
			return false;
		}
	}
	public static void SetSwitch(CheatSwitchType type, bool value)
	{
		if (LootyEnvironment.isUseCheats)
		{
			string key = type.ToString();
			PlayerPrefs.SetInt(key, System.Convert.ToInt32(value));
			PlayerPrefs.Save();
		}
	}
}
