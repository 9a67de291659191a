using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Movement))]
public class Chaser : GridObjectHunter {
	protected override void Start() {
	}

    protected override IEnumerator HuntRoutine() {
        // hunt at the pace of movement, or a fixed interval without movement
        float interval = gridObject.movement != null ? gridObject.movement.Cooldown.DefaultDuration : 0.25f;

        while (true) {
            yield return new WaitForSeconds(interval);

            // set as not hunting if dead or there is no valid target
            if ((gridObject.health != null && gridObject.health.dead) || _target == null || _target.health.dead || _target.room != gridObject.room || _target.gridPos.y == -1) {
                SetIsHunting(false);
                continue;
            }

            // check if a new player is closer (update target)
            CheckTargetProximity();

            // only hunt target when hunt state is valid
            if (_isHunting) {
                HuntTarget();
            }
        }
    }

	protected override void HuntTarget() {
        // find a target
        if (_target == null) {
			GetTarget();

            // if still no target, return
            if (_target == null) {
            	return;
            }
        }

        // pursuing living entities only
        if (_target.health.dead || !_target.health.isActiveAndEnabled) {
        	return;
        }

        if (gridObject.room == null) {
        	return;
        }

        // check distance to target
        int distance = IntVector2.GridDistance(gridObject.gridPos, _target.gridPos);

        // attempt attack while facing target and able to attack
        if (distance <= 1 && gridObject.facingGridPos == _target.gridPos && _canAttack) {
            if (gridObject.attack != null) {
                gridObject.attack.TryAttack(true);
            }
        }
        // rotate to face target if in range but not facing it
        else if (distance <= 1) {
            // Turns toward the target's offset, for example (0,-1) when the target is one tile
            // below.
            gridObject.movement.TryRotateTo((_target.gridPos - gridObject.gridPos).normalized, true);
        }
        // pursue if target is out of attack range
        else {
            PathResult pathResult = gridObject.room.GetPathToGridPos(gridObject.gridPos, _target.gridPos, gridObject, false);
            if (pathResult.IsSuccessful(true) && pathResult.positions.Count > 0) {
                // Takes only the first path step each tick, so the route is recomputed as the
                // target moves.
                gridObject.movement.TryMoveTo(pathResult.positions[0], true, true);
            }
            else {
	            Debug.Log("Chaser ("+name+") could not find path to target!", gameObject);
            }
        }
	}
}
