/*
 * Builds and runs one rectangular grid room as a Unity component: it lays out floor, walls and
 * colliders, keeps the room's grid objects, answers movement and A* path queries, and collapses
 * the floor row by row. Init spreads tile spawning over frames, then registers the given objects
 * and the door, and leaves the room on the "Inactive Room" layer until BecomeActive moves it to
 * "Default" and subscribes to player death and completion. The gridObjects list is the shared
 * record that movement checks, pathing, pitfall damage and collapse all scan. Collapse advances
 * lastCollapsedRow, which bounds checks read, and halts on flags set by player events. Teardown
 * pools the contents over frames and then destroys the room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(SnapToGrid))]
public class Room : MonoBehaviour {
	public static bool display_pathing_cubes = false;

	/// <summary>
	/// Set by BecomeActive and cleared on teardown; AddGridObject also reads it to choose the layer
	/// for newly added objects.
	/// </summary>
	public bool roomActive;
	public bool requiresThemeTransition { get; private set; }
	public int doorPosX;
	public IntVector2 dimensions { get; protected set; }
	public bool completed { get; private set; }
	public int roomNumber { get; set; }
	public EnvironmentTheme environmentTheme { get; private set; }
	/// <summary>
	/// Fires at most once per activation, because BecomeActive returns early while the room is
	/// already active.
	/// </summary>
	public RoomBecameActiveEvent onActivated = new RoomBecameActiveEvent();
	public Action<Room, GridObject> onAddGridObject;
	public Action<Room, GridObject> onRemoveGridObject;
	public Action<Room> onRoomDestroyed;
	public bool hasBoss { get { return type == RoomFragmentType.Boss; } }

	public List<GridObject> gridObjects = new List<GridObject>();
	[ReadOnlyAttribute]
	public RoomDoor door;
	[ReadOnlyAttribute]
	public IntVector2 entrance;

	public bool nextRoomReady;

	protected Transform floorTilesContainer;
	protected Transform wallTilesContainer;			
	protected Transform gridObjectsContainer;		
	protected Transform propsContainer;

	/// <summary>
	/// One floor tile per cell, indexed [x, y]. AddGridObject swaps in floor-replacing objects
	/// here, and the collapse reads whole rows from this array rather than from gridObjects.
	/// </summary>
	private GridObject[,] mainFloorTiles;
	/// <summary>
	/// Sits at row -1 under the entrance, outside mainFloorTiles; it is only built when roomNumber
	/// is not 0, so it stays null in room 0.
	/// </summary>
	private GridObject entranceFloortile;
	/// <summary>
	/// Built lazily on the first GetDangerousSpawnLocations call and never rebuilt.
	/// </summary>
	private HashSet<IntVector2> dangerousLocations;
	private RoomFragmentType type;
	private Attack pitfallAttack;

	/// <summary>
	/// Halts both the row loop and tiles already shaking or falling; stopMoreRowsCollapse only
	/// stops new rows from starting.
	/// </summary>
	private bool stopAllCollapse;
	private bool stopMoreRowsCollapse;
	private bool waitingForPlayerToMove;
	/// <summary>
	/// -2 means nothing has collapsed yet, and -1 means only the entrance tile has dropped. Bounds
	/// checks use this value as the moving lower edge of the room.
	/// </summary>
	private int lastCollapsedRow = -2;

	/// <summary>
	/// The cell just below the entrance, which GetIsInBounds accepts even though it lies outside
	/// the grid rectangle.
	/// </summary>
	public IntVector2 spawnPos { get { return entrance + IntVector2.down; } }

	[ReadOnlyAttribute]
	public List<RoomFragmentData> fragments = new List<RoomFragmentData>();
	/// <summary>
	/// Coroutine. The order matters: door must be set before the walls are spawned because AddWall
	/// reads the door's cell, and mainFloorTiles must be allocated before the floor loop writes
	/// into it. The given objects are added only after the floor exists, so floor-replacing objects
	/// can swap out the tile under them.
	/// </summary>
	public IEnumerator Init(int roomNumber, bool requiresThemeTransition, IntVector2 entrance, IntVector2 dimensions, RoomDoor door, List<GridObject> gridObjectsToAdd, EnvironmentTheme environment, RoomFragmentType type) {
		this.roomNumber = roomNumber;
		name = "Room " + roomNumber;
		this.requiresThemeTransition = requiresThemeTransition;
		this.entrance = entrance;
		this.dimensions = dimensions;
		this.door = door;
		environmentTheme = environment;
		this.type = type;

		// The kinematic Rigidbody keeps physics from moving the room while still letting the box
		// colliders added below act as one body.
		gameObject.AddComponent<ProjectileBlocker>();

		Rigidbody rb = gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = true;

		SetupWallColliders(dimensions);

		mainFloorTiles = new GridObject[dimensions.x, dimensions.y];
		lastCollapsedRow = -2;
		// Waits until every floor row has spawned, at one row per frame.
		yield return StartCoroutine(SpawnEnvironmentRoutine());
		foreach (var gridObject in gridObjectsToAdd) {
			AddGridObject(gridObject, gridObject.gridPos);
		}
		
		// The door object is wired to this room separately and is not entered into gridObjects.
		door.gridObject.SetRoom(this);
		door.gridObject.Init();
		
		// The room starts out of play; BecomeActive switches it back to the Default layer.
		MitabexHelper.SetLayerRecursively(this, LayerMask.NameToLayer("Inactive Room"));
	}

	/// <summary>
	/// Locks the door if the door reports monsters to fight, otherwise opens it at once. The
	/// container's children are copied first, so the loop walks a fixed set.
	/// </summary>
	public void ActiveChildren() {
		if (door) {
			if (door.ShouldLockForMonsters(this)) {
				door.Lock();
			} else {
				door.UnlockQuick();
			}
		}

		var gridObjectsToActivate = new List<Transform>();
		if (gridObjectsContainer != null) { gridObjectsToActivate.AddRange(gridObjectsContainer.GetChildren()); }
		foreach (var gridObjectTransform in gridObjectsToActivate) {
			var gridObject = gridObjectTransform.GetComponent<GridObject>();
			gridObject.BecomeActiveFromPool();
		}
	}

	/// <summary>
	/// Idempotent. Each event subscription made here is undone in
	/// BecomeInactiveAndPoolEverythingAndThenDestroySelf.
	/// </summary>
	public void BecomeActive() {
		if (roomActive) {
			return;
		}
		roomActive = true;

		onActivated.Invoke(this);

		MitabexHelper.SetLayerRecursively(this, LayerMask.NameToLayer("Default"));

		// Only Normal rooms collapse, and only when the level director allows it and the
		// no-collapse cheat is off. Even then, collapse only waits for the player's first move.
		if (!CheatsManager.GetSwitch(CheatSwitchType.NoCollapse) && Singleton<LevelDirector>.Instance.RoomCollapseEnabled && type == RoomFragmentType.Normal) {
			WaitForPlayerToInitiateCollapse();
		}

		Singleton<PlayerManager>.Instance.onPlayerDied += OnPlayerDied;
		Singleton<PlayerManager>.Instance.onPlayerCompletedRoom += OnPlayerCompletedRoom;
	}

	/// <summary>
	/// Stopping collapse first makes any shaking or falling tile routines exit instead of moving
	/// pooled objects.
	/// </summary>
	public void BecomeInactiveAndPoolEverythingAndThenDestroySelf() {
		roomActive = false;
		StopAllCollapsing();
		// Coroutines cannot be started on an inactive GameObject, so the room is switched on
		// before Pool runs.
		if (!gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
		}
		StartCoroutine(Pool(true));
		waitingForPlayerToMove = false;

		Singleton<PlayerManager>.Instance.onPlayerDied -= OnPlayerDied;
		Singleton<PlayerManager>.Instance.onPlayerCompletedRoom -= OnPlayerCompletedRoom;
		if (Singleton<PlayerManager>.Instance.CurrentPlayer != null) {
			Singleton<PlayerManager>.Instance.CurrentPlayer.movement.onMovementEnd -= OnPlayerMoved;
		}
	}

	/// <summary>
	/// With pool true, this pools every projectile tagged with this room and every child grid
	/// object, one per frame, then destroys the room. With false, it skips entranceFloortile and
	/// any object carrying a RoomComponent, and keeps the room.
	/// </summary>
	private IEnumerator Pool(bool pool) {
		var childrenTransforms = new List<Transform>();
		if (gridObjectsContainer != null) { childrenTransforms.AddRange(gridObjectsContainer.GetChildren()); }

		if (pool) {
			IEnumerable<Projectile> projectiles = FindObjectsOfType<Projectile>().Where(x => x.room == this);
			projectiles.ForEach(x => x.BecomePoolableAndDisableComponents());
		}
		foreach (var childTransform in childrenTransforms) {
			var go = childTransform.GetComponent<GridObject>();
			if (!go) {
				continue;
			}
			if (pool || go != entranceFloortile) {
				var roomComponents = go.GetComponents<RoomComponent>();
				if (pool || roomComponents.Length == 0) {
					go.BecomePoolableAndDisableComponents();
				}
			}

			// Spreads the pooling cost over frames instead of doing it all in one.
			yield return null;
		}
		// Then the room itself goes, so it does not stay standing where a later room is laid out.
		if (pool) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Spawns a floor tile on every cell and requests walls on border cells, where corners request
	/// two. Because AddWall discards 0 and -90, only the left column (90) and the top row (180) get
	/// visible walls. Example for a 3x3 room: corner (0,0) asks for 90 and 0 and keeps 90; corner
	/// (2,2) asks for -90 and 180 and keeps 180; edge (1,0) asks for 0 and gets none.
	/// </summary>
	private IEnumerator SpawnEnvironmentRoutine() {
		SpawnContainers();

		for (int z = 0; z < dimensions.height; z++) {
			for (int x = 0; x < dimensions.width; x++) {
				SpawnFloorTileAtPosition(new IntVector2(x, z));
				if (x == 0 || x == dimensions.width - 1 || z == 0 || z == dimensions.height - 1) {
					if (x == 0 || x == dimensions.width - 1) {
						if (z == 0 || z == dimensions.height - 1) {
							AddWall(x, z, (x == 0 ? 90 : -90));
							AddWall(x, z, (z == 0 ? 0 : 180));
							continue;
						}
					}
					int rot = (z == dimensions.height - 1 ? 180 : 0);
					if (x == 0) {
						rot = 90;
					} else if (x == dimensions.width - 1) {
						rot = -90;
					}
					AddWall(x, z, rot);
				}
			}

			// One frame per row.
			yield return null;
		}

		// Room 0 gets no entrance tile, so its collapse starts at row 0.
		if (roomNumber != 0) {
			AddEntranceTile();
		}

	}

	public void SetCompleted(bool completed) {
		this.completed = completed;
	}

	public void SpawnContainers() {
		if (floorTilesContainer == null) { floorTilesContainer = new GameObject("Floors").transform.AttachTo(transform); }
		if (wallTilesContainer == null) { wallTilesContainer = new GameObject("Walls").transform.AttachTo(transform); }
		if (gridObjectsContainer == null) { gridObjectsContainer = new GameObject("Objects").transform.AttachTo(transform); }
		if (propsContainer == null) { propsContainer = new GameObject("Props").transform.AttachTo(transform); }
	}
	/// <summary>
	/// Picks a random prefab from the theme. The tile goes only into mainFloorTiles, never into
	/// gridObjects, so movement and pathing ignore it.
	/// </summary>
	private void SpawnFloorTileAtPosition(IntVector2 position) {
		GridObject floorTile = ResourcesManager.InstantiatePoolable<GridObject>(environmentTheme.floorTiles.RandomGridObject(), floorTilesContainer, true, true);
		floorTile.gridPos = position;
		mainFloorTiles[position.x, position.y] = floorTile;
		floorTile.transform.localPosition = position.ToVector3X0Z();
	}
	/// <summary>
	/// Rotation 0 and -90 walls are never built. The top wall on the door's cell is skipped so the
	/// doorway stays open.
	/// </summary>
	private void AddWall(int x, int y, float rotation) {
		if (rotation == -90f || rotation == 0f) {
			return;
		}

		if (door.gridObject.gridPos == new IntVector2(x, y) && rotation == 180f) {
			return;
		}

		var wall = ResourcesManager.InstantiatePoolable<GridObject>(environmentTheme.wallTiles.RandomGridObject(), wallTilesContainer, true, true);
		wall.transform.localPosition = new Vector3(x, 0, y);
		wall.transform.localRotation = Quaternion.Euler(0f, rotation, 0f);

	}

	/// <summary>
	/// Cell centres sit at integer coordinates, which is why centres are offset by -0.5. Example
	/// for 5x4: the top box is 5 wide and centred at x=2, z=4, just past the last row 3. The side
	/// boxes sit at x=5 and x=-1. The ground is 2 deep, centred at y=-1, so its top face is y=0. No
	/// box covers the near edge at z=-1.
	/// </summary>
	private void SetupWallColliders(IntVector2 dimensions) {
		var top = gameObject.AddComponent<BoxCollider>();
		top.size = new Vector3(dimensions.x, 8, 1);
		top.center = new Vector3(dimensions.x * 0.5f - 0.5f, 0, dimensions.y);

		var right = gameObject.AddComponent<BoxCollider>();
		right.size = new Vector3(1, 8, dimensions.y);
		right.center = new Vector3(dimensions.x, 0, dimensions.y * 0.5f - 0.5f);

		var left = gameObject.AddComponent<BoxCollider>();
		left.size = new Vector3(1, 8, dimensions.y);
		left.center = new Vector3(-1, 0, dimensions.y * 0.5f - 0.5f);

		var ground = gameObject.AddComponent<BoxCollider>();
		ground.size = new Vector3(dimensions.x, 2, dimensions.y);
		ground.center = new Vector3(dimensions.x * 0.5f - 0.5f, -1, dimensions.y * 0.5f - 0.5f);
	}

	/// <summary>
	/// Placed at (entrance.x, -1). The collapse drops it through entranceFloortile rather than
	/// through mainFloorTiles.
	/// </summary>
	private void AddEntranceTile() {
		entranceFloortile = ResourcesManager.InstantiatePoolable<GridObject>(environmentTheme.floorTiles.RandomGridObject(), floorTilesContainer, true, true);
		entranceFloortile.transform.localPosition = new Vector3(entrance.x, 0, -1);
		entranceFloortile.gridPos = new IntVector2(entrance.x, -1);
	}

	/// <summary>
	/// Uses world position, unlike grid objects, which use local grid positions. Shadows and the
	/// prop's particle systems are switched on only at Extra quality and are switched off
	/// otherwise.
	/// </summary>
	public void AddProp(GridObject prop, Vector3 pos) {
		prop.transform.parent = propsContainer;
		prop.transform.position = pos;

		QualityOptionSetting quality = Singleton<SaveManager>.Instance.optionSettings.quality;
		if(quality == QualityOptionSetting.Extra) {
			foreach (var renderer in prop.GetComponentsInChildren<MeshRenderer>(true)) {
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				renderer.receiveShadows = true;
			}
			foreach (var particle in prop.GetComponentsInChildren<ParticleSystem>(true)) {
				particle.gameObject.SetActive(true);
			}
		} else {
			foreach (var renderer in prop.GetComponentsInChildren<MeshRenderer>(true)) {
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				renderer.receiveShadows = false;
			}
			foreach (var particle in prop.GetComponentsInChildren<ParticleSystem>(true)) {
				particle.gameObject.SetActive(false);
			}
		}
		
	}

	/// <summary>
	/// Returns the added object, or null when the add is rejected. An effect tile is refused on a
	/// cell with an enabled EffectTileBlocker, and it replaces an overlapping effect tile only if
	/// CanBeReplacedBy allows it. With needsSpawn, the argument is a prefab that gets instantiated,
	/// so a rejection leaves it untouched. Otherwise the argument is the live instance and is
	/// killed or pooled on rejection.
	/// </summary>
	public GridObject AddGridObject(GridObject gridObject, IntVector2 pos, bool needsSpawn = false, GridObject spawner = null) {
		// Objects added to a room that is not yet active go on the "Inactive Room" layer, matching
		// the rest of the room.
		string layer = roomActive ? "Default" : "Inactive Room";

		if (gridObject == null) {
			Debug.LogError("Trying to add null gridobject to room!");
			return null;
		}

		GridObject gridObjectToAdd = gridObject;
		EffectTile gridEffectTile = gridObjectToAdd.GetComponent<EffectTile>();
		if (gridEffectTile != null) {
			// The cell is queried before the new object is registered, so the new object never
			// counts itself.
			var effectTileBlockers = GetGridObjectsAtPos(pos).SelectNotNull(x => x.GetComponent<EffectTileBlocker>()).ToArray();
			for (int i = 0; i < effectTileBlockers.Length; i++) {
				if (effectTileBlockers[i].enabled) {
					if (!needsSpawn) {
						gridEffectTile.Die();
					}
					return null;
				}
			}

			EffectTile etOverlapping = GetEffectTileAtPos(pos);
			if (etOverlapping != null) {
				if (etOverlapping.CanBeReplacedBy(gridEffectTile)) {
					etOverlapping.Die();
				} else {
					if (!needsSpawn) {
						gridObjectToAdd.BecomePoolableAndDisableComponents();
					}
					return null;
				}
			}
		}

		// Only here is gridObjectToAdd a new instance distinct from the argument.
		if (needsSpawn) {
			gridObjectToAdd = ResourcesManager.InstantiatePoolable<GridObject>(gridObject, gridObjectsContainer, false, false, false, layer);
		} else {
			if (!roomActive) {
				MitabexHelper.SetLayerRecursively(gridObjectToAdd, LayerMask.NameToLayer(layer));
			}
		}
		if (gridEffectTile != null) {
			gridObjectToAdd.GetComponent<EffectTile>().spawner = spawner;
		}

		if (TutorialManager.IsTutorialInProgress) {
			Wander wander = gridObjectToAdd.GetComponent<Wander>();
			// During the tutorial, wandering can be turned off, and a pickup can be refused
			// outright; in that case it is pooled and null is returned.
			if (wander != null && TutorialManager.ShouldDisableWanderForGridObject(this, gridObjectToAdd)) {
				wander.enabled = false;
			}
			Pickup pickup = gridObjectToAdd.GetComponent<Pickup>();
			if (pickup != null && TutorialManager.ShouldDisableCoinDrop(this, gridObjectToAdd)) {
				gridObjectToAdd.BecomePoolableAndDisableComponents();
				return null;
			}
		}

		gridObjectToAdd.AttachTo(gridObjectsContainer, true, false, false);
		// Monsters, and the player in room 0, face down toward the entrance side.
		if (gridObjectToAdd.type == GridObjectType.Monster || (gridObjectToAdd.type == GridObjectType.Player && roomNumber == 0)) {
			gridObjectToAdd.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			gridObjectToAdd.facingDirection = IntVector2.down;
			gridObjectToAdd.facingDirection = IntVector2.down;
		}
		if (gridObjectToAdd.movement != null) {
			gridObjectToAdd.movement.MoveTo(pos, false);
		}
		// The position is set through Movement when there is one, then the transform and gridPos
		// are set directly as well.
		gridObjectToAdd.transform.localPosition = pos.ToVector3X0Z();
		gridObjectToAdd.gridPos = pos;

		// A floor-replacing object takes the old tile's slot in mainFloorTiles, so the collapse
		// drops it in that tile's place. It is lowered by one game-scale unit. mainFloorTiles is
		// null before Init allocates it.
		if (gridObjectToAdd.GetComponent<ReplacesFloorTile>()) {
			if (mainFloorTiles != null) {
				GridObject originalFloorTile = mainFloorTiles[pos.x, pos.y];
				if (originalFloorTile != null) {
					originalFloorTile.BecomePoolableAndDisableComponents(); //swap main floor tile with replacing floor tile
					mainFloorTiles[pos.x, pos.y] = gridObjectToAdd;
				}
			}
			gridObjectToAdd.transform.localPosition += Vector3.down * MitabexHelper.GameScale;
		}

		// Registration, SetRoom, Init and the add callback come last, only after every rejection
		// path has been passed.
		gridObjects.Add(gridObjectToAdd);
		gridObjectToAdd.SetRoom(this);
		gridObjectToAdd.Init();
		if (onAddGridObject != null) { onAddGridObject(this, gridObjectToAdd); }
		return gridObjectToAdd;
	}

	public void AddProjectile(Projectile projectile) {
		projectile.SetRoom(this);
		projectile.Init();
	}

	/// <summary>
	/// Returns the first effect tile in list order, or null when the cell has none.
	/// </summary>
	public EffectTile GetEffectTileAtPos(IntVector2 pos) {
		return gridObjects.Where(x => x.gridPos == pos).SelectNotNull(x => x.GetComponent<EffectTile>()).FirstOrDefault();
	}

	public void KillEffectTileAtPos(IntVector2 pos) {
		EffectTile eft = gridObjects.Where(x => x.gridPos == pos).SelectNotNull(x => x.GetComponent<EffectTile>()).FirstOrDefault();
		if (eft) {
			eft.Die();
		}
	}


	public List<Pickup> GetPickups(bool cullUnobtainable = false) {

		IEnumerable<Pickup> pickupsCollection =
			gridObjects
			.Where(x => x.type == GridObjectType.Treasure)
			.Select(x => x.GetComponent<Pickup>())
			.Where(x => x != null);

		if (cullUnobtainable) {
			return pickupsCollection.Where(x => (x.PlayerCanPickUp && !x.PickedUp)).ToList();
		}

		return pickupsCollection.ToList();
	}

	public List<GridObject> GetTreasure() {
		return gridObjects.Where(x => x.type == GridObjectType.Treasure).ToList();
	}

	/// <summary>
	/// Linear scan over all grid objects. Projectiles are left out unless includeProjectiles is
	/// set; floor tiles are never included, since they are not in gridObjects.
	/// </summary>
	public List<GridObject> GetGridObjectsAtPos(IntVector2 pos, bool includeProjectiles = false) {
		List<GridObject> gridObjectsAtPosList = new List<GridObject>();

		for (int i = 0; i < gridObjects.Count; i++) {
			if (gridObjects[i].gridPos.x != pos.x) {
				continue;
			}

			if (gridObjects[i].gridPos.y != pos.y) {
				continue;
			}

			// A Projectile is itself a GridObject, so it is filtered by type here.
			if (!includeProjectiles && gridObjects[i] as Projectile != null) {
				continue;
			}

			gridObjectsAtPosList.Add(gridObjects[i]);
		}

		return gridObjectsAtPosList;
	}
	/// <summary>
	/// Only unregisters the object and fires the callback; it does not pool or destroy anything.
	/// </summary>
	public void RemoveGridObject(GridObject go) {
		gridObjects.Remove(go);

		if (onRemoveGridObject != null) { onRemoveGridObject(this, go); }
	}

	/// <summary>
	/// Compares rows with lastCollapsedRow. Example with lastCollapsedRow 2: row 1 is out either
	/// way, and row 2 is out only when collapsingIsOutOfBounds is set. Before any collapse (-2),
	/// nothing at row -1 or above is out. When destroyIfOutOfBounds is set, an object with health
	/// takes the pitfall attack and one without is pooled.
	/// </summary>
	public bool CheckOutOfBounds(GridObject gridObject, bool collapsingIsOutOfBounds = false, bool destroyIfOutOfBounds = false) {
		bool isOutOfBounds = collapsingIsOutOfBounds ? gridObject.gridPos.y <= lastCollapsedRow : gridObject.gridPos.y < lastCollapsedRow;
		if(isOutOfBounds && destroyIfOutOfBounds) {
			if(gridObject.health) {
				GetPitfallAttack().DoDamage(gridObject.health);
			} else {
				gridObject.BecomePoolableAndDisableComponents();
			}	
		}
		return isOutOfBounds;
	}

	/// <summary>
	/// Returns a new set holding all of row 0 plus every cell with an object that blocks movement.
	/// </summary>
	public HashSet<IntVector2> GetTakenSpawnLocations() {
		HashSet<IntVector2> positions = new HashSet<IntVector2>();
		for (int h = 0; h < dimensions.width; h++) {
			positions.Add(new IntVector2(h, 0));
		}

		positions.UnionWith(gridObjects.Where(x => x.BlocksMovementFor(null)).Select(x => x.gridPos));

		return positions;
	}

	/// <summary>
	/// Converts each DangerousPosition child's offset from the room into a grid cell. It returns a
	/// copy, so callers may change it without touching the cache.
	/// </summary>
	public HashSet<IntVector2> GetDangerousSpawnLocations() {
		if (dangerousLocations == null) {
			dangerousLocations = new HashSet<IntVector2>(GetComponentsInChildren<DangerousPosition>().Select(x => (x.transform.position - this.transform.position).ToIntVector2XZ()));
		}
		return new HashSet<IntVector2>(dangerousLocations);
	}

	/// <summary>
	/// Determines whether this instance can move to the specified position.
	/// </summary>
	/// <returns><c>true</c> if this instance can move to the specified position; otherwise, <c>false</c>.</returns>
	/// <param name="gridPos">Grid position.</param>
	public bool CanMoveToPos(IntVector2 gridPos, GridObject gridObject) {
		//special case, stepping through door
		bool isPlayer = gridObject is Player;
		// Stepping onto the cell above the door is a query with side effects. When the door is
		// open and traversable, it fires room completion, which stops this room's collapse, and it
		// makes the mover temporarily invincible before returning true.
		if (isPlayer && gridPos == door.gridObject.gridPos + IntVector2.up) {
			if (door.locked) {
				door.ShowLockedFeedback();
				SwipeHinter.ResetBadTapMoves();
				return false;
			}
			if (!door.traversable) {
				SwipeHinter.ResetBadTapMoves();
				return false;
			}
			Singleton<PlayerManager>.Instance.TriggerPlayerCompletedRoom(this);

			gridObject.health.BecomeTemporarilyInvincible(false);

			return true;
		}

		// Another object blocks both the cell it stands on and the cell it is currently moving
		// into. The mover itself is skipped.
		for (int i = 0; i < gridObjects.Count; i++) {
			GridObject gridObjectAtPosition = gridObjects[i];
			if (gridObjectAtPosition == gridObject) {
				continue;
			}
			if (gridObjectAtPosition.gridPos != gridPos) {
				if (gridObjectAtPosition.movement == null) {
					continue;
				}
				if (!gridObjectAtPosition.movement.IsMoving) {
					continue;
				}
				if (gridObjectAtPosition.movement.TargetGridPos != gridPos) {
					continue;
				}
			}

			if (gridObjectAtPosition.BlocksMovementFor(gridObject)) {
				return false;
			}
		}

		return GetIsInBounds(gridPos);
	}

	/// <summary>
	/// The spawn cell below the entrance is always in bounds. The lower edge is
	/// max(lastCollapsedRow, 0); for example, lastCollapsedRow 3 allows rows 3 and up, while -1 or
	/// -2 allows row 0 and up.
	/// </summary>
	public bool GetIsInBounds(IntVector2 gridPos) {
		if (gridPos == entrance + IntVector2.down) {
			return true;
		}
		return (0 <= gridPos.x && gridPos.x < dimensions.width &&
				Mathf.Max(lastCollapsedRow, 0) <= gridPos.y && gridPos.y < dimensions.height);
	}

	public IntVector2 WorldPosToGridPos(Vector3 worldPos) {
		return (worldPos - transform.position).ToIntVector2XZ();
	}

	/// <summary>
	/// Gets the path to a grid position as a List of IntVector2.
	/// <returns>The path to grid position.</returns>
	/// </summary>
	/// <param name="startPos">From grid position.</param>
	/// <param name="goalPos">To grid position.</param>
	public PathResult GetPathToGridPos(IntVector2 startPos, IntVector2 goalPos, GridObject gridObject, bool ignoreDynamicBlockers=false) {

		// Start equal to goal gives an empty path at cost 0. Otherwise, both points must lie
		// inside the grid rectangle, which excludes the entrance cell at row -1.
		if (startPos == goalPos) {
			return new PathResult(PathResultType.StartIsGoal, new List<IntVector2>(), 0);
		}

		if (startPos.x < 0 || startPos.x >= dimensions.width || startPos.y < 0 || startPos.y >= dimensions.height ||
			goalPos.x < 0 || goalPos.x >= dimensions.width || goalPos.y < 0 || goalPos.y >= dimensions.height) {
			return new PathResult(PathResultType.OutOfBounds, null, 100000, null);
		}


		// A* over four neighbours. Blocked cells are not excluded; they are only made expensive by
		// GetMovementCost, so a path can run through them and be cut afterwards.
		List<PriorityLocation> priorityQueue = new List<PriorityLocation>();

		Dictionary<IntVector2, IntVector2> cameFrom = new Dictionary<IntVector2, IntVector2>();
		Dictionary<IntVector2, int> costSoFar = new Dictionary<IntVector2, int>();


		priorityQueue.Add(new PriorityLocation(startPos, 0));
		cameFrom[startPos] = startPos;
		costSoFar[startPos] = 0;


		// Counts dequeued cells; passing 1000 gives up with PathImpossible and a cost of 100000.
		int iterations = 0, maxIterations = 1000;

		bool reachedGoalPos = false;
		GridObject offender = null;
		PathResultType resultType = PathResultType.ReachedGoal;
		IntVector2 cur = -IntVector2.one;

		while (priorityQueue.Count > 0) {
			cur = DequeueLowestPriority(priorityQueue);
			
			if (cur == goalPos) {
				reachedGoalPos = true;
				break;
			}

			foreach (IntVector2 neighbor in new IntVector2[] { cur + IntVector2.up, cur - IntVector2.up, cur + IntVector2.right, cur - IntVector2.right }) {
				if (neighbor.x < 0 || neighbor.y < 0 || neighbor.x > dimensions.width - 1 || neighbor.y > dimensions.height - 1) {
					continue;
				}

				// The step cost depends only on what occupies the neighbour, not on the cell being
				// left.
				int newCost = costSoFar[cur] + GetMovementCost(cur, neighbor, gridObject, goalPos, ignoreDynamicBlockers);

				// A cell is queued again whenever a cheaper cost is found. Older queue entries
				// stay, so a cell can be dequeued more than once.
				if (!costSoFar.ContainsKey(neighbor) || newCost < costSoFar[neighbor]) {
					costSoFar[neighbor] = newCost;
					int priority = newCost + GetHeuristic(neighbor, goalPos);
					priorityQueue.Add(new PriorityLocation(neighbor, priority));
					cameFrom[neighbor] = cur;
				}
			}
			iterations++;
			if (iterations > maxIterations) {
				Debug.LogError("Pathing error!");
				return new PathResult(PathResultType.PathImpossible, null, 100000, offender);
			}
		}

		List<IntVector2> path = new List<IntVector2>();


		// When the goal is not reached, the path is built toward the last cell dequeued instead.
		if (!reachedGoalPos) {
			resultType = PathResultType.PathImpossible;
			goalPos = cur;
		}

		//create the path by following cameFrom
		path.Add(goalPos);
		cur = goalPos;
		// Walks parents back from the goal until the parent is startPos, so the start is left out
		// and the goal is kept. Example: start (0,0), goal (2,0) gives [(1,0),(2,0)] after
		// reversing.
		while (true) {
			IntVector2 next = cameFrom[cur];
			if (next == startPos) {
				break;
			}
			if (cur != next) {
				path.Add(next);
			}

			cur = next;
		}
		path.Reverse();

		// Costs accumulate, so the first cell past a hard blocker (cost 10000) exceeds 10000. The
		// path is cut just before that cell, and that cell's blocker is reported as the offender.
		// Example: a wall at (1,0) gives a cost of 10001 there, so the path becomes empty and the
		// result is PartiallyReachedGoal.
		List<IntVector2> uncutPath = path;
		path = new List<IntVector2>();
		foreach (var pos in uncutPath) {
			if (costSoFar[pos] > 10000) {
				offender = GetGridObjectsAtPos(pos).Where(x => x.BlocksMovementFor(null)).FirstOrDefault();
				resultType = PathResultType.PartiallyReachedGoal;
				break;
			}
			path.Add(pos);
		}

		// The reported cost is the full cost to the goal, including any blocker cost beyond the
		// cut.
		return new PathResult(resultType, path, costSoFar[goalPos], offender);
	}

	/// <summary>
	/// Linear scan; strict less-than means ties go to the earliest queued entry.
	/// </summary>
	private IntVector2 DequeueLowestPriority(List<PriorityLocation> priorityQueue) {
		int lowest = 0;
		for (int i = 0; i < priorityQueue.Count; i++) {
			if (priorityQueue[i].priority < priorityQueue[lowest].priority) {
				lowest = i;
			}
		}
		var newLocation = priorityQueue[lowest].location;
		priorityQueue.RemoveAt(lowest);

		return newLocation;
	}
	
    /// <summary>
    /// Base cost is 1 per step. Each blocker on the target cell adds 5 if it can be killed, or if
    /// it is dynamic and ignoreDynamicBlockers is set; any other blocker adds 10000.
    /// </summary>
    private int GetMovementCost(IntVector2 current, IntVector2 next, GridObject mover, IntVector2 goalPos, bool ignoreDynamicBlockers) {

		int cost = 1;
		//cost for gridObjects

		GridObject gridObject;
		for (int i = 0; i < gridObjects.Count; i++) {
			gridObject = gridObjects[i];
			// Projectiles and the mover never add cost.
			if (gridObject is Projectile) { continue; }
			if (gridObject == mover) {
				continue;
			}
			if (gridObject.gridPos.x == next.x) {
				if (gridObject.gridPos.y == next.y) {
					if (gridObject.BlocksMovementFor(mover)) {
						if (gridObject.health != null && gridObject.health.canDie && gridObject.health.CanBeAttackedBy(null)) {
							cost += 5;
						} else if (ignoreDynamicBlockers && gridObject.GetComponent<MovementBlocker>().isDynamic) {
							cost += 5;
						} else {
							cost += 10000;
						}
					}
				}
			}
		}
		return cost;
	}

	/// <summary>
	/// Manhattan distance. It never overestimates, because every step costs at least 1.
	/// </summary>
	private int GetHeuristic(IntVector2 from, IntVector2 to) {
		return Mathf.RoundToInt(Mathf.Abs(from.x - to.x) + Mathf.Abs(from.y - to.y));
	}

	private void WaitForPlayerToInitiateCollapse() {
		waitingForPlayerToMove = true;
	}

	/// <summary>
	/// One-shot: the first move reported while waiting clears the flag. Collapse starts only when
	/// the move ends on row 0 or above, and only then does the room unsubscribe from that Movement.
	/// </summary>
	public void OnPlayerMoved(Movement movement, IntVector2 startPos, IntVector2 endPos) {
		if (!waitingForPlayerToMove) {
			return;
		}
		waitingForPlayerToMove = false;
		
		if (endPos.y >= 0) {
			StartCollapseRoom();
			movement.onMovementEnd -= OnPlayerMoved;
		}
	}

	private void StartCollapseRoom() {
		waitingForPlayerToMove = false;
		stopAllCollapse = false;
		stopMoreRowsCollapse = false;
		StartCoroutine(CollapseRoomRoutine());
	}

	/// <summary>
	/// Death stops new rows but lets tiles already shaking or falling finish. Room completion stops
	/// those tiles too.
	/// </summary>
	private void OnPlayerDied(Player player) {
		StopMoreRowsCollapsing();
	}

	private void OnPlayerCompletedRoom(Player player, Room room, int n) {
		StopAllCollapsing();
	}

	private void StopAllCollapsing() {
		waitingForPlayerToMove = false;
		stopAllCollapse = true;
	}

	private void StopMoreRowsCollapsing() {
		stopMoreRowsCollapse = true;
	}

	/// <summary>
	/// Starts one row past lastCollapsedRow, which is -1 on the first run. Example: a 3-row room
	/// with an entrance tile drops rows -1, 0, 1 and 2 in turn, each followed by the pause.
	/// </summary>
	private IEnumerator CollapseRoomRoutine() {
		int currentRow = lastCollapsedRow + 1;
		
		// The pause between rows comes from a curve evaluated at roomNumber, so it can differ per
		// room.
		yield return new WaitForSeconds(Singleton<LevelDirector>.Instance.timeBeforeRoomCollapse);
		float pauseBetweenRows = Singleton<LevelDirector>.Instance.TimeBetweenRowsCollapsedCurve.Evaluate(roomNumber);
		while (currentRow < dimensions.y) {
			if (stopAllCollapse || stopMoreRowsCollapse) {
				yield break;
			}
			// Row -1 drops the entrance tile. Without one, as in room 0, it jumps straight to row
			// 0.
			if (currentRow <= -1) {
				if (entranceFloortile) {
					currentRow = -1;
					DropFloorTile(entranceFloortile);
				} else {
					currentRow = 0; // this means there is no entranceFloortile
				}
			}
			// Updated before the tiles start shaking, so bounds checks and CheckOutOfBounds treat
			// the row as gone immediately.
			lastCollapsedRow = currentRow;
			if (currentRow >= 0) {
				QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.DropTile, null));
				for (int x = 0; x < dimensions.x; x++) {
					GridObject floorTile = mainFloorTiles[x, currentRow];
					if (floorTile) {
						DropFloorTile(floorTile);
					}
				}
			}
			currentRow++;
			yield return new WaitForSeconds(pauseBetweenRows);
		}
		yield break;
	}

	/// <summary>
	/// Objects without Movement on the tile's cell fall with it. Objects that have Movement are
	/// left to the pitfall damage instead.
	/// </summary>
	private void DropFloorTile(GridObject floorTile) {
		List<GridObject> gridObjectsInFloor = GetGridObjectsAtPos(floorTile.gridPos).Where(x => x.movement == null).ToList();
		gridObjectsInFloor.Add(floorTile);
		StartCoroutine(DropGridObjectsAtPosRoutine(gridObjectsInFloor, floorTile.gridPos));
	}

	/// <summary>
	/// A random delay of up to 0.2s staggers the tiles within a row. The tiles then shake for a set
	/// duration, deal pitfall damage, and fall under constant acceleration until they pass the set
	/// depth.
	/// </summary>
	private IEnumerator DropGridObjectsAtPosRoutine(List<GridObject> objs, IntVector2 gridPos) {
		

		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f)); //after move finishes vibrate

		VFXParticles vfx = ResourcesManager.InstantiatePoolable<VFXParticles>(Singleton<LevelDirector>.Instance.CollapseTileVFX);
		vfx.transform.position = transform.position + gridPos.ToVector3X0Z();

		float time = 0f;
		float duration = Singleton<LevelDirector>.Instance.collapsingVibrationDuration;
		var startPosLocal = gridPos.ToVector3X0Z(); //cache this value so we don't hit the expensive gridPos cache every frame
		var intensity = Singleton<LevelDirector>.Instance.collapsingVibrationIntensity;
		while (time < duration) {
			// While the game is paused, the shake keeps yielding without advancing its timer.
			if (Time.timeScale == 0f) { yield return null; continue; }
			if (stopAllCollapse) { //room stopping this early means the tile is done for
				vfx.BecomePoolableAndDisableComponents();
				yield break;
			}
			Vector3 pos = startPosLocal + new Vector3(UnityEngine.Random.Range(-intensity, intensity), 0, UnityEngine.Random.Range(-intensity, intensity));
			SetGridObjectsLocalPositions(objs, pos);
			time += Time.deltaTime;
			yield return null;
		}

		// Hits things standing on the column when the shake ends. The effect is pooled 0.2s later.
		DoPitfallDamageToPos(gridPos);
		vfx.InvokeBecomePoolable(0.2f);

		//Drop
		time = 0f;
		bool lowEnough = false;
		float a = Singleton<LevelDirector>.Instance.collapsingTileAcceleration;
		float depth = Singleton<LevelDirector>.Instance.collapsingTileDepth;
		while (!lowEnough) {
			if (stopAllCollapse) {
				yield break;
			}
			time += Time.deltaTime;
			// y = -½·a·t². Example: with a = 20 and depth = -2, the fall ends once ½·20·t² ≥ 2,
			// that is after about 0.45s.
			Vector3 pos = startPosLocal - new Vector3(0, 0.5f * a * time * time, 0);
			if (pos.y <= depth) {
				lowEnough = true;
				for (int i = 0; i < objs.Count;) {
					// Entries that were destroyed or already pooled are dropped instead of being
					// pooled again.
					if (objs[i] == null || objs[i].poolable) {
						objs.RemoveAt(i);
						continue;
					}
					objs[i].BecomePoolableAndDisableComponents();
					i++;

				}
				// A second hit catches anything that stepped onto the column during the fall.
				DoPitfallDamageToPos(gridPos);
				yield break;
			}
			SetGridObjectsLocalPositions(objs, pos);
			yield return null;
		}
	}

	/// <summary>
	/// Every object in the list is moved to the same local position; destroyed entries are skipped.
	/// </summary>
	private void SetGridObjectsLocalPositions(List<GridObject> objs, Vector3 position) {
		foreach (var obj in objs) {
			if (obj == null) { continue; }
			obj.transform.localPosition = position;
		}
	}

	/// <summary>
	/// Built once on first use. It deals 99 damage, ignores invincibility and uses the pitfall
	/// death effect. It also retypes the room's own GridObject as Room, so the room's GameObject
	/// must carry a GridObject.
	/// </summary>
	private Attack GetPitfallAttack() {
		if (pitfallAttack == null) {
			pitfallAttack = gameObject.AddComponent<Attack>();
			pitfallAttack.CustomDeathEffectType = CustomDeathEffectType.PITFALL;
			pitfallAttack.SetDamage(99);
			pitfallAttack.ignoreInvicibility = true;
			GetComponent<GridObject>().type = GridObjectType.Room;
		}
		return pitfallAttack;
	}

	/// <summary>
	/// Hits every object with health in the same column at or below pos.y, meaning on collapsed
	/// rows. Example for pos (2,3): an object at (2,1) is hit, one at (2,3) moving to (2,4) is
	/// spared, and one at (2,5) is not checked.
	/// </summary>
	private void DoPitfallDamageToPos(IntVector2 pos) {
		List<GridObject> toDamage = gridObjects.Where(x => x != null && x.health != null && x.gridPos.x == pos.x && x.gridPos.y <= pos.y).ToList();
		for (int j = 0; j < toDamage.Count; j++) {
			if (toDamage[j].movement) {
				if (toDamage[j].movement.IsMoving && toDamage[j].movement.TargetGridPos.HasValue) {
					if (toDamage[j].movement.TargetGridPos.Value.y > pos.y) {
						continue;
					}
				}
			}
			GetPitfallAttack().DoDamage(toDamage[j].health);
		}
	}
	
	/// <summary>
	/// Forwards the event only to grid objects that carry a WirelessSignalBroadcaster.
	/// </summary>
	public void HandleQuestEvent(QuestEvent qe) {
		WirelessSignalBroadcaster wirelessSignalBroadcaster;
			for (int i = 0; i < gridObjects.Count; i++) {
				wirelessSignalBroadcaster = gridObjects[i].GetComponent<WirelessSignalBroadcaster>();
				if (wirelessSignalBroadcaster != null) {
					wirelessSignalBroadcaster.HandleQuestEvent(qe);
				}
			}
	}
	
	/// <summary>
	/// Sends the signal to every WirelessSignalReceiver found under each grid object, including
	/// nested children.
	/// </summary>
	public void BroadcastSignal(string signalID, bool active) {
		gridObjects.SelectMany(x => x.GetComponentsInChildren<WirelessSignalReceiver>()).
			ForEach(x => x.ReceiveWirelessSignal(signalID, active));
	}
}
