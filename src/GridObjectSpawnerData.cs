/*
 * Describes one spawner in a room fragment in a form Json.NET can save. It stores a grid position,
 * Euler rotation and type, plus either the name of a prefab list or the name of one custom prefab,
 * and optional overrides for the attack timer and wireless components. The first constructor turns
 * editor objects into names; the JsonConstructor rebuilds the object from saved fields. Name
 * lookups are resolved on first use and cached in each instance. Spawn calls GetPrefabToSpawn to
 * pick a prefab, then SpawnPrefab creates an instance, places and rotates it, and applies the
 * overrides.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

[Serializable]
public class GridObjectSpawnerData
{
    public string id;
    
    public GridObjectType type;

    /// <summary>
    /// Two entries, [x, y], which SpawnPrefab reads back as an IntVector2.
    /// </summary>
    public int[] position;
    /// <summary>
    /// Euler angles x, y, z in degrees, as passed to Quaternion.Euler.
    /// </summary>
    public float[] rotation;
    public bool isGeneric;
    public string spawnableOptions;
    public string customSpawnable;
    public CustomAttackTimerData customAttackTimerData;
    public WirelessBroadcasterData customBroadcasterData;
    public WirelessReceiverData customReceiverData;

    /// <summary>
    /// Each flag records that a lookup has already run, so a null result is cached as well and the
    /// search is not repeated.
    /// </summary>
    private bool searchedForList = false;
    private GameObjectList foundList;

    private bool searchedForCustomSpawnable = false;
    private GridObject foundCustomSpawnable;


    public GridObjectSpawnerData(string id, IntVector2 position, Vector3 rotation, GridObjectType type, 
            bool isGeneric, GameObjectList spawnableOptions, GridObject customSpawnable, CustomAttackTimerData customAttackTimerData, WirelessReceiverData customReceiverData, 
            WirelessBroadcasterData customBroadcasterData)
    {
        this.id = id;

        this.position = new int[] { position.x, position.y };
        this.rotation = new float[] { rotation.x, rotation.y, rotation.z };

        this.type = type;
        this.isGeneric = isGeneric;
        // Only asset names are stored so the data can be serialized; an empty string means none is
        // set.
        this.spawnableOptions = spawnableOptions != null ? spawnableOptions.name : string.Empty;
        this.customSpawnable = customSpawnable != null ? customSpawnable.name : string.Empty;
        this.customAttackTimerData = customAttackTimerData;
        this.customBroadcasterData = customBroadcasterData;
        this.customReceiverData = customReceiverData;

        // Spawners created without an id get a fresh GUID.
        if (string.IsNullOrEmpty(this.id)) {
            this.id = Guid.NewGuid().ToString();
        }
    }

    [JsonConstructor]
    public GridObjectSpawnerData(string id, int[] position, float[] rotation, GridObjectType type, 
            bool isGeneric, string spawnableOptions, string customSpawnable, CustomAttackTimerData customAttackTimerData, WirelessReceiverData customReceiverData, 
            WirelessBroadcasterData customBroadcasterData)
    {
        this.id = id;

        this.position = position;
        this.rotation = rotation;

        this.type = type;
        this.isGeneric = isGeneric;
        this.spawnableOptions = spawnableOptions;
        this.customSpawnable = customSpawnable;
        this.customAttackTimerData = customAttackTimerData;
        this.customReceiverData = customReceiverData;
        this.customBroadcasterData = customBroadcasterData;

        // Loaded data with no id is only logged here, not given a new one.
        if (string.IsNullOrEmpty(this.id))
        {
            Debug.LogError("Trying to create spawner data with no GUID and/or name!");
        }
    }

    public GameObjectList GetSpawnableList()
    {
        if (string.IsNullOrEmpty(spawnableOptions)) {
            return null;
        }
        // Returns the cached result, even when it is null.
        if (searchedForList == true) {
            return foundList;
        }

        foundList = ResourcesManager.GetListWithName(spawnableOptions);
        searchedForList = true;

        return foundList;
    }

    public GridObject GetCustomSpawnable() {
        if (string.IsNullOrEmpty(customSpawnable)) {
            return null;
        }
        if (searchedForCustomSpawnable == true) {
            return foundCustomSpawnable;
        }

        // The search goes wider step by step. First it checks objects of the spawner's own type.
        // For Boss spawners it then checks Monsters, and after that every grid object. The first
        // name match wins. For types other than Boss, a miss after the first search returns null
        // with no log.
        List<GridObject> allOfType = ResourcesManager.GetAllGridObjectsOfType(type);
        for (int i = 0; i < allOfType.Count; i++) {
            if (allOfType[i].name == customSpawnable) {
                foundCustomSpawnable = allOfType[i];
                break;
            }
        }
        if (foundCustomSpawnable == null && type == GridObjectType.Boss) {
            allOfType = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.Monster);
            for (int i = 0; i < allOfType.Count; i++) {
                if (allOfType[i].name == customSpawnable) {
                    foundCustomSpawnable = allOfType[i];
                    break;
                }
            }
            if (foundCustomSpawnable == null) {
                Debug.LogWarning("Now we have to search everything for " + this + "'s custom spawnable: " + customSpawnable);
                List<GridObject> everything = ResourcesManager.GetAllGridObjects();
                for (int i = 0; i < everything.Count; i++) {
                    if (everything[i].name == customSpawnable) {
                        foundCustomSpawnable = everything[i];
                        break;
                    }
                }
            }

            if (foundCustomSpawnable == null) {
                Debug.LogError("No gridobject exists with name " + customSpawnable + ", spawner is wrong. " + id);
            }
        }

        // Set even when nothing was found, so an instance never searches again, even if the
        // resource appears later.
        searchedForCustomSpawnable = true;

        return foundCustomSpawnable;
    }

    public float GetPrefabSpawnChance(int roomNumber)
    {
        // The prefab is chosen before the type check, so this also runs for spawners whose chance
        // is fixed at 1. For list spawners the chance comes from one randomly picked entry, so
        // repeated calls can return different values.
        GridObject prefabToSpawn = GetPrefabToSpawn();

        if (type == GridObjectType.Boss ||
            type == GridObjectType.Decoration ||
            type == GridObjectType.Structure ||
            type == GridObjectType.Treasure)
        {
            return 1;
        }

        if (prefabToSpawn != null)
        {
            return prefabToSpawn.chanceToSpawn.GetChanceToSpawnAtRoomNumber(roomNumber);
        }
        // No prefab, for example with a generic spawner, counts as a chance of 1.
        return 1;
    }

    public GridObject GetPrefabToSpawn()
    {
        // Spawners whose type is not spawnable never produce an object.
        if (!GridObjectTypeExtensions.IsSpawnable(type))
        {
			Debug.LogError("Attempting to spawn a list object from a specialized Spawner! id: " + id + ", list: " + spawnableOptions + ", custom: " + customSpawnable + ", type: " + type);
            return null;
        }

        // Generic spawners resolve to no prefab, so Spawn returns null for them.
        if (isGeneric == true)
        {
            return null;
        }

        GameObjectList list = GetSpawnableList();
        GridObject 	   custom = GetCustomSpawnable();

        // For these types a custom prefab takes priority, and the list is used only as a fallback.
        if (GridObjectTypeExtensions.CanSpawnListOrCustom(type))
        {
            if (custom != null) {
                return custom;
            }
            if (list != null && list.Count > 0) {
                return list.RandomGridObject();
            }
            Debug.LogError("Could not spawn list or custom. " + type + ", id: " + id);
            return null;
        }
		
		// These types ignore the list entirely.
		if (GridObjectTypeExtensions.CanSpawnCustomSpawnable(type)) {
			if (custom != null) {
				return custom;
			}
			Debug.LogError(this + " could not spawn custom. " + type + ", id: " + id);
			return null;
		}
        // All remaining types ignore any custom prefab and use only the list.
        if (list != null && list.Count > 0) {
            return list.RandomGridObject();
        }

        Debug.LogError("Could not spawn list. " + type + ", id: " + id);
        return null;
    }

    public GridObject Spawn()
    {
        GridObject prefab = GetPrefabToSpawn();
     
        if (prefab != null)
        {
            return SpawnPrefab(prefab);
        }

        return null;
    }

	private GridObject SpawnPrefab(GridObject prefab)
	{
        GridObject go = ResourcesManager.InstantiatePoolable(prefab);
        // The stored position is written back as the object's grid position before it is placed in
        // the transform.
        go.gridPos = new IntVector2(position[0], position[1]);

        go.transform.localPosition = go.gridPos.ToVector3X0Z();
        go.transform.rotation = Quaternion.Euler(rotation[0], rotation[1], rotation[2]);
        // The facing direction is read from the rotated forward vector, so it always matches the
        // applied rotation.
        go.facingDirection = go.transform.forward.ToIntVector2XZ();

        // A delayDuration of 0 counts as no override. A record present with a zero delay is logged
        // as a warning, and the object's AttackTimer is reset to its original values instead.
        if (customAttackTimerData != null && customAttackTimerData.delayDuration != 0) {
            customAttackTimerData.ApplyValues(go);
        } else {
            if (customAttackTimerData != null && customAttackTimerData.delayDuration == 0) {
                Debug.LogWarning("Error Custom AttackTimerData : " + prefab);
            }
            AttackTimer at = go.GetComponent<AttackTimer>();
            if (at != null) {
                at.ResetToOriginalValues();
            }
        }

        // Wireless overrides apply only when present; each one looks up its own component on the
        // object.
        if (customBroadcasterData != null) {
            customBroadcasterData.ApplyValues(go);
        }
        if (customReceiverData != null) {
            customReceiverData.ApplyValues(go);
        }

        return go;
    }
}
