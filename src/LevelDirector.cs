/*
 * Builds the run as a queue of rooms and moves the player from one room to the next. `rooms` holds
 * the live rooms: index 0 is the room the player is in, and later entries are rooms already queued
 * ahead. CreateRoom starts a creation coroutine and keeps its handle so Reset can stop it. The
 * helper methods pick RoomFragmentData for normal, special and boss rooms by weighted random
 * choice, place coins and monsters, and clear a walkable path. allFragments is only filled when
 * the resource pool reports ready, so fragment picking depends on that event having fired first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using Random = UnityEngine.Random;


public partial class LevelDirector : Singleton<LevelDirector>
{
    /// <summary>
    /// Compared against each treasure prefab's id when CoinPrefab is first read.
    /// </summary>
    public string coinID;
    private GridObject _coinPrefab;
    /// <summary>
    /// Resolved on the first read only. coinID must be set before any coin is spawned, and changing
    /// it after the prefab is cached has no effect.
    /// </summary>
    public GridObject CoinPrefab
    {
        get
        {
            if (_coinPrefab == null)
            {
                // First() throws if no treasure prefab has coinID. A successful lookup is cached
                // in _coinPrefab.
                var prefabs = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.Treasure).Where(x => x.id == coinID);
                _coinPrefab = prefabs.First();
            }
            return _coinPrefab;
        }
    }

    [Header("Settings")]
    [Tooltip("How many rooms should be spawned ahead of the current room")]
    public int roomsToQueue = 2;
    /// <summary>
    /// Normal and special rooms keep adding fragments or padding until the summed fragment length
    /// reaches this value, so a room can end up longer than it.
    /// </summary>
    public int averageRoomLength = 7;
    /// <summary>
    /// Target summed fragment length for boss rooms, used the same way as averageRoomLength.
    /// </summary>
    public int averageBossRoomLength = 7;
    [Tooltip("How many columns to reuse for laying out rooms, should be higher than the max possible rooms at one time. 5 should be safe.")]
    public int roomColumnCount = 5;
    /// <summary>
    /// DebugSkipToBossRoom takes roomCount modulo this value, so it must not be zero.
    /// </summary>
    public int bossRoomsEveryXRooms = 10;

    [SerializeField]
    RangedCurve minEmptyPaddingRowsToSpawn;
    [SerializeField]
    RangedCurve maxEmptyPaddingRowsToSpawn;
    [SerializeField]
    RangedCurve minAmountOfEnemiesToSpawn;
    [SerializeField]
    RangedCurve maxAmountOfEnemiesToSpawn;

    [Header("Bosses")]
    public BossInfo[] bosses;

    [Header("Room Collapse")]
    public bool RoomCollapseEnabled = true;

    [Range(0,10)]
    public float timeBeforeRoomCollapse = 3f;

    [Range(0,10)]
    public float collapsingVibrationDuration = 0.6f;
    [Range(0,0.5f)]
    public float collapsingVibrationIntensity = 0.3f;
    [Range(0,20)]
    public float collapsingTileAcceleration = 0.6f;
    [Range(-5,0)]
    public float collapsingTileDepth = -3f;

	public RangedCurve TimeBetweenRowsCollapsedCurve = new RangedCurve(1.4f,1.4f);

	public VFXParticles CollapseTileVFX;

    public UnityEngine.Events.UnityAction onFirstRoomInitialized;
    public Action<Room> OnCreateRoom;
    /// <summary>
    /// Raised in PlayerCompletedRoom after the player has been removed from the old room.
    /// onRoomTransitionEnded is raised in CameraFinishedTransitionToRoom after the player enters
    /// the new room.
    /// </summary>
    public Action onRoomTransitionBegan;
    public Action onRoomTransitionEnded;

    /// <summary>
    /// Handles returned by StartCoroutine in CreateRoom. Reset stops every non-null handle and then
    /// empties the list.
    /// </summary>
    private List<Coroutine> roomCreationCoroutines = new List<Coroutine>();
    private List<RoomFragmentData> allFragments = new List<RoomFragmentData>();

    // Key: fragment, Value: penalty for having been spawned recently
    private Dictionary<RoomFragmentData, float> recentRoomFragments = new Dictionary<RoomFragmentData, float>();

    /// <summary>
    /// Reset sets this to zero, and DebugSkipToBossRoom pushes it forward to the next multiple of
    /// bossRoomsEveryXRooms.
    /// </summary>
    private int roomCount;

    /// <summary>
    /// Index 0 is the current room and index 1 is the next room. GetCurrentRoom and PlayerSpawned
    /// index into it directly, so both throw if the list is empty.
    /// </summary>
    private List<Room> rooms = new List<Room>();
    public Room GetCurrentRoom() { return rooms[0]; }
    private Transform constructionContainer;

    private BossInfo previousBossInfo;

    protected override void Awake()
    {
        base.Awake();
        constructionContainer = MitabexHelper.AttachTo(new GameObject("Construction Container").transform, transform, true, true, true);
        // Places the container at world x = -30, away from where rooms are shown.
        constructionContainer.transform.position = -Vector3.right * 30;

        // The handler appends to allFragments rather than replacing it, so fragment selection sees
        // nothing until the pool is ready.
        ResourcesManager.Instance.onPoolReady += () =>
        {
            // Debug builds get to see all fragments; builds meant to be submitted
            // have no access to unfinished fragments.
            if (LootyEnvironment.isProductionBuild)
            {
                allFragments.AddRange(ResourcesManager.Instance.fragments.Where(x => !x.unfinished));
            }
            else
            {
                Debug.Log("Ignoring unfinished fragments since this is not a production build.");
                allFragments.AddRange(ResourcesManager.Instance.fragments);
            }
        };
    }

    /// <summary>
    /// Hooks room completion and player spawning. It also registers the boss-skip shortcut as a
    /// debug UI button.
    /// </summary>
    private void Start()
    {
        Singleton<PlayerManager>.Instance.onPlayerCompletedRoom += PlayerCompletedRoom;
        Singleton<PlayerManager>.Instance.onPlayerSpawned += PlayerSpawned;

        DebugUIComponent debugUIComponent = gameObject.AddComponent<DebugUIComponent>();
        debugUIComponent.AddMethodCall(DebugSkipToBossRoom, "Skip To Next Boss Room");
    }

    private bool debug_skipping_to_boss_room;
    /// <summary>
    /// The shortcut only works in the editor (Shift+E). The flag stops a second press from starting
    /// another skip while one is still running.
    /// </summary>
    private void Update()
    {
        // Debug shortcut to skip to the next boss room
        if (Application.isEditor && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.E) && !debug_skipping_to_boss_room)
        {
            DebugSkipToBossRoom();
        }
    }

    private EnvironmentTheme lastTheme;
    /// <summary>
    /// Worked example with bossRoomsEveryXRooms = 10: roomCount 23 has remainder 3, so it becomes
    /// 30. A count already at 30 has remainder 0 and jumps a full 10, to 40.
    /// </summary>
    private void DebugSkipToBossRoom()
    {
        debug_skipping_to_boss_room = true;

        // Figure out how off we are, then push the roomCount so the next room will be a boss room.
        int roomNumberRemainder = roomCount % bossRoomsEveryXRooms;
        roomCount += bossRoomsEveryXRooms - roomNumberRemainder;

        Debug.Log("Teleporting to room " + roomCount + ", be patient...");

        // Atlantis all the rooms.
        StopAllCoroutines();

        // Destroys every room except rooms[0], which the player is standing in. The second loop
        // then removes index 1 repeatedly, because each removal shifts the remaining rooms down,
        // and count - 1 removals leave only the current room.
        int existingRoomCount = rooms.Count;
        for (int i = 1; i < existingRoomCount; i++)
        {
            rooms[i].BecomeInactiveAndPoolEverythingAndThenDestroySelf();
        }
        for (int i = 1; i < existingRoomCount; i++)
        {
            rooms.RemoveAt(1);
        }

        // Now we can spawn the appropriate rooms to get us bootstrapped properly.
        // Stop players from moving while this nonsense goes down.
        InterfaceManager.instance.PlayerCanMove = false;
        // Three rooms are queued. Only the first carries a callback: after 0.25 seconds it lets
        // the player move again, skips the player forward a room, and clears the skip flag.
        CreateRoom((room) =>
            {
				CoAnimator.Callback (delegate {
					InterfaceManager.instance.PlayerCanMove = true;
					Singleton<PlayerManager>.Instance.DebugSkipToNextRoom ();
					debug_skipping_to_boss_room = false;
				}, 0.25f, true, null);
            });
        CreateRoom();
        CreateRoom();
    }

    /// <summary>
    /// Stop creating rooms, reset parity.
    /// </summary>
    /// <param name="createNewRoom">If you want to restart the director, leave this false.</param>
    public void Reset(bool createNewRoom = true)
    {
        roomCreationCoroutines.Where(x => x != null).ForEach(x => StopCoroutine(x));
        roomCreationCoroutines.Clear();
        roomCount = 0;
        recentRoomFragments.Clear();

        foreach(Room room in rooms)
        {
            // NOTE: When restarting a game, this does not call the recycle method on any grid objects. Could cause bugs.
            room.BecomeInactiveAndPoolEverythingAndThenDestroySelf();
        }

        rooms.Clear();

        if(!createNewRoom)
        {
            // Simply exit.
            return;
        }

        // NOTE: rooms should be destroyed after this.
        if (ResourcesManager.Instance.Populated)
        {
            SpawnStartingRooms();
        }
        else
        {
            ResourcesManager.Instance.onPoolPopulated -= SpawnStartingRooms;
            ResourcesManager.Instance.onPoolPopulated += SpawnStartingRooms;
        }
    }

    /// <summary>
    /// Defers spawning until the restart overlay covers the screen, using the same remove-then-add
    /// pattern so repeated calls leave one handler.
    /// </summary>
    private void SpawnStartingRooms()
    {
        // Wait for the screen to be covered
        if (InterfaceManager.Instance.RestartOverlay.ScreenCovered)
            SpawnStartingRoomsNow();
        else
        {
            InterfaceManager.Instance.RestartOverlay.onScreenCovered -= SpawnStartingRoomsNow;
            InterfaceManager.Instance.RestartOverlay.onScreenCovered += SpawnStartingRoomsNow;
        }
    }

    /// <summary>
    /// Removes both deferred handlers so the starting rooms are built once per Reset, whichever
    /// event triggered the call. It then queues roomsToQueue rooms; with the default of 2 that is
    /// the current room and the next one.
    /// </summary>
    private void SpawnStartingRoomsNow()
    {
        InterfaceManager.Instance.RestartOverlay.onScreenCovered -= SpawnStartingRoomsNow;
        ResourcesManager.Instance.onPoolPopulated -= SpawnStartingRooms;

        // No callback on the first two; one for current room, one for next room
        for (int i = 0; i < roomsToQueue; i++)
            CreateRoom();
    }

    /// <summary>
    /// Expects rooms[0] to exist already. The player is placed at that room's spawnPos and the room
    /// is then activated.
    /// </summary>
    private void PlayerSpawned(Player player)
    {
        rooms[0].AddGridObject(player, rooms[0].spawnPos, false, null);
        rooms[0].BecomeActive();
    }

    /// <summary>
    /// Called when the camera reaches nextRoom. If the player died during the transition, it only
    /// logs a warning, and neither the event nor the analytics call fires.
    /// </summary>
    public void CameraFinishedTransitionToRoom(Room nextRoom)
    {
        Player player = PlayerManager.instance.CurrentPlayer;
        if(player == null)
        {
            Debug.LogWarning("Player was dead after the camera finished transitioning...?");
            return;
        }

        player.EndTransitioningRooms();
        player.EnterRoom(nextRoom);

        if (onRoomTransitionEnded != null)
            onRoomTransitionEnded();

        // ANALYTICS: Mission begin (show the next level)
		Yodo1Manager.Instance.AnalyticsMission(PlayerManager.Instance.RoomsCompleted + 1, AnalyticsMissionStatus.MissionBegin);
    }

    /// <summary>
    /// Ignores completion of anything but rooms[0], and rejects the case where the next room is the
    /// same object.
    /// </summary>
    private void PlayerCompletedRoom(Player player, Room completedRoom, int roomsCompletedSoFar)
    {
        if(completedRoom != rooms[0])
        {
            Debug.LogError("Player Completed " + completedRoom + " which was not the current room! current: " + rooms[0]);
            return;
        }

        Room oldRoom = rooms[0];
        Room roomToTransitionTo = rooms[1];
        if(completedRoom == roomToTransitionTo)
        {
            Debug.LogError("Completed room == next room! " + completedRoom.name);
            return;
        }

        // The next room is activated before the camera starts moving so it is visible during the
        // transition.
        roomToTransitionTo.gameObject.SetActive(true);

        PlayerManager.Instance.AddEarnedExperience(ExperienceRewardType.RoomCleared);
        InterfaceSoundsList.Instance.roomTransition.Play();

        CameraManager.instance.TransitionToRoom(roomToTransitionTo);

        player.BeginTransitioningRooms();
        player.CompleteRoom();
        oldRoom.RemoveGridObject(player);

        if (onRoomTransitionBegan != null)
            onRoomTransitionBegan();

        // Starts building a replacement room. Removing oldRoom right after shifts the next room to
        // index 0, so GetCurrentRoom returns it while the camera is still moving.
        CreateRoom();
        rooms.Remove(oldRoom);

        // clean up after waiting for camera transition to finish
        CoAnimator.Callback(() =>
        {
            oldRoom.BecomeInactiveAndPoolEverythingAndThenDestroySelf();
        }, 4);
    }

    private void CreateRoom(Action<Room> callback = null)
    {
        roomCreationCoroutines.Add(StartCoroutine(CreateRoomCoroutine(callback)));
    }

    /// <summary>
    /// Adds one or two coins, then a curve-driven number of monsters. Each spawn uses the
    /// fragment's suggested position for that type if one is left, and otherwise a random cell.
    /// Every spawned cell is added to locationsToClear.
    /// </summary>
    private void SprinkleMonsterAndTreasuresInNormalRoom(Room room, Dictionary<GridObjectType, List<IntVector2>> suggestedSpawns, int length, int existingTreasure, ref HashSet<IntVector2> locationsToClear)
    {
        // The integer overload of Random.Range excludes its maximum, so this yields 1 or 2.
        int amountOfCoinToSpawn = UnityEngine.Random.Range(1, 3);

        // The count stays a float, and the loop below runs while it is above zero. For example,
        // 2.3 spawns three monsters (2.3, 1.3, 0.3), while 2.0 spawns two.
        float enemiesLeftToSpawn = UnityEngine.Random.Range(minAmountOfEnemiesToSpawn.Evaluate(room.roomNumber), maxAmountOfEnemiesToSpawn.Evaluate(room.roomNumber));

		HashSet<IntVector2> takenSpawnLocations = room.GetTakenSpawnLocations();
        // A position that is already taken is skipped without lowering the count, so the loop
        // keeps drawing until enough coins are placed.
        while (amountOfCoinToSpawn > 0)
        {
            // Attempt a suggestion by the fragment
            IntVector2 pos = -IntVector2.one;
            // Suggestions are used in list order and removed even when the cell turns out to be
            // taken, so each suggestion is tried at most once.
            if (suggestedSpawns.ContainsKey(GridObjectType.Treasure) && suggestedSpawns[GridObjectType.Treasure].Count > 0)
            {
                pos = suggestedSpawns[GridObjectType.Treasure].First();
                suggestedSpawns[GridObjectType.Treasure].RemoveAt(0); // Can only escape once
            }

            // Retry
            if (pos == -IntVector2.one)
                pos = new IntVector2(Random.Range(0, roomWidth), Random.Range(0, length));

            if (takenSpawnLocations.Contains(pos))
                continue;

            // Spawn the coins
            GridObject coinSpawnObject = ResourcesManager.InstantiatePoolable<GridObject>(CoinPrefab, null, false, false, false);
            coinSpawnObject.gridPos = pos;
            room.AddGridObject(coinSpawnObject, pos, false, null);

            locationsToClear.Add(pos);

            // Coins that do not block movement leave their cell free, so a later coin or monster
            // may land on the same cell.
            if (coinSpawnObject.BlocksMovementFor(null))
                takenSpawnLocations.Add(pos); // Prevent doubling up on the block

            amountOfCoinToSpawn--;
        }

        // We're doing monsters after the coins
        takenSpawnLocations.UnionWith(room.GetDangerousSpawnLocations());
        while (enemiesLeftToSpawn > 0)
        {
            // Attempt a suggestion by the fragment
            IntVector2 pos = -IntVector2.one;
            if (suggestedSpawns.ContainsKey(GridObjectType.Monster) && suggestedSpawns[GridObjectType.Monster].Count > 0)
            {
                pos = suggestedSpawns[GridObjectType.Monster].First();
                suggestedSpawns[GridObjectType.Monster].RemoveAt(0); // Can only escape once
            }

            // Retry
            if (pos == -IntVector2.one)
                pos = new IntVector2(Random.Range(0, roomWidth), Random.Range(0, length));

            if (takenSpawnLocations.Contains(pos))
                continue;

            // Spawn the monster
            GridObject spawn = ResourcesManager.InstantiatePoolable<GridObject>(GetMonsterPrefabForRoomNumber(room.roomNumber), null, false, false, false);
            spawn.gridPos = pos;
            room.AddGridObject(spawn, pos, false, null);
            // Every monster claims its cell, whether or not it blocks movement, so no two monsters
            // share a position.
            takenSpawnLocations.Add(pos);

            locationsToClear.Add(pos);

            enemiesLeftToSpawn--;
        }
    }

    /// <summary>
    /// Uses only fragments whose environmentId matches the boss's environment, all starting at
    /// weight 1. Each pick drops the chosen fragment's weight to 0.1, so repeats are less likely
    /// but still possible. Fragments already in the room count toward the length target, and the
    /// coroutine yields one frame per pick.
    /// </summary>
    private IEnumerator GetFragmentsForBossRoom(BossInfo bossInfo, Room room)
    {
        // Get all fragments
        List<RoomFragmentData> allFragmentsForEnvironment = allFragments.Where(x => x.environmentId == bossInfo.environment.id).ToList();

        WeightedDictionary<RoomFragmentData> dictionary = new WeightedDictionary<RoomFragmentData>();
        if(allFragmentsForEnvironment.Count == 0)
        {
            Debug.LogError("No fragments for enviroment type " + bossInfo.environment);
            yield break;
        }
        allFragmentsForEnvironment.ForEach(x => dictionary.Set(x, 1));

        if (dictionary.Count == 0)
        {
            Debug.LogError("Empty dictionary while trying to create boss room! boss: " + bossInfo.boss + " in environment: " + bossInfo.environment);
            yield break;
        }

        // Get fragments until length >= averageLength
        while (room.fragments.Sum(x => x.length) < averageBossRoomLength)
        {
            RoomFragmentData chosenFragment = dictionary.Random();
            dictionary.Set(chosenFragment, 0.1f);
            room.fragments.Add(chosenFragment);
            yield return null;
        }
    }

    /// <summary>
    /// Builds a special room from fragments of roomType, with weights recomputed each round as 1
    /// minus a visit penalty that lasts only for this call. A pick sets its penalty to 0.9, then
    /// every penalty drops by 0.15. The fragment just picked therefore has weight 0.25 next round
    /// and gains 0.15 per later pick, clamped between 0 and 1.
    /// </summary>
    private IEnumerator GetFragmentsForSpecialRoom(RoomFragmentType roomType, Room room)
    {
        List<RoomFragmentData> specialRoomFragments = allFragments.Where(x => x.type == roomType).ToList();

        WeightedDictionary<RoomFragmentData> dictionary = new WeightedDictionary<RoomFragmentData>();
        Dictionary<RoomFragmentData, float> fragmentVisits = new Dictionary<RoomFragmentData, float>();
        if (specialRoomFragments.Count == 0)
        {
            Debug.LogError("Empty fragments while trying to create special room! type: " + roomType);
            yield break;
        }

        while (room.fragments.Sum(x => x.length) < averageRoomLength)
        {
            dictionary.Clear();
            specialRoomFragments.ForEach(x => dictionary.Set(x, 1f - (fragmentVisits.ContainsKey(x) ? fragmentVisits[x] : 0)));

            room.fragments.Add(dictionary.Random());
            if (fragmentVisits.ContainsKey(room.fragments.Last()))
                fragmentVisits[room.fragments.Last()] = 0.9f;
            else
                fragmentVisits.Add(room.fragments.Last(), 0.9f);

            List<RoomFragmentData> keys = fragmentVisits.Keys.ToList();
            foreach (RoomFragmentData d in keys)
            {
                if (fragmentVisits[d] > 0)
                    fragmentVisits[d] = Mathf.Clamp01(fragmentVisits[d] - 0.15f);
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Never returns less than one row. For example, bounds of 0 and 0.4 round to 0, which is
    /// raised to 1.
    /// </summary>
    private int GetRandomAmountOfEmptyRowsToSpawn(int roomNumber)
    {
        return Mathf.Max(Mathf.RoundToInt(Random.Range(minEmptyPaddingRowsToSpawn.Evaluate(roomNumber), maxEmptyPaddingRowsToSpawn.Evaluate(roomNumber))), 1);
    }

    /// <summary>
    /// Candidates are Normal fragments with a positive chance at this room number and no entry in
    /// recentRoomFragments, whatever that entry's value. Chosen fragments are removed from the
    /// weights, so none repeats within a room. Each pick adds a penalty of 1, or 0.75 for generic
    /// fragments, capped at 1.
    /// </summary>
    private IEnumerator GetFragmentsForNormalRoom(Room room)
    {
        RoomFragmentType roomType = RoomFragmentType.Normal;

        List<RoomFragmentData> allFragmentsForRoomType = allFragments.Where(x => x.type == roomType).ToList();

        WeightedDictionary<RoomFragmentData> chanceDictionary = new WeightedDictionary<RoomFragmentData>();
        float chanceToSpawn = 0;
        for (int i = 0; i < allFragmentsForRoomType.Count; i++)
        {
            if(recentRoomFragments.ContainsKey(allFragmentsForRoomType[i]))
            {
                // We don't want to give a chance to fragments that are DEFINITELY not more likely, based on how often they show up.
                continue;
            }

            chanceToSpawn = allFragmentsForRoomType[i].GetLowestChanceToSpawnAtRoom(room.roomNumber);
            if (chanceToSpawn > 0)
            {
                chanceDictionary.Set(allFragmentsForRoomType[i], chanceToSpawn);
            }
        }

        if (chanceDictionary.Count == 0)
        {
            Debug.LogError("No appropriate fragments found for room number " + room.roomNumber);
        }
		else if(chanceDictionary.Count < 20)
        {
			Debug.LogWarning("Running low on possible fragments at room number " + room.roomNumber + "; fragments: " + chanceDictionary.Count);
		}

        // Get normal fragments until there are at least five rows
        do
        {
            // The do-while always makes at least one pick before checking the summed length.
            RoomFragmentData chosenFragment = chanceDictionary.Random();
            chanceDictionary.Remove(chosenFragment);
            room.fragments.Add(chosenFragment);

            float penalty = chosenFragment.isGeneric ? 0.75f : 1; // Generic fragments are 25% less penalizing
            float currentPenalty = recentRoomFragments.ContainsKey(chosenFragment) ? recentRoomFragments[chosenFragment] : 0;
            recentRoomFragments[chosenFragment] = Mathf.Clamp01(currentPenalty + penalty);
            yield return null;
        }
        while (room.fragments.Sum(x => x.length) < 5);

		int emptyRows;

		// add space between the tiles
		List<RoomFragmentData> pickedFragments = room.fragments.ToList();
		// Loops over a snapshot so the inserted empty rows are not themselves visited. Each picked
		// fragment except the last gets its drawn number of Empty rows placed directly after it.
		// For example, [A, B, C] with draws 2 and 1 becomes [A, E, E, B, E, C].
		for (int j = 0; j < pickedFragments.Count; j++)
		{
			emptyRows = GetRandomAmountOfEmptyRowsToSpawn(room.roomNumber);

			RoomFragmentData fragment = pickedFragments[j];
			if (fragment == pickedFragments.Last())
				continue;

			for (int i = 0; i < emptyRows; i++)
			{
				room.fragments.Insert(room.fragments.IndexOf(fragment) + 1, RoomFragmentData.Empty);
			}
		}

		// Insert empty rows at the beginning
		emptyRows = GetRandomAmountOfEmptyRowsToSpawn(room.roomNumber);
		for (int i = 0; i < emptyRows; i++)
		{
			room.fragments.Insert(0, RoomFragmentData.Empty);
		}

		// Insert empty rows at the end
		emptyRows = GetRandomAmountOfEmptyRowsToSpawn(room.roomNumber);
		for (int i = 0; i < emptyRows; i++)
		{
			room.fragments.Add(RoomFragmentData.Empty);
		}

        // Pad next to random non-empty fragments until length >= averageLength
        while (room.fragments.Sum(x => x.length) < averageRoomLength)
        {
            int index = room.fragments.IndexOf(room.fragments.Where(x => x.name != "empty").Random());
            if (UnityEngine.Random.value < 0.5f)
            {
                if (index == 0)
                    index++;
                room.fragments.Insert(index - 1, RoomFragmentData.Empty);
            }
            else
            {
                if (index == room.fragments.Count - 1)
                    index--;
                room.fragments.Insert(index + 1, RoomFragmentData.Empty);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Returns false if the fragment's last row (position[1] == length - 1) has any spawner that is
    /// not a decoration, treasure or generic spawner. For example, one monster spawner in that row
    /// makes it false.
    /// </summary>
    private bool IsLastRowOfFragmentHarmless(RoomFragmentData data)
    {
        return data.spawners.Where(x => x.position[1] == data.length - 1 && x.type != GridObjectType.Decoration && !x.isGeneric && x.type != GridObjectType.Treasure).Count() == 0;
    }

    /// <summary>
    /// Ensure that no matter what, the game will be completeable
    /// </summary>
    public void EnsurePathIsClear(Room room, IntVector2 start, IntVector2 end)
    {
        PathResult pathResult;
        bool blockerless = false;

        do
        {
            pathResult = room.GetPathToGridPos(start, end, null, true);
            blockerless = pathResult.IsSuccessful(false);

            switch (pathResult.resultType)
            {
                case PathResultType.OutOfBounds:
                    Debug.LogError("Something horrible went wrong while trying to create a room. Result: " + pathResult.resultType, room);
                    return;

                case PathResultType.PartiallyReachedGoal:
                case PathResultType.PathImpossible:
                    GridObject blocker = pathResult.lastBlocker;
                    if (blocker == null)
                    {
                        Debug.LogError("Tried to clear up the path to the room goal, but there wasn't anything blocking the end!", room);
                        return;
                    }
                    // An optional debug marker is placed where the removed blocker stood.
                    if (Room.display_pathing_cubes)
                    {
                        MitabexHelper.AttachTo(MitabexHelper.Instantiate(Resources.Load<Transform>("Assets/Prefabs/Editor/PathError.prefab"), null, false, false, false), room, false, false, false).localPosition = blocker.transform.localPosition;
                    }
                    room.RemoveGridObject(blocker);
                    blocker.BecomePoolableAndDisableComponents();
                    // Forces at least one more search after a removal, so the path is checked
                    // again without that blocker.
                    blockerless = false;
                    break;
                default:
                    break;
            }

        }
        while (!blockerless);
    }

    /// <summary>
    /// Adds a coin to the GridObject's position in the room. Won't do anything if the object or it's room are null.
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public GridObject AddTreasureFromGridObject(GridObject go)
    {
        if (go == null || go.room == null)
        {
            Debug.LogWarning("GridObject or its room were null for adding treasure! GO: " + go + ", Room: " + (go != null ? go.room : null), go);
            return null;
        }

        // Passes the prefab itself with the third argument true, as SpawnMonsterFrom does, rather
        // than a pooled instance as SprinkleMonsterAndTreasuresInNormalRoom uses.
        return go.room.AddGridObject(CoinPrefab, go.gridPos, true, null);
    }

    /// <summary>
    /// Builds a fresh weighted table on each call from monsters with canSpawn set and a positive
    /// chance at roomNumber, each weighted by that chance.
    /// </summary>
    public GridObject GetMonsterPrefabForRoomNumber(int roomNumber)
    {
        WeightedDictionary<GridObject> dictionary = new WeightedDictionary<GridObject>();
        float chanceToSpawn;
        List<GridObject> allMonsters = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.Monster).Where(x => x.canSpawn).ToList();
        for (int i = 0; i < allMonsters.Count; i++)
        {
            chanceToSpawn = allMonsters[i].chanceToSpawn.GetChanceToSpawnAtRoomNumber(roomNumber);
            if (chanceToSpawn > 0)
            {
                dictionary.Set(allMonsters[i], chanceToSpawn);
            }
        }
        return dictionary.Random();
    }

    /// <summary>
    /// Add a monster in the same room at that grid position.
    /// </summary>
    /// <param name="spawner"></param>
    /// <param name="roomNumber"></param>
    /// <returns></returns>
    public GridObject SpawnMonsterFrom(GridObject spawner, int roomNumber)
    {
        GridObject toSpawn = GetMonsterPrefabForRoomNumber(roomNumber);
        return spawner.room.AddGridObject(toSpawn, spawner.gridPos, true, spawner);
    }
}
