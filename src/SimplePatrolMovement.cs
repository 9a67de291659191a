/*
 * Moves a patroller one orthogonal tile at a time and turns it around whenever the target is
 * blocked. PatrolStepEvent fires once per move animation when progress reaches its Threshold, and
 * its Occurred flag is cleared at the start of each animation. TryMoveTo reverses and retries on a
 * block, using _checkIfStuck to handle back-to-back blocks. AnimateMoveTo slides the transform and
 * updates the grid position halfway through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class PatrolStepEvent
{
	public delegate void PatrolStepEventHandler();
	public event PatrolStepEventHandler onOccur;

	[Range(0f, 1f)]
	[Tooltip("The time(%) into the move animation at which the event occurs.")]
	public float Threshold;

	/// <summary>
	/// Stops the event from firing more than once per move; AnimateMoveTo clears it.
	/// </summary>
	[HideInInspector] public bool Occurred;

	public void Occur()
	{
		Occurred = true;

		if (onOccur != null)
		{
			onOccur();
		}
	}
}

public class SimplePatrolMovement : Movement
{
	public PatrolStepEvent PatrolStepEvent;

	public bool MoveThroughHealthObjects;

	private bool _checkIfStuck;

	#region Movement

	private IEnumerator DelayAction(Action action)
	{
		// The wait runs in scaled time, so it stretches or halts with Time.timeScale.
		yield return new WaitForSeconds(0.5f);
		action();
	}

	public override MovementResult TryMoveTo(IntVector2 toPos, bool andRotate = true, bool checkMovementCooldown = true)
	{
		IntVector2 originPos = gridObject.gridPos;

		IntVector2 newDir = toPos - originPos;

		if (gridObject.facingDirection != newDir)
		{
			gridObject.facingDirection = newDir;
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
					// Health objects are passed only when MoveThroughHealthObjects is set;
					// otherwise any blocker stops the move.
					if (MoveThroughHealthObjects && g.GetComponent<Health>())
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
			gridObject.facingDirection = gridObject.gridPos - toPos;

			// Cancelling the cooldown lets the immediate reverse retry pass the cooldown check.
			Cooldown.Cancel();

			// First block turns and retries; a second consecutive block (still stuck after
			// turning) returns Failed and tries again half a second later, unless pooled by then,
			// instead of bouncing forever.
			if (!_checkIfStuck)
			{
				_checkIfStuck = true;
			}
			else
			{
				// The lambda reads facingGridPos after the delay, so it targets whatever the
				// patroller faces at that point.
				StartCoroutine(DelayAction(() => { if (enabled) TryMoveTo(gridObject.facingGridPos); }));

				return MovementResult.Failed;
			}

			TryMoveTo(gridObject.facingGridPos);

			return MovementResult.Turned;
		}

		// A successful move resets the stuck flag, so the next block gets a fresh turn-and-retry.
		_checkIfStuck = false;

		MoveTo(toPos);

		return MovementResult.Moved;
	}

	protected override IEnumerator AnimateMoveTo(IntVector2 targetGridPos)
	{
		var start = gridObject.gridPos.ToVector3X0Z();
		var end = targetGridPos.ToVector3X0Z();
		var t = 0f;
		var swappedPositions = false;

		TargetGridPos = targetGridPos;

		PatrolStepEvent.Occurred = false;

		while (!emergencyStop)
		{
			// Example: moveAnimDuration 0.25 with 0.1 s frames gives t of 0.4, 0.8 and 1.0, so the
			// grid positions swap on the second frame and the move ends on the third.
			t = Mathf.Min(t + Time.deltaTime / moveAnimDuration, 1f);

			transform.localPosition = Vector3.Lerp(start, end, moveAnimCurve.Evaluate(t));

			if (t > 0.5 && !swappedPositions)
			{
				swappedPositions = true;
				gridObject.gridPos = targetGridPos;
			}

			if (t >= PatrolStepEvent.Threshold && !PatrolStepEvent.Occurred)
			{
				PatrolStepEvent.Occur();
			}

			// Checked after the event, so a Threshold of 1 still fires on the final frame.
			if (t == 1)
			{
				break;
			}

			yield return null;
		}

		// On an emergency stop, a living patroller snaps to whichever tile gridPos already names.
		if (emergencyStop && health != null && !health.dead)
		{
			if (swappedPositions)
			{
				transform.localPosition = end;
				gridObject.gridPos = end.ToIntVector2XZ();
			}
			else
			{
				transform.localPosition = start;
				gridObject.gridPos = start.ToIntVector2XZ();
			}
		}

		emergencyStop = false;
		TargetGridPos = null;
		EndMovement();
	}
	#endregion
}
