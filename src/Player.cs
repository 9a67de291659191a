/*
 * Player is a GridObject that turns touch, simulated touch or keyboard input into moves, attacks
 * and charged powers. Each frame Update picks an input source and applies the begin and release
 * gates. UpdateInput then sorts the touch into began, held or ended. ExecuteInput fires readied
 * powers, attacks a hittable object in the target tile, or moves. A move or attack refused by
 * cooldown stores a copy of the touch. ExecuteQueuedInput replays that copy when a movement ends,
 * an attack finishes or a cooldown ends. Holding a touch raises PowerActivateProgress to ready
 * powers, and damage, death and room transitions interrupt them.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[Serializable]
[RequireComponent(typeof(Attack), typeof(Movement), typeof(Health))]
[RequireComponent(typeof(TieredStats))]
public class Player : GridObject
{
	[ReadOnly]
	public bool isDummy;

	#region Levels
	[Header("Levels")]
	public int OverrideMaxLevel = -1;
	[SerializeField]
	private LevelUpRewardType[] _levelRewards;
	#endregion Levels
	
	#region Character Select
	[SerializeField] 
	[Tooltip("Make sure you include the base costume's idle mesh first! This is how the Hero Select knows how many costumes a hero has.")]
	private Transform[] _costumeIdleDisplays;
	
	[Header("Character Select Info")]
	[Tooltip("Uncheck this if you have to unlock this hero via other means (like quests, or buying).")]
	public bool availableInVendingMachine = true;
	public bool availableForPurchase = true;
	
	[Tooltip("No quest or anything for this character")]
	public bool isSecretUnlockable;
	public bool announceOnRelease;
	public PlayerType playerType;
	public string localizationID;
	
	[Header("Character Select Display")]
	public bool downAndUpDisplaySimultaneous;
	public bool leftAndRightDisplaySimultaneous;
	public CharacterSelectDisplay downDisplay;
	public CharacterSelectDisplay rightDisplay;
	public CharacterSelectDisplay upDisplay;
	public CharacterSelectDisplay leftDisplay;
	
	private CustomHeroUnlock _customHeroUnlock;
	#endregion Character Select

	public float turnWaitTimeOverride = -1f;

	#region Effect Settings

	[Header("Effect Settings")]
	public Transform optionalHaloPosition;
	
	#endregion Effect Settings

	#region Input
	[Header("Input")]
	public bool UseHoldTimeOverride;
	/// <summary>
	/// Bounds on the hold time needed to ready powers when snappy controls are off; faster drags
	/// need longer holds.
	/// </summary>
	public float MinHoldTimeForPower = 0.17f;
	public float MaxHoldTimeForPower = 1f;
	/// <summary>
	/// Copy of a touch whose action hit a cooldown, replayed once by ExecuteQueuedInput.
	/// </summary>
	private TouchData _queuedTouch;

	/// <summary>
	/// When false, ExecuteQueuedInput discards the queued touch instead of replaying it.
	/// </summary>
	private bool _queueingEnabled = true;

	/// <summary>
	/// While set, the next executed input fires powers instead of moving or attacking.
	/// </summary>
	private bool _powerReady;
	
	public bool CanTurnWhileUsingPower = true;

	/// <summary>
	/// Set by InterruptPowers and by shaking off a sticky tile; Update ignores input until the
	/// touch ends.
	/// </summary>
	private bool _waitForTouchRelease;
	/// <summary>
	/// Set after a snappy move fires mid-drag, so the rest of that drag is dropped until a new
	/// touch begins.
	/// </summary>
	private bool _waitForTouchBegin;

	protected TouchData _currentTouch;

	private KeyboardInput _keyboardInput;
	private bool _gotKeyboardInput;
	protected bool _attackButtonPressedDown;
	protected bool _attackButtonPressed;
	protected bool _attackbuttonReleased;

	protected bool _attackReady;
	#endregion Input

	protected GameObject _haloEffect;

	/// <summary>
	/// Highest row reached by stepping up, so each new row counts once toward MoveForward quests;
	/// reset on room transitions and pool activation.
	/// </summary>
	protected float _furthestZ;

	#region Delegates
	public delegate void SpawnHandler();
	public delegate void EnterRoomHandler(Room room);
	public event EnterRoomHandler OnEnterRoom;
	public delegate void ReadyPowerHandler();
	public event ReadyPowerHandler OnReadyPower;
	public delegate void ExecutePowerHandler();
	public event ExecutePowerHandler OnExecutePower;
	public delegate void InterruptPowerHandler();
	public event InterruptPowerHandler OnInterruptPower;
	public delegate void BecomeVisibleToEnemiesHandler(bool visible);
	#endregion Delegates

	public event SpawnHandler OnSpawned;
	
	public bool TransitioningRooms { get; private set; }
	
	/// <summary>
	/// Level n of 2 or more reads index n-2. With 4 rewards, level 3 returns entry 1 and level 5
	/// returns entry 3. Level 6, or any level below 1, logs an error and returns Unknown.
	/// </summary>
	public LevelUpRewardType GetLevelUpReward(int level)
	{
		if (level == 1)
		{
			return LevelUpRewardType.Unknown;
		}
		if (_levelRewards.Length >= level - 1 && level >= 2)
		{
			return _levelRewards[level - 2];
		}
		Debug.LogError("Unknown level reward for " + this + " at level " + level);
		return LevelUpRewardType.Unknown;
	}

	public Transform[] CostumeIdleDisplays => _costumeIdleDisplays;
	
	public string localizationDescID => localizationID + "_desc";

	public string localizationQuestID => "quest_" + localizationID;

	public string localizationQuestCompletedID => "quest_" + localizationID + "_unlocked";

	/// <summary>
	/// Looked up on first access and cached; if the component is missing it is looked up again on
	/// the next access.
	/// </summary>
	public CustomHeroUnlock CustomHeroUnlock
	{
		get
		{
			if (_customHeroUnlock == null)
			{
				_customHeroUnlock = GetComponent<CustomHeroUnlock>();
			}

			return _customHeroUnlock;
		}
	}

	public float PowerActivateProgress { get; private set; }
	
	public TieredStats TieredStats { get; private set; }

	/// <summary>
	/// Subscribes to the events that replay queued input and interrupt powers. Objects whose name
	/// starts with an underscore skip the level reward check.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (!InterfaceManager.Instance)
		{
			enabled = false;
		}

		if (animator == null)
		{
			Debug.LogError("Animator was null on Player!", transform);
		}

		if (string.IsNullOrEmpty(localizationID))
		{
			Debug.LogWarning("Player is missing localizedID name! " + this, this);
		}

		attack.OnAttackFinished += AttackFinished;
		attack.Cooldown.onCooldownEnded += AttackOrMoveCooldownEnded;
		health.OnHurt += HealthHurt;
		movement.Cooldown.onCooldownEnded += AttackOrMoveCooldownEnded;

		TieredStats = GetComponent<TieredStats>();
		GetTier();

		if (!(gameObject.name.StartsWith("_")))
		{
			// Max level minus one entries are needed, covering levels 2 through the max.
			if (_levelRewards.Length < PlayerManager.Instance.GetMaxLevel(this) - 1)
			{
				Debug.LogWarning(this + " is missing some LevelUpRewards, it doesn't have as much as the max level");
			}
			else if ((from x in _levelRewards where x == LevelUpRewardType.Unknown select x).Count() > 0)
			{
				Debug.LogWarning(this + " has some unknown Level up Rewards set!");
			}
		}
	}

	protected override void Start ()
	{
		if( !isDummy )
		{
			movement.TryRotateTo( IntVector2.up, true );
		}
	}
	
	public override void Init()
	{
		base.Init();
		// RemoveFromRoom removes this handler before calling the base, while room is still set.
		movement.onMovementEnd += room.OnPlayerMoved;
	}
	
	public override void RemoveFromRoom()
	{
		if (room == null)
		{
			return;
		}
		movement.onMovementEnd -= room.OnPlayerMoved;
		base.RemoveFromRoom();
	}

	protected override void Die(Health health, GridObject attacker)
	{
		// The death snapshot is captured before base.Die runs. Afterwards the queue is cleared
		// directly rather than through ClearQueuedTouch, so the release wait armed by
		// InterruptPowers stays on.
		InterfaceManager.Instance.CaptureSnapshotOfHeroDeath( this, true );
		base.Die(health, attacker);
		TransitioningRooms = false;
		InterruptPowers();
		_queuedTouch = null;
	}

	/// <summary>
	/// Applies the saved costume and resets powers, queued input, animation and row tracking when
	/// reused from the pool, then re-applies the current tier.
	/// </summary>
	public override void BecomeActiveFromPool()
	{
		base.BecomeActiveFromPool();
		RefreshMeshAnimators();
		InterruptPowers();
		ClearQueuedTouch();
		ForceIdle();
		TransitioningRooms = false;
		_furthestZ = 0f;
		isDummy = false;

		GetTier();

		// Reset the art container: its existence in the hero prefabs is soley for organization/layering so it shouldn't contain
		// anything important to us. So we'll just move it back right as the prefab gets activated.
		CoAnimator.CallbackAtEndOfFrame( () =>
		{
			// The callback runs at the end of the frame, when this object may already be gone.
			if( this == null || transform == null ) { return; }
			// Matching ignores case and spaces, so both "Art Container" and "artcontainer" are
			// found.
			var artContainer = transform.GetChildren().Where( x => x.name.ToLower().Replace( " ", string.Empty ) == "artcontainer" ).FirstOrDefault();
			if( artContainer != null )
			{
				artContainer.localPosition = Vector3.zero;
				artContainer.localRotation = Quaternion.identity;
				artContainer.localScale = Vector3.one;
			}

		}, this );
	}
	
	/// <summary>
	/// Any queued touch is replayed first. During a transition, row tracking and input are reset.
	/// Otherwise a move in the up direction onto a new highest row reports one MoveForward quest
	/// step, except on the Character Select layer.
	/// </summary>
	protected override void MovementEnded(Movement movement, IntVector2 fromGridPos, IntVector2 toGridPos)
	{
		ExecuteQueuedInput();
		
		if( TransitioningRooms )
		{
			_furthestZ = 0f;
			InterruptPowers();
			ClearQueuedTouch();
		}
		else
		{
			if (gameObject.layer != LayerMask.NameToLayer("Character Select"))
			{
				if( ( ( toGridPos - fromGridPos ).normalized == IntVector2.up ) && ( _furthestZ < toGridPos.y ) )
				{
					_furthestZ = toGridPos.y;
					QuestsManager.HandleQuestEvent( new QuestEvent( QuestEventType.MoveForward, this, 1 ) );
				}
			}
		}
	}

	private void Update()
	{
		// No input is read while moving is blocked, for dummies, during room transitions or after
		// death.
		if( !InterfaceManager.Instance.PlayerCanMove || isDummy || TransitioningRooms || health.dead )
		{
			return;
		}

		// In the editor the touch simulator takes priority, then real touch, then keyboard.
		// Keyboard input switches the scheme to GAMEPAD below. Builds read real touch only.
		if(UnityEngine.Application.isEditor)
		{
			if (TouchSimulator.Instance)
            {
				_currentTouch = GetSimulatedTouchInput();
			}
			else
			{
				_currentTouch = GetTouchInput();

				if (_currentTouch == null)
				{
					_currentTouch = GetKeyboardInput();
					if (_currentTouch != null)
					{
						_gotKeyboardInput = true;
					}
					else
					{
						_gotKeyboardInput = false;
					}
				}
				else
				{
					_gotKeyboardInput = false;
				}
			}
			
		}
		else
		{
			_currentTouch = GetTouchInput();
		}

		if (_waitForTouchBegin)
        {
			// Discards each frame of a touch that did not begin this frame, so a drag that already
			// made a snappy move cannot act again.
			if (_currentTouch != null && !_currentTouch.TouchBegan)
            {
				_currentTouch = null;
            }
            else
            {
				_waitForTouchBegin = false;
            }
        }

		// Once the held touch ends, a blank touch is passed on for this frame; while it is still
		// held, nothing is processed.
		if( _waitForTouchRelease )
		{
			if( _currentTouch == null || _currentTouch.TouchEnded )
			{
				_currentTouch = new TouchData( Vector2.zero ); // Will return null for the next Update call, at which point this function will behave normally.
				_waitForTouchRelease = false;
			}
			else
			{
				return; // ignore this input
			}
		}

		if (_gotKeyboardInput)
		{
			UpdateInput(ControlScheme.GAMEPAD);
		}
		else
		{
			UpdateInput(PlayerManager.Instance.controlScheme);
		}
	}

	/// <summary>
	/// On touch began: clears queued input and charge and sets the tap-scheme or long gamepad drag
	/// direction; breaking free of a sticky tile uses up the touch. While held: turns with swipes,
	/// may fire a snappy move, or else charges powers. On touch ended: turns a final time, then
	/// executes.
	/// </summary>
	private void UpdateInput(ControlScheme scheme)
    {
		if (_currentTouch == null)
        {
			return;
        }

		if (_currentTouch.TouchBegan)
		{
			ClearQueuedTouch();
			PowerActivateProgress = 0f;
			_attackReady = false;
			if (scheme == ControlScheme.TAP_TO_SCOOT_FORWARD)
			{
				_currentTouch.ActionDirection = GetDefaultMoveDirection();
			}
			else if(scheme == ControlScheme.GAMEPAD)
			{
				if (_currentTouch.DragVector.magnitude >= PlayerManager.Instance.SwipeMagnitudeForTurn)
				{
					_currentTouch.ActionDirection = GetDirectionFromDragVector(_currentTouch);
					_currentTouch.IsSwipe = true;
				}
			}

			// Breaking free resets the movement cooldown and kills the sticky tile; the rest of
			// this touch is ignored until release.
			if (movement.stuckInTile != null)
			{
				MitabexHelper.SetTriggerIfExists(animator, "shake off sticky");
				movement.Cooldown.Reset(null);
				movement.stuckInTile.Die();
				movement.stuckInTile = null;
				_waitForTouchRelease = true;
				return;
			}
		}
		else if (_currentTouch.Touching)
		{
			// Update input vertices - movement
			if (_currentTouch.IsSwipe)
			{
				_currentTouch.ActionDirection = GetDirectionFromDragVector(_currentTouch);
				// Turning is skipped during an attack, and while powers are ready unless
				// CanTurnWhileUsingPower is set.
				if (CanTurnWhileUsingPower || !_powerReady)
				{
					if (!attack.InProgress)
					{
						movement.TryRotateTo(_currentTouch.ActionDirection, true);
					}
				}
			}

			// Snappy controls act as soon as the drag is long enough instead of waiting for
			// release.
			if (PlayerManager.Instance.SnappyControlsEnabled && scheme != ControlScheme.GAMEPAD && !_powerReady)
			{
				if (_currentTouch.DragVector.magnitude >= PlayerManager.Instance.SwipeMagnitudeForMove)
				{
					_waitForTouchBegin = true;
					ExecuteInput(scheme);
					return;
				}
			}

			// Update input vertices - attacker charge
			UpdateChargeUpPowers(scheme);
		}
		else if (_currentTouch.TouchEnded)
		{
			// Update input vertices - movement
			if (_currentTouch.IsSwipe)
			{
				_currentTouch.ActionDirection = GetDirectionFromDragVector(_currentTouch);
				if(CanTurnWhileUsingPower || !_powerReady)
                {
					if (!attack.InProgress)
					{
						movement.TryRotateTo(_currentTouch.ActionDirection, true);
					}
				}
			}

			ExecuteInput(scheme);
		}
	}

	/// <summary>
	/// Works on a copy of the given touch or the current one. The target tile is attacked when it
	/// holds something this attack can hit other than this hero, or for GAMEPAD when Action was
	/// just released. Otherwise the hero moves. A cooldown stores only live input, so a replayed
	/// touch is never queued again.
	/// </summary>
	private void ExecuteInput(ControlScheme scheme, TouchData specificTouch = null)
	{
		TouchData touch = new TouchData(specificTouch != null ? specificTouch : _currentTouch);

		// Execute input vertices - attacks
		if (_powerReady)
		{
			PowerActivateProgress = 0f;
			ExecutePowers();
		}
		else
		{
			IntVector2 moveVector = touch.ActionDirection;
			if (moveVector == IntVector2.zero)
			{
				// A touch with no direction, such as a plain tap, falls back to the default
				// direction.
				moveVector = GetDefaultMoveDirection();
			}

			bool executeBasicAttackIfZombie = false;
			if (scheme == ControlScheme.GAMEPAD)
			{
				executeBasicAttackIfZombie = _attackbuttonReleased;
			}

			IntVector2 target = gridPos + moveVector;

			// Check for zombies
			bool zombieInTile = false;
			if( room != null )
			{
				var objectsInTile = room.GetGridObjectsAtPos( target, false );
				foreach( GridObject objectInTile in objectsInTile )
				{
					if( objectInTile.health && objectInTile.health.CanBeAttackedBy( attack ) )
					{
						if( objectInTile == this)
						{
							continue;
						}
						zombieInTile = true;
						break;
					}
				}
			}

			if( zombieInTile || executeBasicAttackIfZombie)
			{
				movement.TryRotateTo( moveVector, true );
				var result = attack.TryAttack( true );
				if( result == AttackResult.Cooldown && specificTouch == null )
				{
					_queuedTouch = new TouchData( _currentTouch );
					return;
				}
			}
			else
			{
				// Execute input vertices - movement
				MovementResult result = movement.TryMoveTo( target, true, true);
				if (result == MovementResult.Cooldown && specificTouch == null)
				{
					_queuedTouch = new TouchData(_currentTouch);
					return;
				}

				// A blocked move still turns the hero toward the requested direction.
				if (result == MovementResult.Failed && facingDirection != moveVector)
				{
					movement.TryRotateTo(moveVector, true);
				}

				if (scheme == ControlScheme.TAP_TO_SCOOT_FORWARD)
				{
					// A failed tap counts as a bad move, anything else resets the count.
					if (result == MovementResult.Failed && !touch.IsSwipe)
					{
						SwipeHinter.IncrementBadMoves();
					}
					else
					{
						SwipeHinter.ResetBadTapMoves();
					}
				}
			}
		}
		PowerActivateProgress = 0f;
	}

	/// <summary>
	/// Drops the queue when input is blocked or queueing is off. Waits while any attack, cooldown
	/// or movement is running, so the touch replays once everything is idle. The queue is emptied
	/// before execution, so the replay cannot store it again.
	/// </summary>
	private void ExecuteQueuedInput()
	{
		if (!InterfaceManager.Instance.PlayerCanMove || TransitioningRooms || isDummy)
		{
			ClearQueuedTouch();
			return;
		}

		if (!_queueingEnabled)
		{
			ClearQueuedTouch();
			return;
		}
		
		if (_queuedTouch == null)
		{
			return;
		}

		if( attack.InProgress || attack.Cooldown.InProgress || movement.Cooldown.InProgress || movement.IsMoving )
		{
			return;
		}

		TouchData touch = new TouchData(_queuedTouch);
		_queuedTouch = null;

		// Uses the scheme of the input source last read in Update.
		if (_gotKeyboardInput)
		{
			ExecuteInput(ControlScheme.GAMEPAD, touch);
		}
		else
		{
			ExecuteInput(PlayerManager.Instance.controlScheme, touch);
		}
	}

	/// <summary>
	/// Also ends any release wait, so callers that call InterruptPowers and then this undo the wait
	/// it armed.
	/// </summary>
	private void ClearQueuedTouch()
	{
		_queuedTouch = null;
		_waitForTouchRelease = false;
	}

	private void ClearInputState(bool forceIdle = false)
	{
		_currentTouch = null;
		ClearQueuedTouch();
		PowerActivateProgress = 0f;
		_waitForTouchRelease = false;
		_powerReady = false;
		
		if (forceIdle && animator.isInitialized)
		{
			MitabexHelper.SetTriggerIfExists( animator, "force idle" );
		}
	}
	
	/// <summary>
	/// With snappy controls outside GAMEPAD, powers ready only after HoldDurationForPower.
	/// Otherwise the required hold grows with drag velocity: the defaults 0.17 and 1 at half of
	/// MaxVelocityForPower give 0.585s, so a 0.3s hold yields about 0.51. Full pressure readies
	/// powers at once.
	/// </summary>
	private void UpdateChargeUpPowers(ControlScheme scheme = ControlScheme.TAP_TO_SCOOT_FORWARD, TouchData specificTouch = null)
	{
		if (_powerReady)
		{
			return;
		}

		TouchData touch = specificTouch != null ? specificTouch : _currentTouch;
		if (PlayerManager.Instance.SnappyControlsEnabled && scheme != ControlScheme.GAMEPAD)
		{
			if (touch.Duration >= PlayerManager.Instance.HoldDurationForPower)
			{
				PowerActivateProgress = 1f;
			}
		}
		else
		{
			float minHoldTime = Mathf.Lerp(MinHoldTimeForPower, MaxHoldTimeForPower, Mathf.Clamp01(touch.WeightedVelocity.magnitude / PlayerManager.Instance.MaxVelocityForPower));
			PowerActivateProgress = Mathf.Clamp01(touch.Duration / minHoldTime);	
		}
		
		if (TouchData.PressureSupported && touch.Pressure >= 1f)
		{
			PowerActivateProgress = 1;	
		}
		
		
		if (PowerActivateProgress >= 1f)
		{
			ReadyPowers();
		}
	}

	/// <summary>
	/// Reads the Action button edge states on each call; ExecuteInput uses the release flag for
	/// GAMEPAD attacks.
	/// </summary>
	public TouchData GetKeyboardInput()
	{
		if (_keyboardInput == null)
		{
			_keyboardInput = new KeyboardInput();
		}

		_attackButtonPressedDown = Input.GetButtonDown("Action");
		_attackButtonPressed = Input.GetButton("Action");
		_attackbuttonReleased = Input.GetButtonUp("Action");
		return _keyboardInput.GetTouchData();
	}

	public TouchData GetTouchInput()
	{
		if (!GameInputPanel.HasInput)
		{
			return null;
		}
		return TouchParser.Instance.GetTouchData();
	}
	
	public TouchData GetSimulatedTouchInput()
	{
		if (!GameInputPanel.HasInput)
		{
			return null;
		}
		return TouchSimulator.Instance.GetTouchData();
	}

	/// <summary>
	/// Unrecognised settings fall back to up.
	/// </summary>
	protected virtual IntVector2 GetDefaultMoveDirection()
	{
		switch (PlayerManager.Instance.tapMoveDirection)
		{

			case TapMoveDirection.AlwaysNorth:
			default:
				return IntVector2.up;
			case TapMoveDirection.FaceDirection:
				return facingDirection;
		}
	}

	/// <summary>
	/// Snaps the drag to its dominant axis, so (3,-5) gives (0,-1). Ties count as vertical, and a
	/// zero drag therefore gives (0,-1).
	/// </summary>
	protected virtual IntVector2 GetDirectionFromDragVector(TouchData touch)
	{
		Vector2 normalized = touch.DragVector.normalized;
		bool isHorizontal = Mathf.Abs(normalized.x) > Mathf.Abs(normalized.y);
		return new IntVector2( isHorizontal ? ( ( normalized.x > 0f ) ? 1 : -1 ) : 0, !isHorizontal ? ( ( normalized.y > 0f ) ? 1 : -1 ) : 0 );
	}

	/// <summary>
	/// Does nothing if powers are already ready. Any pending interrupt trigger is cleared before
	/// the ready trigger is set.
	/// </summary>
	public void ReadyPowers()
	{
		if (_powerReady)
		{
			return;
		}

		PowerActivateProgress = 1f;
		_powerReady = true;
		if (OnReadyPower != null)
		{
			OnReadyPower();
		}

		animator.ResetTrigger("interrupt power");
		MitabexHelper.SetTriggerIfExists(animator, "ready power");
	}

	public void ExecutePowers()
	{
		PowerActivateProgress = 0f;
		_powerReady = false;
		MitabexHelper.SetTriggerIfExists(animator, "execute power");

		if( OnExecutePower != null )
		{
			OnExecutePower();
		}
	}

	/// <summary>
	/// Always arms the release wait; the interrupt trigger and event fire only when powers were
	/// ready.
	/// </summary>
	public void InterruptPowers()
	{
		PowerActivateProgress = 0f;
		_waitForTouchRelease = true;

		if (_powerReady)
		{
			_powerReady = false;
			MitabexHelper.SetTriggerIfExists(animator, "interrupt power");

			if( OnInterruptPower != null )
			{
				OnInterruptPower();
			}
		}
	}

	public void ForceIdle()
	{
		PowerActivateProgress = 0f;
		_powerReady = false;
		movement.TryStop();
		if (animator.isInitialized)
		{
			MitabexHelper.SetTriggerIfExists( animator, "force idle" );
		}
	}

	/// <summary>
	/// Coins grant experience, coins and a quest event; Heal restores pickup.value health; other
	/// effects do nothing here.
	/// </summary>
	public void Pickup(Pickup pickup)
	{
		if (pickup.effect == PickupEffect.Coin)
		{
			PlayerManager.Instance.AddEarnedExperience(ExperienceRewardType.Coin);
			SaveManager.Instance.AddCoins(pickup.value, CoinSourceReason.Pickup, pickup.name);
			QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.CollectCoin, null, 1));
		}
		else if (pickup.effect == PickupEffect.Heal)
		{
			health.ReceiveHealth(pickup.value);
		}
	}
	
	/// <summary>
	/// Taking damage cancels any charging or readied power.
	/// </summary>
	private void HealthHurt()
	{
		InterruptPowers();
		InterfaceSoundsList.Instance.loseAHeart.Play();
	}

	public void EndTransitioningRooms()
	{
		TransitioningRooms = false;
		InterruptPowers();
		ClearQueuedTouch();
	}

	public void BeginTransitioningRooms()
	{
		TransitioningRooms = true;
		InterruptPowers();
		ClearQueuedTouch();
	}

	private void AttackFinished(Attack attack)
	{
		ExecuteQueuedInput();
	}

	private void AttackOrMoveCooldownEnded()
	{
		ExecuteQueuedInput();
	}

	public void Spawn()
	{
		if (OnSpawned != null)
		{
			OnSpawned();
		}
	}
	public void EnterRoom(Room room)
	{
		if (OnEnterRoom != null)
		{
			OnEnterRoom(room);
		}
	}

	public void CompleteRoom()
	{
		ClearQueuedTouch();
	}

	/// <summary>
	/// Destroys the previous halo object before storing the new one.
	/// </summary>
	public void SetHaloEffect(GameObject haloEffect)
	{
		if (_haloEffect != null)
		{
			Destroy(_haloEffect);
		}
		_haloEffect = haloEffect;
	}

	/// <summary>
	/// Defaults to tier 1 without a PlayerManager and pushes the tier into TieredStats on every
	/// call. TieredStats is fetched here when this runs before Awake assigns it.
	/// </summary>
	public int GetTier()
	{
		int tier = 1;
		if ( PlayerManager.Instance )
		{
			tier = PlayerManager.Instance.GetTier( this );
		}
		if( TieredStats == null )
		{
			TieredStats = GetComponent<TieredStats>();
		}
		TieredStats.SetTier( tier );
		return tier;
	}

	/// <summary>
	/// Only the four unit directions map to a display; anything else logs an error and returns
	/// null.
	/// </summary>
	public CharacterSelectDisplay GetCharacterSelectDisplayForDirection(IntVector2 dir)
	{
		if (dir == IntVector2.up)
		{
			return upDisplay;
		}
		if (dir == IntVector2.right)
		{
			return rightDisplay;
		}
		if (dir == IntVector2.left)
		{
			return leftDisplay;
		}
		if (dir == IntVector2.down)
		{
			return downDisplay;
		}
		Debug.LogError("Unknown direction! " + dir);
		return null;
	}
	
	public void RefreshMeshAnimators()
	{
		int costume = SaveManager.Instance.GetHeroCostumeIndex(this);
		MitabexHelper.ForEach(GetComponentsInChildren<MeshAnimator>(), x => x.SetSkinIndex(costume));
	}
	
	/// <summary>
	/// Activates the object, then restores the dummy, death and invincibility flags, the white tint
	/// and the animator before the base disables components.
	/// </summary>
	public override void BecomePoolableAndDisableComponents()
	{
		isDummy = false;
		health.canDie = true;
		health.showInvincibleFrames = true;
		gameObject.SetActive(true);

		// Reset color of body
		foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.material.color = Color.white;
		}

		animator.enabled = true;

		base.BecomePoolableAndDisableComponents();
	}

}
