/*
 * Serializable pairing of a character-select enemy with an integer range, both set by the
 * constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterSelectEnemyDisplay
{
	public CharacterSelectEnemy enemy;

	public int range;

	public CharacterSelectEnemyDisplay(CharacterSelectEnemy enemy, int range)
	{
		this.enemy = enemy;
		this.range = range;
	}
}
