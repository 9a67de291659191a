/*
 * Holds one quest level's settings, parsed from a tab-separated row or copied from another level,
 * and picks the difficulty of the next quest for that level. The parsing constructor reads four
 * columns in order: keys needed, difficulty level, reward, and localization id. GetDifficulty sets
 * a quota of easy, medium and hard quests from DifficultyLevel and subtracts the ones already
 * chosen. It then draws from per-level weights until the draw lands on a difficulty that still has
 * quota left.
 */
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

	public QuestLevelData(int level, string dataString)
	{
		Level = level;
		string[] fields = dataString.Split('\t');
		// With fewer than four columns, Level is reset to 0 and every other field keeps its
		// default value.
		if (fields.Length < 4)
		{
			Level = 0;
			Debug.LogWarning("QuestLevelData error data " + level);
			return;
		}
		int column = 0;
		NeedKeys = Convert.ToInt32(fields[column++]);
		DifficultyLevel = Convert.ToInt32(fields[column++]);
		// The reward column is "coins" or "coins;hero", and RewardHero is empty when the hero part
		// is missing.
		string[] reward = fields[column++].Split(';');
		RewardCoins = Convert.ToInt32(reward[0]);
		if (reward.Length > 1)
		{
			RewardHero = reward[1];
		}
		else
		{
			RewardHero = string.Empty;
		}
		LocalizationId = fields[column++];
	}

	/// <summary>
	/// Copies keys, difficulty and rewards from other, while taking a new level number and
	/// localization id.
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

	public QuestDifficulty GetDifficulty(int easyCount, int mediumCount, int hardCount)
	{
		int easyLeft = 0;
		int mediumLeft = 0;
		int hardLeft = 0;
		WeightedDictionary<QuestDifficulty> weightedDictionary = new WeightedDictionary<QuestDifficulty>();
		// A DifficultyLevel outside 1 to 6 leaves every quota at zero, so with counts of zero or
		// more the method returns Easy.
		switch (DifficultyLevel)
		{
		case 1:
			easyLeft = 3;
			mediumLeft = 0;
			hardLeft = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 6f);
			break;
		case 2:
			easyLeft = 3;
			mediumLeft = 1;
			hardLeft = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 5f);
			weightedDictionary.Set(QuestDifficulty.Medium, 1f);
			break;
		case 3:
			easyLeft = 3;
			mediumLeft = 2;
			hardLeft = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 4f);
			weightedDictionary.Set(QuestDifficulty.Medium, 2f);
			break;
		case 4:
			easyLeft = 3;
			mediumLeft = 3;
			hardLeft = 0;
			weightedDictionary.Set(QuestDifficulty.Easy, 3f);
			weightedDictionary.Set(QuestDifficulty.Medium, 3f);
			break;
		case 5:
			easyLeft = 2;
			mediumLeft = 3;
			hardLeft = 1;
			weightedDictionary.Set(QuestDifficulty.Easy, 2f);
			weightedDictionary.Set(QuestDifficulty.Medium, 3f);
			weightedDictionary.Set(QuestDifficulty.Hard, 1f);
			break;
		case 6:
			easyLeft = 2;
			mediumLeft = 3;
			hardLeft = 2;
			weightedDictionary.Set(QuestDifficulty.Easy, 2f);
			weightedDictionary.Set(QuestDifficulty.Medium, 3f);
			weightedDictionary.Set(QuestDifficulty.Hard, 2f);
			break;
		}
		easyLeft -= easyCount;
		mediumLeft -= mediumCount;
		hardLeft -= hardCount;
		System.Collections.Generic.List<QuestDifficulty> list = new System.Collections.Generic.List<QuestDifficulty>();
		for (int i = 0; i < easyLeft; i++)
		{
			list.Add(QuestDifficulty.Easy);
		}
		for (int j = 0; j < mediumLeft; j++)
		{
			list.Add(QuestDifficulty.Medium);
		}
		for (int k = 0; k < hardLeft; k++)
		{
			list.Add(QuestDifficulty.Hard);
		}
		// For example, level 5 with counts 2, 1 and 0 leaves the list Medium, Medium, Hard, and
		// draws repeat until Medium or Hard comes up.
		if (list.Count <= 0)
		{
			return QuestDifficulty.Easy;
		}
		if (list.Count == 1)
		{
			return list[0];
		}
		QuestDifficulty questDifficulty = weightedDictionary.Random();
		while (!list.Contains(questDifficulty))
		{
			questDifficulty = weightedDictionary.Random();
		}
		return questDifficulty;
	}
}
