using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using Random = UnityEngine.Random;

/// <summary>
/// Room construction: fragments are picked for the room's kind, stacked along the room from the
/// entrance to the door, their spawners filled, monsters and treasure sprinkled, and a path cleared
/// from the entrance to the door and to everything that was placed.
/// </summary>
public partial class LevelDirector
{
    // Rooms are five tiles wide; the sprinkling rolls its columns in 0..4.
    private const int roomWidth = 5;
    // Rooms sit side by side, one column apart, so a queued room never overlaps the current one.
    private const float roomColumnSpacing = 20f;
    // How much of a fragment's recent-use penalty wears off with each room built. A generic
    // fragment (0.75) is left out of the next two rooms, any other (1.0) of the next three.
    private const float recentFragmentPenaltyDecay = 0.25f;

    private IEnumerator CreateRoomCoroutine(Action<Room> callback)
    {
        // Everything that orders the rooms is settled before the first yield, since the starting
        // rooms are built at the same time.
        int roomNumber = roomCount;
        roomCount++;

        if (roomNumber == 0)
        {
            // A new run starts in the default theme with no boss behind it.
            previousBossInfo = null;
            lastTheme = null;
        }

        Room previousRoom = rooms.Count > 0 ? rooms.Last() : null;

        Room room = new GameObject("Room " + roomNumber).AddComponent<Room>();
        room.transform.parent = constructionContainer;
        room.transform.localPosition = Vector3.zero;
        // Set now, since the fragment picks weigh their chances by room number.
        room.roomNumber = roomNumber;
        rooms.Add(room);

        RoomFragmentType type = GetRoomTypeForRoomNumber(roomNumber);
        BossInfo bossInfo = null;
        if (type == RoomFragmentType.Boss)
        {
            bossInfo = GetBossInfoForBossRoom();
            if (bossInfo == null)
            {
                type = RoomFragmentType.Normal;
            }
        }

        // A boss room brings in its boss's environment, and the rooms after it stay there until the
        // next boss. Before the first boss the rooms use the first theme of the resource list.
        EnvironmentTheme environment;
        if (bossInfo != null)
        {
            environment = bossInfo.environment;
            previousBossInfo = bossInfo;
        }
        else if (previousBossInfo != null)
        {
            environment = previousBossInfo.environment;
        }
        else
        {
            environment = ResourcesManager.Instance.environments.First();
        }
        bool requiresThemeTransition = lastTheme != null && lastTheme != environment;
        lastTheme = environment;

        // The player walks out of the previous room's door into this room's entrance, so both share
        // a column. Room 0 has no entrance tile below its grid (Room.Init), so its entrance is one
        // row up and the hero spawns on row 0.
        room.doorPosX = Random.Range(0, roomWidth);
        IntVector2 entrance;
        if (roomNumber == 0)
        {
            entrance = new IntVector2(roomWidth / 2, 1);
        }
        else
        {
            entrance = new IntVector2(previousRoom != null ? previousRoom.doorPosX : roomWidth / 2, 0);
        }

        List<RoomFragmentData> penalized = recentRoomFragments.Keys.ToList();
        foreach (RoomFragmentData fragment in penalized)
        {
            recentRoomFragments[fragment] -= recentFragmentPenaltyDecay;
            if (recentRoomFragments[fragment] <= 0)
            {
                recentRoomFragments.Remove(fragment);
            }
        }

        switch (type)
        {
            case RoomFragmentType.Normal:
                yield return StartCoroutine(GetFragmentsForNormalRoom(room));
                break;
            case RoomFragmentType.Boss:
                yield return StartCoroutine(GetFragmentsForBossRoom(bossInfo, room));
                break;
            default:
                yield return StartCoroutine(GetFragmentsForSpecialRoom(type, room));
                break;
        }

        if (room.fragments.Count == 0 && type != RoomFragmentType.Normal)
        {
            Debug.LogWarning("No fragments for a " + type + " room, building room " + roomNumber + " as a normal room.");
            type = RoomFragmentType.Normal;
            bossInfo = null;
            yield return StartCoroutine(GetFragmentsForNormalRoom(room));
        }

        // Nothing dangerous may sit right in front of the door.
        if (!IsLastRowOfFragmentHarmless(room.fragments.Last()))
        {
            room.fragments.Add(RoomFragmentData.Empty);
        }

        IntVector2 dimensions = new IntVector2(roomWidth, room.fragments.Sum(x => x.length));

        // The door takes the place of the top wall in its column (Room.AddWall).
        GridObject doorObject = ResourcesManager.InstantiatePoolable(environment.door.gridObject, room.transform, true, true, true);
        RoomDoor door = doorObject.GetComponent<RoomDoor>();
        doorObject.gridPos = new IntVector2(room.doorPosX, dimensions.height - 1);
        doorObject.transform.localPosition = doorObject.gridPos.ToVector3X0Z();
        doorObject.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);

