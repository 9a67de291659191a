/*
 * While active from the pool, a coroutine runs every movement-cooldown interval, or every 0.25 s
 * without movement, and tries one step along a path to a random room tile. The path is dropped
 * while the object is dead or the room is inactive. It is rebuilt when empty or after a failed
 * step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Wander : MonoBehaviour, IPoolableComponent
{
	/// <summary>
	/// At 1, a single failed step triggers a new path on the next tick.
	/// </summary>
	static int MaxFrustration = 1;

	GridObject gridObject;

	private int frustration;
	private List<IntVector2> path = new List<IntVector2>();
	private bool HasWanderPath => path != null && path.Count > 0;

	private bool ShouldWander
	{
		get
		{
			return 	(gridObject.health == null || !gridObject.health.dead) &&
						  gridObject.room != null && gridObject.room.roomActive;
		}
	}

	void Awake()
	{
		gridObject = GetComponent<GridObject>();
	}

	public void BecomeActiveFromPool()
	{
		StartCoroutine(WanderLoop());
	}

	public void BecomePoolableAndDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator WanderLoop()
	{
		// The interval is read once, when the loop starts.
		float interval = gridObject.movement != null ? gridObject.movement.Cooldown.DefaultDuration : 0.25f;

		while (true)
		{
			yield return new WaitForSeconds(interval);

			if(!ShouldWander)
			{
				ClearPath();
				continue;
			}

			MoveToNextNode();
		}
	}

	private void MoveToNextNode()
	{
		if (ShouldWander && (!HasWanderPath || frustration >= MaxFrustration))
		{
			CreatePath();
		}

		if (HasWanderPath && gridObject.movement != null)
		{
			var result = gridObject.movement.TryMoveTo(path[0]);

			if (result == MovementResult.Moved)
			{
				path.RemoveAt(0);
			}
			else
			{
				frustration += 1;
			}
		}
	}

	private void CreatePath()
	{
		frustration = 0;
		Room room = gridObject.room;

		if (room == null)
		{
			return;
		}

		// The integer Random.Range excludes its maximum, so for width 5 the x value falls in 0..3.
		IntVector2 randomTargetPos = new IntVector2(Random.Range(0, room.dimensions.width - 1), Random.Range(0, room.dimensions.height - 1));
		PathResult newPath = room.GetPathToGridPos(gridObject.gridPos, randomTargetPos, gridObject);

		// If pathfinding fails, the old path is kept, and frustration has already been reset.
		if (newPath.IsSuccessful(true) && newPath.positions != null && newPath.positions.Count > 0)
		{
			path = newPath.positions;
		}
	}

	private void ClearPath()
	{
		path.Clear();
	}
}
