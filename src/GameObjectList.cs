/*
 * Holds a serialized list of prefabs with spawn chances and picks one at random by weight. Random
 * fills a cached weighted dictionary from the list on first use. RandomGridObject builds on Random
 * to return the picked prefab's GridObject component, logging an error and returning null when
 * there is none.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[CreateAssetMenu(menuName = "Looty Dungeon/GameObject List")]
public class GameObjectList : ScriptableObject
{
    [SerializeField] private List<GameObjectSpawnChance> gameObjectPrefabs;
    public int Count { get { return gameObjectPrefabs.Count;}}

    public GameObject Placeholder
    {
        get
        {
            // The first entry with a prefab set is returned, whatever its chance; null if no entry
            // has one.
            var objs = gameObjectPrefabs.Where(x => x != null && x.gameObject != null);
            return objs.Count() > 0 ? objs.First().gameObject : null;
        }
    }
    private WeightedDictionary<GameObject> dictionary = new WeightedDictionary<GameObject>();
	public GameObject Random()
    {
	    if (gameObjectPrefabs.Count == 0)
	    {
		    Debug.LogError("Empty list! " + this);
		    return null;
	    }

	    // The cache is rebuilt only when its count differs from the list's, so changing a chance
	    // while keeping the count keeps the old weights.
	    if (dictionary.Count == 0 || dictionary.Count != gameObjectPrefabs.Count)
	    {
		    dictionary.Clear();
			for (int i = 0; i < gameObjectPrefabs.Count; i++)
			{
				dictionary.Set(gameObjectPrefabs[i].gameObject, gameObjectPrefabs[i].chance);
			}
	    }

		return dictionary.Random();
    }

	public GridObject RandomGridObject()
	{
		var prefab = Random();
		if (prefab == null)
		{
			Debug.LogError("Empty prefab in list! " + this);
			return null;
		}
		GridObject gridObject = prefab.GetComponent<GridObject>();
		if (gridObject == null)
		{
			Debug.LogError("Object in list was not grid object!");
			return null;
		}
		return gridObject;
	}
}