        // Fragments are stacked from the entrance up: a spawner's row is counted from the start of
        // its fragment. Generic spawners only suggest where a monster, treasure or boss may go.
        List<GridObject> gridObjectsToAdd = new List<GridObject>();
        Dictionary<GridObjectType, List<IntVector2>> suggestedSpawns = new Dictionary<GridObjectType, List<IntVector2>>();
        int existingTreasure = 0;
        int rowOffset = 0;
        foreach (RoomFragmentData fragment in room.fragments)
        {
            foreach (GridObjectSpawnerData spawner in fragment.spawners)
            {
                IntVector2 pos = new IntVector2(spawner.position[0], spawner.position[1] + rowOffset);
                if (spawner.isGeneric)
                {
                    if (!suggestedSpawns.ContainsKey(spawner.type))
                    {
                        suggestedSpawns[spawner.type] = new List<IntVector2>();
                    }
                    suggestedSpawns[spawner.type].Add(pos);
                    continue;
                }

                GridObject spawned = spawner.Spawn();
                if (spawned == null)
                {
                    continue;
                }
                spawned.gridPos = pos;
                gridObjectsToAdd.Add(spawned);
                if (spawned.type == GridObjectType.Treasure)
                {
                    existingTreasure++;
                }
            }
            rowOffset += fragment.length;
        }

        yield return room.StartCoroutine(room.Init(roomNumber, requiresThemeTransition, entrance, dimensions, door, gridObjectsToAdd, environment, type));

        HashSet<IntVector2> locationsToClear = new HashSet<IntVector2>();
        if (type == RoomFragmentType.Normal)
        {
            SprinkleMonsterAndTreasuresInNormalRoom(room, suggestedSpawns, dimensions.height, existingTreasure, ref locationsToClear);
        }
        else
        {
            FillSuggestedSpawnsInSpecialRoom(room, suggestedSpawns, bossInfo, locationsToClear);
        }
        yield return null;

        // The path search starts on the hero's first tile inside the grid and never counts that
        // tile itself, so a blocker standing on it is removed first.
        IntVector2 start = roomNumber == 0 ? room.spawnPos : room.entrance;
        foreach (GridObject blocker in room.GetGridObjectsAtPos(start).Where(x => x.BlocksMovementFor(null)).ToList())
        {
            blocker.BecomePoolableAndDisableComponents();
        }
        EnsurePathIsClear(room, start, door.gridObject.gridPos);
        foreach (IntVector2 location in locationsToClear)
        {
            EnsurePathIsClear(room, start, location);
        }

        if (door.ShouldLockForMonsters(room))
        {
            door.Lock();
        }
        else
        {
            door.UnlockQuick();
        }

        room.transform.parent = transform;
        room.transform.position = Vector3.right * roomColumnSpacing * (roomNumber % roomColumnCount);

        AddPropsAroundRoom(room, environment);

        // The previous room's door opens onto this room from now on.
        if (previousRoom != null)
        {
            previousRoom.nextRoomReady = true;
        }

        // Queued rooms wait switched off; PlayerCompletedRoom switches the next one on.
        if (rooms.IndexOf(room) > 0)
        {
            room.gameObject.SetActive(false);
        }

