/*
 * A box rolls one orthogonal tile per move and turns back when its target is blocked. TryMoveTo
 * validates the step, ignores blockers that carry Health, and on a block reverses and retries
 * once. AnimateMoveTo swings a pivot 90 degrees toward the target, moves the grid position past
 * SwapPositionsThreshold and raises onSmash at SmashThreshold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RollingBoxMovement : Movement
{
	public Transform BoxTransform;
	public Transform BoxPivotTransform;

	[Range(0, 1)]
	[Tooltip("The time(%) into the roll animation at which the box crushes victims and blocks movement in the destination tile.")]
	public float SmashThreshold;

	public float AnimateMoveDuration;

	[Range(0f, 1f)]
	[Tooltip("The time(%) into the roll animation at which the gridPosition is updated to the destination position.")]
	public float SwapPositionsThreshold = 0.5f;

	public delegate void SmashHandler();
	public event SmashHandler onSmash;

	private bool _reversing;

	#region Movement

	public override MovementResult TryMoveTo(IntVector2 toPos, bool andRotate = true, bool checkMovementCooldown = true)
	{
		IntVector2 originPos = gridObject.gridPos;
		gridObject.facingDirection = toPos - originPos;

		// Any move with a nonzero y component is logged and pauses the editor through Debug.Break.
		if (gridObject.facingDirection.y != 0)
		{
			Debug.Log(gridObject.facingDirection, gameObject);
			Debug.Break();
		}

		if (Vector2.Distance(toPos, originPos) > 1)
		{
			return MovementResult.Failed;
		}

		if (toPos.x != originPos.x && toPos.y != originPos.y)
		{
			return MovementResult.Failed;
		}

		if (health != null && health.dead)
		{
			return MovementResult.Failed;
		}


		if (checkMovementCooldown && (IsMoving || Cooldown.InProgress))
		{
			return MovementResult.Cooldown;
		}

		var objectsAtPos = gridObject.room.GetGridObjectsAtPos(toPos);
		bool blocked = false;

		if (!gridObject.room.GetIsInBounds(toPos))
		{
			blocked = true;
		}
		else
		{
			foreach (var g in objectsAtPos)
			{
				if (g == gridObject)
				{
					continue;
				}

				if (g.BlocksMovementFor(gridObject))
				{
					// A blocking object with a Health component does not stop the box; only
					// blockers without one do.
					if (g.GetComponent<Health>())
					{
						continue;
					}

					blocked = true;
					break;
				}
			}
		}

		if (blocked)
		{
			// On a blocked tile the box reverses and immediately tries once to roll the other way;
			// the cancelled cooldown lets that retry run. If both sides are blocked it stays put.
			gridObject.facingDirection = gridObject.gridPos - toPos;

			// _reversing limits the reverse retry to one level, so a box blocked on both sides
			// does not recurse; the retry's own result is discarded and Turned is returned.
			if (!_reversing)
			{
				_reversing = true;
				Cooldown.Cancel();
				TryMoveTo(gridObject.facingGridPos);
				_reversing = false;
			}

			return MovementResult.Turned;
		}

		MoveTo(toPos);

		return MovementResult.Moved;
	}

	protected override IEnumerator AnimateMoveTo(IntVector2 targetGridPos)
	{
		StartMovement(targetGridPos);

		var startPos = gridObject.gridPos.ToVector3X0Z();
		var endPos = targetGridPos.ToVector3X0Z();
		var t = 0f;
		var swappedPositions = false;
		var smashed = false;

		TargetGridPos = targetGridPos;

		var dir = Vector3.Normalize(endPos - startPos);

		// The axis is horizontal and perpendicular to the roll: for dir (1,0,0) the cross product
		// with down is (0,0,-1).
		var rotationAxis = Vector3.Cross(dir, Vector3.down);
		var startRot = BoxPivotTransform.rotation;

		var euler = startRot.eulerAngles;
		// Snapping each Euler angle to the nearest multiple of 90, so 89.7 becomes 90, keeps small
		// interpolation errors from accumulating over many rolls.
		euler.x = Mathf.Round(euler.x / 90f) * 90f;
		euler.y = Mathf.Round(euler.y / 90f) * 90f;
		euler.z = Mathf.Round(euler.z / 90f) * 90f;

		var endRot = Quaternion.Euler(euler) * Quaternion.AngleAxis(90f, rotationAxis);

		// The pivot sits half a tile toward the target at base height, and the box is placed half
		// a unit above, so it swings around that edge.
		BoxPivotTransform.position = transform.position + dir * 0.5f;

		BoxTransform.position = transform.position + new Vector3(0, 0.5f, 0);

		while (t != 1 && !emergencyStop)
		{
			t = Mathf.Min(t + Time.deltaTime / AnimateMoveDuration, 1f);

			BoxPivotTransform.rotation = Quaternion.Lerp(startRot, endRot, moveAnimCurve.Evaluate(t));

			// gridPos changes once per roll; with SmashThreshold at its default of 0, the smash
			// fires on the first frame.
			if (t > SwapPositionsThreshold && !swappedPositions)
			{
				swappedPositions = true;
				gridObject.gridPos = targetGridPos;
			}

			if (t >= SmashThreshold && !smashed)
			{
				smashed = true;
				Smash();
			}

			yield return null;
		}

		// An emergency stop before the swap returns a living box to its start tile; once swapped,
		// the box snaps to the target.
		if (emergencyStop && health != null && !health.dead && !swappedPositions)
		{
			transform.localPosition = startPos;
			gridObject.gridPos = startPos.ToIntVector2XZ();
		}

		if (swappedPositions)
		{
			transform.localPosition = endPos;
			gridObject.gridPos = endPos.ToIntVector2XZ();
		}

		BoxTransform.position = transform.position + new Vector3(0f, 0.5f, 0f);
		emergencyStop = false;
		TargetGridPos = null;
		EndMovement();
	}

	private void Smash()
	{
		if (onSmash != null)
		{
			onSmash();
		}
	}

	#endregion

	#region IPoolableComponent

	/// <summary>
	/// Coroutines are stopped before CancelMovement so no animation step keeps running after
	/// pooling.
	/// </summary>
	public override void BecomePoolableAndDisable()
	{
		enabled = false;
		StopAllCoroutines();
		CancelMovement(true);
	}

	public override void BecomeActiveFromPool()
	{
		enabled = true;
	}
	#endregion
}
