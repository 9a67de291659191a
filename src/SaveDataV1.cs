/*
 * Holds version-1 save state: the format version, a coin count, an unlocked flag per character
 * key, and the currently selected character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SaveDataV1
{
    public int version;
    public int coins;
    public Dictionary<string, bool> charactersUnlocked = new Dictionary<string, bool>();
    public string currentCharacter;
    public SaveDataV1(int version, int coins, Dictionary<string, bool> charactersUnlocked, string currentCharacter)
    {
        this.version = version;
        this.coins = coins;
        // Stores the caller's dictionary itself, not a copy, replacing the empty default; passing
        // null leaves it null.
        this.charactersUnlocked = charactersUnlocked;
        this.currentCharacter = currentCharacter;
    }
}