        if (OnCreateRoom != null)
        {
            OnCreateRoom(room);
        }
        if (roomNumber == 0 && onFirstRoomInitialized != null)
        {
            onFirstRoomInitialized();
        }
        // The hero stands in the first room: the logo leaves the screen (or waits at the top of
        // the start screen).
        if (roomNumber == 0)
        {
            InterfaceManager.Instance.RoomsReady();
        }
        if (callback != null)
        {
            callback(room);
        }
    }

    /// <summary>
    /// While the tutorial runs, the knight's first three rooms and the archer's first room are the
    /// tutorial's own. Otherwise room 0 is the starting room and every bossRoomsEveryXRooms-th room
    /// a boss room (DebugSkipToBossRoom pushes the count to such a multiple).
    /// </summary>
    private RoomFragmentType GetRoomTypeForRoomNumber(int roomNumber)
    {
        if (TutorialManager.IsTutorialInProgress)
        {
            TutorialStage stage = TutorialManager.CurrentStage;
            if (stage == TutorialStage.NotStarted || stage == TutorialStage.KnightTutorial)
            {
                switch (roomNumber)
                {
                    case 0: return RoomFragmentType.TutorialKnight1;
                    case 1: return RoomFragmentType.TutorialKnight2;
                    case 2: return RoomFragmentType.TutorialKnight3;
                }
            }
            else if (stage == TutorialStage.KnightDied || stage == TutorialStage.ArcherTutorial)
            {
                if (roomNumber == 0)
                {
                    return RoomFragmentType.TutorialArcher1;
                }
            }
        }

        if (roomNumber == 0)
        {
            return RoomFragmentType.StartingRoom;
        }
        if (bossRoomsEveryXRooms > 0 && roomNumber % bossRoomsEveryXRooms == 0)
        {
            return RoomFragmentType.Boss;
        }
        return RoomFragmentType.Normal;
    }

    private BossInfo GetBossInfoForBossRoom()
    {
        if (bosses == null || bosses.Length == 0)
        {
            Debug.LogWarning("No bosses set up, building a normal room instead of a boss room.");
            return null;
        }

        // The boss met last is not met again next time while there is another.
        List<BossInfo> candidates = bosses.Where(x => x != previousBossInfo).ToList();
        if (candidates.Count == 0)
        {
            candidates = bosses.ToList();
        }
        return candidates.Random();
    }

    /// <summary>
    /// Outside normal rooms every generic spawner is filled: the boss on the first boss suggestion
    /// (or mid-room), a monster for this room number on each monster suggestion, a coin on each
    /// treasure suggestion.
    /// </summary>
    private void FillSuggestedSpawnsInSpecialRoom(Room room, Dictionary<GridObjectType, List<IntVector2>> suggestedSpawns, BossInfo bossInfo, HashSet<IntVector2> locationsToClear)
    {
        if (bossInfo != null && bossInfo.boss != null)
        {
            IntVector2 bossPos = new IntVector2(room.dimensions.width / 2, room.dimensions.height / 2);
            if (suggestedSpawns.ContainsKey(GridObjectType.Boss) && suggestedSpawns[GridObjectType.Boss].Count > 0)
            {
                bossPos = suggestedSpawns[GridObjectType.Boss][0];
            }
            if (room.AddGridObject(bossInfo.boss, bossPos, true, null) != null)
            {
                locationsToClear.Add(bossPos);
            }
        }

        foreach (KeyValuePair<GridObjectType, List<IntVector2>> suggestion in suggestedSpawns)
        {
            foreach (IntVector2 pos in suggestion.Value)
            {
                GridObject prefab = null;
                if (suggestion.Key == GridObjectType.Monster)
                {
                    prefab = GetMonsterPrefabForRoomNumber(room.roomNumber);
                }
                else if (suggestion.Key == GridObjectType.Treasure)
                {
                    prefab = CoinPrefab;
                }
                if (prefab == null)
                {
                    continue;
                }

                if (room.AddGridObject(prefab, pos, true, null) != null)
                {
                    locationsToClear.Add(pos);
                }
            }
        }
    }

    /// <summary>
    /// Scatters the theme's props beside the room, PropAreaWidth columns on each side and
    /// PropAreaLength rows past either end, PropDensity props per tile of that area.
    /// </summary>
    private void AddPropsAroundRoom(Room room, EnvironmentTheme environment)
    {
        GameObjectList propList = environment.PropPrefabList;
        if (propList == null || propList.Count == 0 || environment.PropAreaWidth <= 0)
        {
            return;
        }

        int length = room.dimensions.height + environment.PropAreaLength * 2;
        int amount = Mathf.RoundToInt(environment.PropDensity * environment.PropAreaWidth * 2 * length);
        for (int i = 0; i < amount; i++)
        {
            int column = Random.Range(0, environment.PropAreaWidth);
            int x = Random.value < 0.5f ? -1 - column : room.dimensions.width + column;
            int z = Random.Range(-environment.PropAreaLength, room.dimensions.height + environment.PropAreaLength);
            GridObject prop = ResourcesManager.InstantiatePoolable(propList.RandomGridObject());
            if (prop != null)
            {
                room.AddProp(prop, room.transform.position + new Vector3(x, 0, z));
            }
        }
    }
}
