/*
 * Pooled base for anything placed on a room grid. Awake caches sibling components, and the object
 * tracks integer grid position and facing along with their previous values. Health death is
 * relayed into a quest event and the defeated-monster record. Rooms are assigned through SetRoom,
 * and SetGridPosition checks bounds and, optionally, blockers before moving the transform.
 * Monsters, bosses, treasure and players snapshot their renderer materials in Awake and get them
 * back when reused from the pool. Stealth drives Detectable and its change event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[SelectionBase]
public class GridObject : PoolableObject, IPoolable {
    [Tooltip("Hides this gridObject in TestFlight and Production builds.")]
    [Header("Grid Object Info")]
    public bool unfinished;
    public GridObjectType type;
    [SerializeField]
    private Team _team;
    public ExperienceRewardType ExperienceType;
    public Transform ScoreResultsDisplayPrefab;

    [SerializeField]
    protected bool _canBeHunted;

    [Header("Quest settings")]
    public QuestEventType deathQuestType;

    public virtual Team Team {
        get { return _team; }
    }

    public bool CanBeHunted {
        get { return _canBeHunted; }
    }

    public Room room { get; private set; }
    private IntVector2 _gridPos;
    public IntVector2 gridPos {
        get { return _gridPos; }
        // Every assignment shifts the old value into prevGridPos, so setting the same position
        // twice makes both equal.
        set {
            prevGridPos = gridPos;
            _gridPos = value;
        }
    }
    public IntVector2 prevGridPos { get; private set; }
    private IntVector2 _facingDirection;
    public IntVector2 facingDirection {
        get {
            // A zero vector counts as unset and is replaced by (0,-1) on first read.
            if (_facingDirection == IntVector2.zero) {
                _facingDirection = -IntVector2.up;
            }
            return _facingDirection;
        }
        set {
            // Copies the raw backing field, so an unset previous facing stays zero until its own
            // getter fills it. The event fires on every set, even an unchanged one.
            prevFacingDirection = _facingDirection;

            _facingDirection = value;

            if (OnSetFacingDirection != null)
                OnSetFacingDirection(value);
        }
    }
    private IntVector2 _prevFacingDirection;
    public IntVector2 prevFacingDirection {
        get {
            // An unset previous facing falls back to the current facing, which may itself default
            // to down.
            if (_prevFacingDirection == IntVector2.zero) {
                _prevFacingDirection = facingDirection;
            }
            return _prevFacingDirection;
        }
        set {
            _prevFacingDirection = value;
        }
    }

    public IntVector2 facingGridPos {
        get { return gridPos + facingDirection; }
    }

    public bool isFacingEdgeOfRoom {
        // Only valid while a room is set, since room is read directly.
        get { return !room.GetIsInBounds(facingGridPos); }
    }

    public Animator animator { get; private set; }
    public Attack attack { get; private set; }
    public Collider collider { get; private set; }
    public Health health { get; private set; }
    public Movement movement { get; private set; }
    public List<MovementBlocker> movementBlockers { get; private set; }

    private ChanceToSpawn _chanceToSpawn;
    public ChanceToSpawn chanceToSpawn {
        get {
            // Looked up lazily and cached. When the component is missing, every read logs an error
            // and returns null.
            if (_chanceToSpawn == null) {
                _chanceToSpawn = GetComponent<ChanceToSpawn>();
            }
            if (_chanceToSpawn == null) {
                Debug.LogError(this + " is missing ChanceToSpawn, despite something trying to check it!", this);
            }
            return _chanceToSpawn;
        }
    }

    [Header("Effect tiles settings")]
    public EffectTileType[] effectTileImmunities = new EffectTileType[] { };

    protected override void Awake() {
        base.Awake();

        animator = GetComponent<Animator>();
        attack = GetComponent<Attack>();
        health = GetComponent<Health>();
        if (health != null) {
            // Hooked so that killed objects report their death through Die.
            health.OnDeath += Die;
        }
        collider = GetComponent<Collider>();
        movement = GetComponent<Movement>();
        if (movement != null) {
            movement.onMovementStart += MovementStarted;
            movement.onMovementEnd += MovementEnded;
        }
        movementBlockers = GetComponents<MovementBlocker>().ToList();

        // room is still null during Awake, so the position is read from localPosition's X and Z.
        gridPos = GetGridPosFromPosition();
        // Overwrites the value the setter just shifted in, so both start equal.
        prevGridPos = gridPos;

        switch (type) {
            case GridObjectType.Monster:
            case GridObjectType.Boss:
            case GridObjectType.Treasure:
            case GridObjectType.Player:
                // Includes inactive children so hidden renderers are restored as well.
                Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
                foreach (Renderer renderer in renderers) {
                    List<Material> materialList = new List<Material>();
                    materialList.AddRange(renderer.materials);
                    defaultMaterials.Add(renderer, materialList);
                }
                break;
            default:
                break;
        }
    }

    protected override void Start() {
        base.Start();

        if (type == GridObjectType.Undecided) {
            Debug.LogWarning(this + "'s type is currently undecided.", this);
        }
    }

    // virtual function that is called when it is instantiated (add stuff in the derived function)
    public virtual void Init() {
        if (OnInitialized != null) {
            OnInitialized(this);
        }
    }

    public void SetRoom(Room room) {
        this.room = room;
    }

    // remove it from the parent, sort of like destroy (should be able to add it back into a different room)
    public virtual void RemoveFromRoom() {
        if (room == null) {
            return;
        }

        room.RemoveGridObject(this);
    }

    protected virtual void Die(Health health, GridObject attacker) {
        SendDeathQuestEvent();
    }

    public void SendDeathQuestEvent() {
        // Deaths outside an active room count for neither quests nor defeated monsters.
        if (room == null || !room.roomActive) {
            return;
        }

        // An Unknown quest type skips only the quest event; the object is still recorded as
        // defeated.
        if (deathQuestType != QuestEventType.Unknown) {
            QuestsManager.HandleQuestEvent(new QuestEvent(deathQuestType, this));
        }

        PlayerManager.Instance.AddDefeatedMonster(this);
    }

    public virtual void FaceDirection(Vector2 dir) {
        Debug.LogWarning("Implement face direction!");
    }

    #region Defaults

    /// <summary>
    /// Returns whether the flag actually changed; Detectable becomes its opposite.
    /// </summary>
    public bool SetStealthed(bool stealthed) {
        if (_stealthed == stealthed)
            return false;
        _stealthed = stealthed;
        RefreshDetectable();
        return true;
    }

    private bool _stealthed = false;
    private bool _detectable = true;
    public bool Detectable { get { return _detectable; } }

    public Action<bool> OnSetDetectable;
    public Action<GridObject> OnInitialized;
    public Action<IntVector2> OnSetFacingDirection;

    private void RefreshDetectable() {
        SetDetectable(!_stealthed);
    }

    private void SetDetectable(bool detectable) {
        // Fires only on a real change, and before _detectable updates, so listeners still read the
        // old Detectable.
        if ((OnSetDetectable != null) && (_detectable != detectable))
            OnSetDetectable(detectable);
        _detectable = detectable;
    }

    #endregion

    /// <summary>
    /// One blocking blocker is enough; blockers after it are not queried.
    /// </summary>
    public virtual bool BlocksMovementFor(GridObject mover) {
        for (int i = 0; i < movementBlockers.Count; i++) {
            if (movementBlockers[i].TryBlockMovementFor(mover)) {
                return true;
            }
        }
        return false;
    }

    protected virtual void MovementStarted(Movement movement, IntVector2 startPos, IntVector2 endPos) {

    }

    protected virtual void MovementEnded(Movement movement, IntVector2 startPos, IntVector2 endPos) {

    }

    protected virtual void ChangedFacingDirection(Movement movement, IntVector2 from, IntVector2 to) {

    }

    /// <summary>
    /// Returns false without moving when there is no room, the target is out of bounds, or, with
    /// checkForBlockers, the room refuses the move. On success the grid position and transform are
    /// set together.
    /// </summary>
    public bool SetGridPosition(IntVector2 gridPos, bool checkForBlockers = false) {
        if (room == null) {
            return false;
        }

        // make sure it doesn't go over the bounds if it has a room
        if (!room.GetIsInBounds(gridPos)) {
            return false;
        }

        if (checkForBlockers && !room.CanMoveToPos(gridPos, this)) {
            return false;
        }

        this.gridPos = gridPos;

        transform.localPosition = gridPos.ToVector3X0Z();

        return true;
    }

    private Dictionary<Renderer, List<Material>> defaultMaterials = new Dictionary<Renderer, List<Material>>();

    public IntVector2 GetGridPosFromPosition() {
        if (room == null) {
            // Without a room the local position is used; with one, the offset from the room's
            // world origin is used.
            return transform.localPosition.ToIntVector2XZ();
        } else {
            return (transform.position - room.transform.position).ToIntVector2XZ();
        }
    }

    #region Interface Methods

    public override void BecomePoolableAndDisableComponents() {
        // Must come before SetRoom(null), because RemoveFromRoom returns early once room is null.
        RemoveFromRoom();
        SetRoom(null);

        base.BecomePoolableAndDisableComponents();

        if (animator != null) {
            animator.ResetAllParameters();

            // make it stop shooting projectiles if it was
            if (!animator.SetTriggerIfExists("pool")) {
                animator.SetTriggerIfExists("idle");
            }
        }
    }

    public override void BecomeActiveFromPool() {
        base.BecomeActiveFromPool();

        if (animator != null) {
            animator.ResetAllParameters();
            animator.SetTriggerIfExists("pool");
        }

        // set its facing direction based on what it looks like
        facingDirection = transform.forward.ToIntVector2XZ();
        // The repeated assignment makes prevFacingDirection match the new facing rather than the
        // facing from before pooling.
        facingDirection = transform.forward.ToIntVector2XZ();

        if (defaultMaterials.Count > 0) {
            foreach (KeyValuePair<Renderer, List<Material>> pair in defaultMaterials) {
                // Restores the materials snapshot from Awake and skips renderers that Unity
                // reports as destroyed.
                if (pair.Key) {
                    pair.Key.materials = pair.Value.ToArray();
                }
            }
        }
    }

    #endregion
}
