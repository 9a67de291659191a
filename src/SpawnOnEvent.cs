/*
 * Spawns a coin, a monster, a visual effect or a chosen grid object when a selected event fires.
 * Awake subscribes to movement, health or another SpawnOnEvent, depending on spawnOnEvent. Create
 * fires in Start, and Pool fires as the object is pooled. Spawn applies checks in order: enabled
 * state, resource readiness, floor bounds, a random chance and a spawn limit. It then takes the
 * first branch that is set and reports the outcome through onSpawnCheck, so another instance can
 * react to a failure.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(GridObject))]
public class SpawnOnEvent : MonoBehaviour, IPoolableComponent
{
	public enum SpawnEvent
	{
		Move,
		Hot,
		Death,
		ProjectileDiedWithoutHittingAnything,
		Create,
		Hurt,
		Pool
	}

	public virtual bool RequiresFloor { get {
			return true;
		}
	}

	public SpawnEvent spawnOnEvent;

	public GridObject objectToSpawn;
	public VFXObject vfxToSpawn;

	public bool spawnCoin;

	public bool hasLimitedSpawns;

	public int limitedSpawnCount = 1;

	public bool spawnMonster;

	[Tooltip("Chances of spawning every time the event triggers.")]
	[Range(0f, 1f)]
	public float spawnChance = 1f;

	/// <summary>
	/// This instance spawns whenever the referenced one reports a failed spawn check, chaining
	/// fallbacks.
	/// </summary>
	public SpawnOnEvent requiredToFail;

	public UnityAction<bool, GridObject> onSpawnCheck;

	[ReadOnly]
	public bool hasSpawned;
	private GridObject gridObject;

	/// <summary>
	/// Set from limitedSpawnCount in BecomeActiveFromPool and decremented after each spawn that
	/// gets past the checks.
	/// </summary>
	private int spawnsLeft;

	private Vector3 deathPos;

	private void Awake()
	{
		gridObject = GetComponent<GridObject>();
		Projectile projectile = GetComponent<Projectile>();

		if (gridObject == null)
		{
			UnityEngine.Debug.LogError("Grid Object was null for SpawnOnEvent!", transform);
		}

		if (spawnOnEvent == SpawnEvent.Move && gridObject.movement == null)
		{
			UnityEngine.Debug.LogError("Movement was null for SpawnOnMove! (Also not supported for projectiles) " + this, transform);
		}

		if (spawnOnEvent == SpawnEvent.Death && gridObject.health == null && projectile == null)
		{
			UnityEngine.Debug.LogError("Health/Projectile was null for SpawnOnDie! " + this, transform);
		}

		if (spawnOnEvent == SpawnEvent.ProjectileDiedWithoutHittingAnything && projectile == null)
		{
			UnityEngine.Debug.LogError("Projectile was null for SpawnOnProjectileNotHitAnything! " + this, this);
		}

		if (spawnOnEvent == SpawnEvent.Move)
		{
			gridObject.movement.onMovementStart += MovementStarted;
		}

		if (spawnOnEvent == SpawnEvent.Hurt)
		{
			// Subscribes to every health change, not only to damage.
			gridObject.health.OnHealthChanged += Damaged;
		}

		// Pool also subscribes to death, but Die spawns only for Death. For Pool it just records
		// the position.
		if (spawnOnEvent == SpawnEvent.Death || spawnOnEvent == SpawnEvent.Pool)
		{
			if (gridObject.health != null)
			{
				gridObject.health.OnDeath += Die;
			}
		}

		if (requiredToFail != null)
		{
			requiredToFail.onSpawnCheck += OtherSpawnCheck;
		}
	}

	private void OtherSpawnCheck(bool success, GridObject result)
	{
		if (!success)
		{
			Spawn();
		}
	}

	private void Damaged(Health health, GridObject attacker, int damageTaken)
	{
		Spawn();
	}

	private void Start()
	{
		if (spawnOnEvent == SpawnEvent.Create)
		{
			Spawn();
		}
	}

	public void Spawn(Vector3? overridePosition = null)
	{
		// Pool is exempt because pooling disables this component.
		if (!enabled && spawnOnEvent != SpawnEvent.Pool)
		{
			return;
		}

		if (spawnOnEvent == SpawnEvent.Pool && !ResourcesManager.Instance.Populated)
		{
			return;
		}

		if (RequiresFloor && gridObject.room)
		{
			// An object out of the room's bounds reports failure and spawns nothing.
			if (gridObject.room.CheckOutOfBounds(gridObject, true)) {
				if (onSpawnCheck != null)
				{
					onSpawnCheck(false, null);
				}
				return;
			}
		}
		// Check if we hit the chance to spawn
		if (UnityEngine.Random.value > spawnChance)
		{
			if (onSpawnCheck != null)
			{
				onSpawnCheck(false, null);
			}
			return;
		}

		// An exhausted limit returns without calling onSpawnCheck.
		if (hasLimitedSpawns && spawnsLeft <= 0)
		{
			return;
		}
		// The branches are exclusive and checked in order: coin, monster, VFX, then objectToSpawn.
		if (spawnCoin)
		{
			GridObject result = Singleton<LevelDirector>.Instance.AddTreasureFromGridObject(gridObject);
			if (onSpawnCheck != null)
			{
				onSpawnCheck(true, result);
			}
		}
		else if (spawnMonster)
		{
			GridObject monster = Singleton<LevelDirector>.Instance.SpawnMonsterFrom(gridObject, gridObject.room.roomNumber);
			if (onSpawnCheck != null)
			{
				onSpawnCheck(true, monster);
			}
		}
		else if (vfxToSpawn)
		{
			VFXObject vfx = ResourcesManager.InstantiatePoolable(vfxToSpawn, layer: "Default");
			// Without an override the VFX is placed at this object, where it stands as the event fires.
			vfx.transform.position = overridePosition ?? transform.position;
		}
		else
		{
			if (objectToSpawn == null)
			{
				UnityEngine.Debug.LogError(this + " is missing object to spawn on " + spawnOnEvent + "! ", this);
				return;
			}
			if (gridObject == null || gridObject.room == null)
			{
				// Without a room, only objects off the Default layer fall through to plain
				// instantiation.
				if (gameObject.layer == LayerMask.NameToLayer("Default"))
				{
					UnityEngine.Debug.LogWarning("SpawnOnEvent: something was null, object to spawn: " + objectToSpawn + ", gridObject: " + gridObject + ", gridObject's room: " + (gridObject != null ? gridObject.room : null));
					return;
				}
			}
			GridObject spawned = null;
			if (gridObject != null && gridObject.room != null)
			{
				// Spawns on this object's own tile, with this object as the source.
				spawned = gridObject.room.AddGridObject(objectToSpawn, gridObject.gridPos, true, gridObject);
				// The room refuses a tile where another may not be replaced.
				if (spawned != null)
				{
					MitabexHelper.SetLayerRecursively(spawned, gameObject.layer);
				}
			}
			else
			{
				spawned = MitabexHelper.Instantiate(objectToSpawn, Singleton<ProjectileHolder>.Instance.transform);
				// x and z are rounded and y is floored, to snap onto the grid.
				spawned.transform.position = new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.FloorToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
				MitabexHelper.SetLayerRecursively(spawned, gameObject.layer);
			}
			if (onSpawnCheck != null)
			{
				onSpawnCheck(true, spawned);
			}
		}
		// Also reached after the coin, monster and VFX branches. The early returns in the object
		// branch skip it.
		if (hasLimitedSpawns)
		{
			spawnsLeft--;
		}
	}

	/// <summary>
	/// Places objectToSpawn at a given grid position, skipping every check of the other overload.
	/// It never touches the spawn limit.
	/// </summary>
	public void Spawn(IntVector2 gridPos)
	{
		GridObject spawned = null;
		if (this.gridObject != null && this.gridObject.room != null)
		{
			spawned = this.gridObject.room.AddGridObject(objectToSpawn, gridPos, true, this.gridObject);
			if (spawned != null)
			{
				MitabexHelper.SetLayerRecursively(spawned, gameObject.layer);
			}
		}
		else
		{
			spawned = MitabexHelper.Instantiate(objectToSpawn, Singleton<ProjectileHolder>.Instance.transform);
			spawned.transform.position = new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.FloorToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
			MitabexHelper.SetLayerRecursively(spawned, gameObject.layer);
		}
		if (onSpawnCheck != null)
		{
			onSpawnCheck(true, spawned);
		}
	}

	private void MovementStarted(Movement movement, IntVector2 startPos, IntVector2 endPos)
	{
		Spawn();
	}

	private void Die(Health health, GridObject attacker)
	{
		deathPos = transform.position;
		if (spawnOnEvent == SpawnEvent.Death)
		{
			Spawn();
		}
	}

	public void BecomePoolableAndDisable()
	{
		if (spawnOnEvent == SpawnEvent.Pool)
		{
			// Passes the current position as an override, so a VFX appears where the object was
			// pooled.
			Spawn(transform.position);
		}
		enabled = false;
	}

	public void BecomeActiveFromPool()
	{
		enabled = true;
		spawnsLeft = limitedSpawnCount;
	}
}
