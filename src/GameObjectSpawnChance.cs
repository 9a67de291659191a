using System;
using UnityEngine;

/// <summary>
/// One weighted entry in a spawn list. Chance is a weight relative to the other entries, kept
/// between 0.1 and 1 in the inspector.
/// </summary>
[Serializable]
public class GameObjectSpawnChance
{
    // The GameObject associated with this chance
    public GameObject gameObject;

    // The chance given to pick this GameObject
    [Tooltip("Likely hood that this object will be chosen compared to the rest in this list"), Range(0.1f, 1.0f)]
    public float chance = 1f;

    /// <summary>
    /// The grid object attached to this game object
    /// </summary>
    public GridObject gridObject
    {
        get
        {
            // Looked up on every access. Null when the object has no GridObject.
            return gameObject.GetComponent<GridObject>();
        }
    }

    /// <summary>
    /// This game object's transform
    /// </summary>
    public Transform transform
    {
        get
        {
            return gameObject.transform;
        }
    }
}
