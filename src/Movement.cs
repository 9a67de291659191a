/*
 * Moves a grid piece one tile at a time and animates its position and facing. TryMoveTo checks the
 * piece's state, the cooldown, any one-shot blocked directions and any sticky tile before it hands
 * off to MoveTo. MoveTo starts the AnimateMoveTo coroutine, which slides the transform and
 * switches GridObject.gridPos partway through the slide. The coroutine then calls EndMovement,
 * which clears the per-move state and raises onMovementEnd. One Cooldown, ticked in Update, gates
 * both steps and turns, and CancelMovement stops both coroutines and can snap the transform to the
 * tile the grid already holds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
[RequireComponent(typeof(GridObject), typeof(Animator), typeof(MovementBlocker))]
public class Movement : MonoBehaviour, IPoolableComponent
{
	[Header("Runtime Values")]
	[ReadOnly]
	public EffectTile stuckInTile;

	public delegate void StartMovementHandler(Movement movement, IntVector2 startPos, IntVector2 endPos);

	public delegate void EndMovementHandler(Movement movement, IntVector2 startPos, IntVector2 endPos);

	[Header("Values")]
	[SerializeField]
	protected bool waitsForRotation = true;

	[SerializeField]
	[Tooltip("Time in seconds to animate to another tile")]
	protected float moveAnimDuration = 0.25f;

	[SerializeField]
	protected AnimationCurve moveAnimCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	[Tooltip("Time in seconds to animate to face a new direction, should be snappy and happens before/during movement")]
	[SerializeField]
	protected float rotateAnimDuration = 0.1f;

	[SerializeField]
	protected AnimationCurve rotateAnimCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	[Tooltip("The point from 0-1 along the movement animation at which the GridObject occupies the destination tile.")]
	[SerializeField]
	[Range(0f, 1f)]
	protected float swapPositionThreshold = 0.5f;

	[FormerlySerializedAs("isFlyer")]
	[SerializeField]
	protected bool isFlyer;

	[SerializeField]
	[Tooltip("Helper for cooldown period between tile movements.")]
	[Header("Timers")]
	protected Cooldown _cooldown;

	[SerializeField]
	[Tooltip("This will make this object rotate slowly and reset the movement cooldown whenever it does rotate.")]
	private bool rotationCausesMovementCooldown;

	protected Vector3 _startMovePos;

	protected Vector3 _targetMovePos;

	protected GridObject gridObject;

	protected Animator animator;

	protected Health health;

	protected LimitMovement limitMovement;

	protected bool emergencyStop;

	protected IEnumerator moveRoutine;

	protected IEnumerator rotateRoutine;

	/// <summary>
	/// This is the Y used for the next destination. EndMovement resets it to zero, so it lasts for
	/// one animated move.
	/// </summary>
	protected float nextMoveHeightOffset;

	/// <summary>
	/// This is one-shot. A matching direction fails and keeps the list, while any other direction
	/// clears it.
	/// </summary>
	protected Direction[] nextBlockedDirections;

	public Cooldown Cooldown => _cooldown;

	public bool IsMoving { get; private set; }

	public bool IsFlyer => isFlyer;

	/// <summary>
	/// This holds a value only between the start of AnimateMoveTo and EndMovement. CancelMovement
	/// compares it with gridPos to tell whether the tile swap has already happened.
	/// </summary>
	public Vector2? TargetGridPos { get; protected set; }

	public event StartMovementHandler onMovementStart;

	public event EndMovementHandler onMovementEnd;

	protected virtual void Awake()
	{
		gridObject = GetComponent<GridObject>();
		animator = GetComponent<Animator>();
		health = GetComponent<Health>();
		limitMovement = GetComponent<LimitMovement>();
		if (gridObject == null || animator == null)
		{
			Debug.LogError("Gridobject and/or animator was null for movement", transform);
		}
	}

	protected virtual void Start()
	{
		if (health != null)
		{
			health.OnDeath += OnDeath;
		}
	}

	private void OnDeath(Health health, GridObject attacker)
	{
		// The piece stops where it is, without snapping back to a tile.
		CancelMovement(false);
	}

	private void Update()
	{
		if (emergencyStop && !IsMoving)
		{
			emergencyStop = false;
		}
		Cooldown.Update();
	}

	/// <summary>
	/// A disabled component reports Cooldown rather than Failed. The checks run in order, so a dead
	/// piece fails before its cooldown is looked at.
	/// </summary>
	public virtual MovementResult TryMoveTo(IntVector2 toPos, bool andRotate = true, bool checkMovementCooldown = true)
	{
		if (!enabled)
		{
			return MovementResult.Cooldown;
		}
		IntVector2 gridPos = gridObject.gridPos;
		// Only adjacent tiles or the piece's own tile pass this check.
		if (IntVector2.GridDistance(toPos, gridPos) > 1)
		{
			return MovementResult.Failed;
		}
		if (health != null && health.dead)
		{
			return MovementResult.Failed;
		}
		Attack attack = GetComponent<Attack>();
		if (checkMovementCooldown && attack != null && attack.InProgress)
		{
			return MovementResult.Cooldown;
		}
		if (checkMovementCooldown && (IsMoving || Cooldown.InProgress))
		{
			return MovementResult.Cooldown;
		}
		// For example, blocking Up and then stepping Up fails. Stepping Right clears the block and
		// goes on to move.
		if (nextBlockedDirections != null && nextBlockedDirections.Length > 0)
		{
			Direction direction = CardinalDirections.ToDirection(toPos - gridPos);
			foreach (Direction blocked in nextBlockedDirections)
			{
				if (blocked == direction)
				{
					return MovementResult.Failed;
				}
			}
			SetNextBlockedMoves();
		}
		if (stuckInTile != null)
		{
			animator.SetTrigger("shake off sticky");
			Cooldown.Reset(Cooldown.DefaultDuration * 2f);
			stuckInTile.Die();
			stuckInTile = null;
			return MovementResult.Failed;
		}
		// If the piece faces (1,0) and steps toward (0,1), it plays an in-place move that only
		// turns it, and the result is Turned. A zero direction skips the turn and goes to the room
		// check.
		IntVector2 moveDirection = (toPos - gridObject.gridPos).normalized;
		if (checkMovementCooldown && waitsForRotation && moveDirection != IntVector2.zero && gridObject.facingDirection != moveDirection)
		{
			animator.SetTrigger("move");
			MoveTo(gridObject.gridPos, true, moveDirection);
			Cooldown.Reset();
			return MovementResult.Turned;
		}
		MovementResult result = MovementResult.Moved;
		string trigger = string.Empty;
		// With no room, every step fails with the "move fail" trigger.
		if (gridObject.room != null && gridObject.room.CanMoveToPos(toPos, gridObject))
		{
			trigger = "move";
			MoveTo(toPos, true, moveDirection);
			Cooldown.Reset();
			result = MovementResult.Moved;
		}
		else
		{
			trigger = "move fail";
			result = MovementResult.Failed;
		}
		animator.SetTrigger(trigger);
		return result;
	}

	public void MoveTo(IntVector2 gridPos, bool animate = true, IntVector2? rotateDirection = null, bool triggerCooldown = true)
	{
		if (!enabled)
		{
			return;
		}
		if (health != null && health.dead)
		{
			return;
		}
		// Axis limits apply only to animated moves. Teleports ignore them.
		if (limitMovement != null && limitMovement.enabled && animate)
		{
			if (!limitMovement.allowHorizontalMovement)
			{
				gridPos = new IntVector2(gridObject.gridPos.x, gridPos.y);
			}
			if (!limitMovement.allowVerticalMovement)
			{
				gridPos = new IntVector2(gridPos.x, gridObject.gridPos.y);
			}
		}
		if (animate && animator != null)
		{
			// Turning only happens when the piece is not already moving, so a move issued mid-move
			// keeps the current facing.
			if (!IsMoving && rotateDirection.HasValue)
			{
				TryRotateTo(rotateDirection.Value);
			}
			animator.SetTriggerIfExists("move");
			StartMovement(gridPos);
			// A move still running is stopped, so only one routine drives the piece.
			StopMoveRoutine();
			moveRoutine = AnimateMoveTo(gridPos);
			// Coroutines cannot start on an inactive object.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(moveRoutine);
			}
			if (gridObject.type == GridObjectType.Player && rotateDirection.HasValue && rotateDirection.Value.y < 0)
			{
				Singleton<PlayerManager>.Instance.MoveBackInRoom = true;
			}
		}
		else
		{
			// A non-animated move teleports at once. It raises no events and leaves IsMoving
			// unchanged.
			transform.localPosition = new Vector3(gridPos.x, nextMoveHeightOffset, gridPos.y);
			gridObject.gridPos = gridPos;
		}
		if (triggerCooldown)
		{
			Cooldown.Reset();
		}
	}

	protected virtual IEnumerator AnimateMoveTo(IntVector2 targetGridPos)
	{
		_startMovePos = transform.localPosition;
		_targetMovePos = targetGridPos.ToVector3X0Z() + new Vector3(0f, nextMoveHeightOffset, 0f);
		// Fixing a non-positive duration also prevents division by zero in time / moveAnimDuration
		// below.
		if (moveAnimDuration <= 0f)
		{
			Debug.LogWarning("Movement.moveAnimDuration cannot be less than zero.", gameObject);
			moveAnimDuration = 0.25f;
		}
		bool changedGridPos = false;
		TargetGridPos = targetGridPos;
		float time = 0f;
		float swapTime = swapPositionThreshold * moveAnimDuration;
		while (time < moveAnimDuration)
		{
			// MoveTowards clamps the time to exactly moveAnimDuration, so the last frame evaluates
			// the curve at 1 and the loop exits.
			time = Mathf.MoveTowards(time, moveAnimDuration, Time.deltaTime);
			transform.localPosition = Vector3.Lerp(_startMovePos, _targetMovePos, moveAnimCurve.Evaluate(time / moveAnimDuration));
			// The grid position switches once, at swapTime, while the transform is still between
			// the two tiles.
			if (!changedGridPos && time >= swapTime)
			{
				changedGridPos = true;
				gridObject.gridPos = targetGridPos;
			}
			yield return null;
		}
		EndMovement();
	}

	private void StopMoveRoutine()
	{
		if (moveRoutine != null)
		{
			StopCoroutine(moveRoutine);
			moveRoutine = null;
		}
	}

	private void StopRotateRoutine()
	{
		if (rotateRoutine != null)
		{
			StopCoroutine(rotateRoutine);
			rotateRoutine = null;
		}
	}

	public virtual bool TryRotateTo(IntVector2 dir, bool animate = true)
	{
		if (!enabled)
		{
			return false;
		}
		// Already facing that way counts as success before the death, attack and cooldown checks
		// run.
		if (dir == gridObject.facingDirection)
		{
			return true;
		}
		if (health != null && health.dead)
		{
			return false;
		}
		Attack attack = gridObject.attack;
		if (attack != null && attack.InProgress)
		{
			return false;
		}
		if (dir == IntVector2.zero)
		{
			return false;
		}
		if (stuckInTile != null)
		{
			animator.SetTrigger("shake off sticky");
			Cooldown.Reset(Cooldown.DefaultDuration * 2f);
			stuckInTile.Die();
			stuckInTile = null;
			return false;
		}
		// From TryMoveTo this passes, because the cooldown is reset only after MoveTo returns.
		if (Cooldown.InProgress)
		{
			return false;
		}
		StopRotateRoutine();
		if (animate && gameObject.activeInHierarchy)
		{
			rotateRoutine = AnimateRotateTo(dir);
			StartCoroutine(rotateRoutine);
		}
		else
		{
			// Grid (x, y) maps to world (x, 0, y).
			transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.y));
		}
		if (rotationCausesMovementCooldown)
		{
			Cooldown.Reset();
		}
		// The facing updates at once, while the rotation may still be animating.
		gridObject.facingDirection = dir;
		return true;
	}

	public bool TryStop()
	{
		if (!IsMoving)
		{
			return false;
		}
		CancelMovement();
		return true;
	}

	private IEnumerator AnimateRotateTo(Vector2 dir)
	{
		float t = 0f;
		// Starting from the current forward lets an interrupted turn continue from where it
		// stopped.
		Quaternion startRot = Quaternion.LookRotation(transform.forward);
		Quaternion endRot = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.y));
		while (true)
		{
			// Min returns exactly 1f, so the equality test ends the loop. A 0.1s turn at 60 fps
			// takes about 6 frames.
			t = Mathf.Min(t + Time.deltaTime / rotateAnimDuration, 1f);
			transform.rotation = Quaternion.Lerp(startRot, endRot, rotateAnimCurve.Evaluate(t));
			if (t == 1f)
			{
				break;
			}
			yield return null;
		}
	}

	protected void StartMovement(IntVector2 targetPos)
	{
		IsMoving = true;
		if (this.onMovementStart != null)
		{
			this.onMovementStart(this, gridObject.gridPos, targetPos);
		}
	}

	protected void EndMovement()
	{
		// The bounds check runs while IsMoving and TargetGridPos still reflect the move.
		if (gridObject.room)
		{
			gridObject.room.CheckOutOfBounds(gridObject, false, true);
		}
		TargetGridPos = null;
		nextMoveHeightOffset = 0f;
		IsMoving = false;
		if (this.onMovementEnd != null)
		{
			// The end event takes its positions from GridObject, not from the start event's
			// arguments.
			this.onMovementEnd(this, gridObject.prevGridPos, gridObject.gridPos);
		}
	}

	protected void CancelMovement(bool snapToGrid = true)
	{
		// The transform test catches a destroyed object.
		if (!IsMoving || !transform)
		{
			return;
		}
		if (snapToGrid)
		{
			// If the swap has happened, the piece snaps to the target. Otherwise it returns to the
			// start, so the transform matches gridPos.
			if (TargetGridPos.HasValue)
			{
				if (TargetGridPos == gridObject.gridPos)
				{
					transform.localPosition = _targetMovePos;
				}
				else
				{
					transform.localPosition = _startMovePos;
				}
			}
			else
			{
				transform.localPosition = _targetMovePos;
			}
		}
		StopMoveRoutine();
		StopRotateRoutine();
		EndMovement();
	}

	public void Interrupt()
	{
		CancelMovement();
	}

	public void SetNextMoveHeightOffset(float offset)
	{
		nextMoveHeightOffset = offset;
	}

	public void SetNextBlockedMoves(params Direction[] directions)
	{
		nextBlockedDirections = directions;
	}

	public virtual void BecomePoolableAndDisable()
	{
		// Disabling first makes TryMoveTo, MoveTo and TryRotateTo refuse new work. CancelMovement
		// does not check enabled.
		enabled = false;
		CancelMovement();
	}

	public virtual void BecomeActiveFromPool()
	{
		enabled = true;
	}
}
