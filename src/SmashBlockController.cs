/*
 * Drives a rolling block that keeps moving ahead. On initialization it tries one step in a random
 * allowed start direction. After that, each finished move and each ended movement cooldown retries
 * the cell it faces. Every move start begins an attack, and the movement's smash event applies
 * damage and finishes that attack. The attack trigger is offset along the facing direction. The
 * pool hooks toggle the component and cancel the cooldown.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Attack), typeof(RollingBoxMovement))]
public class SmashBlockController : MonoBehaviour, IPoolableComponent {

	public AttackTrigger AttackTrigger;
	private GridObject gridObject;
	private RollingBoxMovement movement;
	private Attack attack;

	public Direction[] PossibleStartDirections = new Direction[] {
		Direction.RIGHT
	};

	private void Awake() {
		attack = GetComponent<Attack>();
		gridObject = GetComponent<GridObject>();
		gridObject.OnSetFacingDirection += OnSetFacingDirection;
		movement = GetComponent<RollingBoxMovement>();
		movement.onMovementStart += OnMoveStart;
		movement.onMovementEnd += OnMoveEnd;
		movement.Cooldown.onCooldownEnded += OnMoveReady;
		movement.onSmash += OnSmash;
		gridObject.OnInitialized += OnInit;
	}

	// Use this for initialization
	void Start () {
		
	}

	void OnInit(GridObject gridObject) {
		Direction randomDirection = PossibleStartDirections.Random();
		// The first step is one cell from the current grid position in the chosen direction.
		IntVector2 pos = gridObject.gridPos + CardinalDirections.ToIntVector2(randomDirection);
		movement.TryMoveTo(pos);
	}

	void OnMoveStart(Movement movement, IntVector2 startPos, IntVector2 endPos) {
		attack.DoAttack();
	}

	void OnMoveEnd(Movement movement, IntVector2 startPos, IntVector2 endPos) {
		// Chains moves: each arrival immediately tries the next cell ahead, and OnMoveReady
		// retries the same cell after the cooldown.
		movement.TryMoveTo(gridObject.facingGridPos);
	}

	void OnMoveReady() {
		movement.TryMoveTo(gridObject.facingGridPos);
	}

	void OnSetFacingDirection(IntVector2 direction) {
		// Keeps the attack trigger on the side the block now faces.
		AttackTrigger.transform.localPosition = direction.ToVector3X0Z();
	}

	void OnSmash() {
		attack.DoDamageFromAnimation();
		attack.AttackFinished();
	}

	IntVector2 GetNewDirection() {
		Direction currentDir = CardinalDirections.ToDirection(gridObject.facingDirection);
		// Filters out the current facing, so another allowed direction is picked.
		var options = PossibleStartDirections.Where(x => x != currentDir);
		return CardinalDirections.ToIntVector2(options.Random());
	}

	public void BecomeActiveFromPool() {
		enabled = true;
	}

	public void BecomePoolableAndDisable() {
		enabled = false;
		// Stops the cooldown that feeds OnMoveReady's move while the block is pooled.
		movement.Cooldown.Cancel();
	}
}
