/*
 * Describes a room fragment in serializable form: id, name, type, environment, length, and the
 * spawners placed in it. Each fragment is addressed as a JSON file named after its id inside
 * resourcesFolder. GetLowestChanceToSpawnAtRoom combines the spawn chances of all its spawners
 * into one value.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

[Serializable]
public class RoomFragmentData
{
    public string id;
    public string name;

    public RoomFragmentType type;

    public string environmentId;
    public int length;

    public bool isGeneric;
    public bool unfinished;

    public List<GridObjectSpawnerData> spawners;

    [JsonConstructor]
    public RoomFragmentData(string id, string name, RoomFragmentType type, string environmentId, int length, bool isGeneric,
        List<GridObjectSpawnerData> spawners, bool unfinished)
    {
        this.id = id;
        this.name = name;
        this.type = type;
        this.environmentId = environmentId;
        this.length = length;
        this.unfinished = unfinished;

        this.isGeneric = isGeneric;
        this.spawners = spawners;

        // An empty id or name triggers a fresh GUID id; the name is left as it was.
        if (string.IsNullOrEmpty(this.id) || string.IsNullOrEmpty(this.name))
        {
            this.id = System.Guid.NewGuid().ToString();
            Debug.LogWarning("Had to assign new id to RoomFragmentData.");
        }
    }


    /// <summary>
    /// Builds a new instance on every access, so changes to one copy's spawner list never reach
    /// another.
    /// </summary>
    [JsonIgnore]
    public static RoomFragmentData Empty
    {
        get
        {
            return new RoomFragmentData("empty", "empty", RoomFragmentType.Normal, null,
                1, true, new List<GridObjectSpawnerData>(), false);
        }
    }

    /// <summary>
    /// Static, so changing it moves the path for every fragment.
    /// </summary>
    public static string resourcesFolder = "Room Fragments JSON";

    public string GetResourcesLocation()
    {
        // For example, id "abc" gives "Room Fragments JSON/abc.json".
        return resourcesFolder + "/" + id + ".json";
    }

    public string GetEditorLocation()
    {
        // For example, id "abc" gives "Assets/Data/Room Fragments JSON/abc.json".
        return "Assets/Data/" + GetResourcesLocation();
    }

    /// <summary>
    /// Returns the smallest spawner chance, starting from 1, so an empty spawner list gives 1.
    /// Because list spawners sample a random entry, the result can change from one call to the
    /// next.
    /// </summary>
    public float GetLowestChanceToSpawnAtRoom(int roomNumber) {
        float lowestChance = 1;

        foreach (GridObjectSpawnerData spawner in spawners)
        {
            float chance = spawner.GetPrefabSpawnChance(roomNumber);
            if (chance < lowestChance)
            {
                lowestChance = chance;
            }
        }

        return lowestChance;
    }

    public void Save()
    {
    }

    public void DeleteSave()
    {
    }
}
