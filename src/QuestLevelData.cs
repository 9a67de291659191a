using System;
using UnityEngine;

public class QuestLevelData
{
	[ReadOnly]
	public int Level;

	[ReadOnly]
	public int NeedKeys;

	[ReadOnly]
	public int DifficultyLevel;

	[ReadOnly]
	public int RewardCoins;

	[ReadOnly]
	public string RewardHero;

	[ReadOnly]
	public string LocalizationId;

	/// <summary>
	/// Parses a tab-separated row: keys, difficulty tier, "coins;hero" reward, text id. Fewer than
	/// four fields leaves Level 0 as an error marker.
	/// </summary>
	public QuestLevelData(int level, string dataString)
	{
		Level = level;
		string[] array = dataString.Split('\t');
		if (array.Length < 4)
		{
			Level = 0;
			Debug.LogWarning("QuestLevelData error data " + level);
			return;
		}
		int num = 0;
		NeedKeys = Convert.ToInt32(array[num++]);
		DifficultyLevel = Convert.ToInt32(array[num++]);
		// The reward field is "coins" or "coins;hero"; without a hero part RewardHero becomes
		// empty, not null.
		string[] array2 = array[num++].Split(';');
		RewardCoins = Convert.ToInt32(array2[0]);
		if (array2.Length > 1)
		{
			RewardHero = array2[1];
		}
		else
		{
			RewardHero = string.Empty;
		}
		LocalizationId = array[num++];
	}

	/// <summary>
	/// Copies every setting from another level except Level and LocalizationId.
	/// </summary>
	public QuestLevelData(int level, string localizationId, QuestLevelData other)
	{
		Level = level;
		LocalizationId = localizationId;
		NeedKeys = other.NeedKeys;
		DifficultyLevel = other.DifficultyLevel;
		RewardCoins = other.RewardCoins;
		RewardHero = other.RewardHero;
	}

	/// <summary>
	/// Picks the next task's difficulty: each tier has a quota per difficulty, reduced by the tasks
	/// already given. For example, tier 5 with one easy already given leaves 1 easy, 3 medium and 1
	/// hard.
	/// </summary>
	public QuestDifficulty GetDifficulty(int easyCount, int mediumCount, int hardCount)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		WeightedDictionary<QuestDifficulty> weightedDictionary = new WeightedDictionary<QuestDifficulty>();
		switch (DifficultyLevel)
		{
		case 1:
			num = 3;
			num2 = 0;
			num3 = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 6f);
			break;
		case 2:
			num = 3;
			num2 = 1;
			num3 = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 5f);
			weightedDictionary.Set(QuestDifficulty.Medium, 1f);
			break;
		case 3:
			num = 3;
			num2 = 2;
			num3 = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 4f);
			weightedDictionary.Set(QuestDifficulty.Medium, 2f);
			break;
		case 4:
			num = 3;
			num2 = 3;
			num3 = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 3f);
			weightedDictionary.Set(QuestDifficulty.Medium, 3f);
			break;
		case 5:
			num = 2;
			num2 = 3;
			num3 = 1;
			weightedDictionary.Set(QuestDifficulty.Easy, 2f);
			weightedDictionary.Set(QuestDifficulty.Medium, 3f);
			weightedDictionary.Set(QuestDifficulty.Hard, 1f);
			break;
		case 6:
			num = 2;
			num2 = 3;
			num3 = 2;
			weightedDictionary.Set(QuestDifficulty.Easy, 2f);
			weightedDictionary.Set(QuestDifficulty.Medium, 3f);
			weightedDictionary.Set(QuestDifficulty.Hard, 2f);
			break;
		}
		num -= easyCount;
		num2 -= mediumCount;
		num3 -= hardCount;
		System.Collections.Generic.List<QuestDifficulty> list = new System.Collections.Generic.List<QuestDifficulty>();
		for (int i = 0; i < num; i++)
		{
			list.Add(QuestDifficulty.Easy);
		}
		for (int j = 0; j < num2; j++)
		{
			list.Add(QuestDifficulty.Medium);
		}
		for (int k = 0; k < num3; k++)
		{
			list.Add(QuestDifficulty.Hard);
		}
		// Once all quotas are used up, or for a tier outside 1-6, Easy is returned.
		if (list.Count <= 0)
		{
			return QuestDifficulty.Easy;
		}
		if (list.Count == 1)
		{
			return list[0];
		}
		// Keeps drawing until it gets a difficulty that still has quota left. Each difficulty with
		// quota left also has a weight, so the loop ends.
		QuestDifficulty questDifficulty = weightedDictionary.Random();
		while (!list.Contains(questDifficulty))
		{
			questDifficulty = weightedDictionary.Random();
		}
		return questDifficulty;
	}
}
