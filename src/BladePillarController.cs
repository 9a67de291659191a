/*
 * Drives a grid hazard that keeps stepping in its facing direction and attacks as it moves. On
 * grid initialization it takes a first step toward a random direction from
 * PossibleStartDirections. After that, each finished move or ended movement cooldown retries a
 * step into the faced cell, and each movement start begins an attack. Patrol step events apply the
 * damage and close the attack. When damage lands, any move in progress is interrupted and the
 * pillar heads off in a random different direction.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(Attack))]
[RequireComponent(typeof(SimplePatrolMovement))]
public class BladePillarController : MonoBehaviour, IPoolableComponent {
	public AttackTrigger AttackTrigger;
	public Direction[] PossibleStartDirections = new Direction[] { Direction.RIGHT };
	GridObject gridObject;
	SimplePatrolMovement movement;
	Attack attack;

	int startY;

	void Awake() {
		attack = GetComponent<Attack>();
		attack.OnDoDamage += OnDoDamage;

		gridObject = GetComponent<GridObject>();
		gridObject.OnSetFacingDirection += OnSetFacingDirection;

		movement = GetComponent<SimplePatrolMovement>();
		movement.onMovementStart += OnMoveStart;
		movement.onMovementEnd += OnMoveEnd;
		movement.Cooldown.onCooldownEnded += OnMoveReady;
		movement.PatrolStepEvent.onOccur += DoDamage;

		gridObject.OnInitialized += OnInit;
	}

	void Start () {
	}

	void OnInit(GridObject gridObject) {
		Direction startDirection = MitabexHelper.Random(PossibleStartDirections);
		IntVector2 possibleStartGridPos = gridObject.gridPos + CardinalDirections.ToIntVector2(startDirection);
		movement.TryMoveTo(possibleStartGridPos, true, true);

		// The height is read after the first move request, and a vertical start direction is only
		// logged, not prevented.
		startY = gridObject.gridPos.y;
		if (possibleStartGridPos.y != startY) {
			Debug.LogError("blade pillar trying to move vertically?");
		}
	}

	void OnMoveStart(Movement movement, IntVector2 startPos, IntVector2 endPos) {
		attack.DoAttack(false);
	}

	void OnMoveEnd(Movement movement, IntVector2 startPos, IntVector2 endPos) {
		// The handler's parameter hides the field, so the call goes to the movement that raised
		// the event.
		movement.TryMoveTo(gridObject.facingGridPos, true, true);
	}

	void OnMoveReady() {
		movement.TryMoveTo(gridObject.facingGridPos, true, true);
	}

	void OnSetFacingDirection(IntVector2 direction) {
		// Keeps the hit area one cell ahead of the pillar, matching the direction it now faces.
		AttackTrigger.transform.localPosition = direction.ToVector3X0Z();
	}

	void DoDamage() {
		attack.DoDamageFromAnimation();
		attack.AttackFinished();
	}

	void OnDoDamage(Health health) {
		if (movement.IsMoving) {
			// Stops the current step so the bounce below can start from the present cell.
			movement.Interrupt();
		}
		IntVector2 direction = GetNewDirection();
		movement.TryMoveTo(gridObject.gridPos + direction, true, true);
	}

	IntVector2 GetNewDirection() {
		Direction currentDir = CardinalDirections.ToDirection(gridObject.facingDirection);
		// Drops the current heading so the bounce picks a different direction from the same list
		// used for starting.
		var newPossibilities = PossibleStartDirections.Where(x => x != currentDir);
		return CardinalDirections.ToIntVector2(MitabexHelper.Random(newPossibilities));
	}

	public void BecomeActiveFromPool() {
		Direction startDirection = MitabexHelper.Random(PossibleStartDirections);
		// Only sets facing here; the actual first move waits for OnInit.
		gridObject.facingDirection = CardinalDirections.ToIntVector2(startDirection);
	}

	public void BecomePoolableAndDisable() {
		movement.TryStop();
	}
}
