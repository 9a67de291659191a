/*
 * Serializable character-select entry pairing an action with enemy entries; the constructor leaves
 * both delay fields at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterSelectDisplay
{
	public CharacterSelectAction characterAction;
	public float characterActionDelay;
	public float enemyDelay;
	public CharacterSelectEnemyDisplay[] enemies;

	public CharacterSelectDisplay(CharacterSelectAction characterAction, CharacterSelectEnemyDisplay[] enemies)
	{
		this.characterAction = characterAction;
		this.enemies = enemies;
	}
}
