/*
 * Lets a player step up onto this object when facing a direction whose Allow flag is set: the next
 * move is raised by StepHeight and allowed by returning false. Other movers, and disallowed
 * directions, are blocked through the base BlockMovement. When the step happens, a one-shot
 * handler forbids leaving through the sides that were closed for entry.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlayerStepUpBlocker : MovementBlocker, IUsesAudioResource
{
	public GridObjectSoundEffect StepUpSound;

	[Header("Player Step")]
	public float StepHeight = 0.25f;

	public bool AllowStepForward = true;
	public bool AllowStepDown = true;
	public bool AllowStepLeft = true;
	public bool AllowStepRight = true;


	#region Unity Functions

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	#endregion

	public override bool TryBlockMovementFor(GridObject mover)
	{
		if (!blockMovement)
		{
			return false;
		}

		if (mover is Player && isDynamic)
		{
			Direction direction = mover.facingDirection.ToDirection();

			if ((direction == Direction.UP && AllowStepForward) ||
				(direction == Direction.DOWN && AllowStepDown) ||
				(direction == Direction.LEFT && AllowStepLeft) ||
				(direction == Direction.RIGHT && AllowStepRight))
			{
				mover.movement.SetNextMoveHeightOffset(StepHeight);
				// The handler removes itself on the next movement start, whether or not that move
				// lands on this tile.
				mover.movement.onMovementStart += BlockNextMovement;

				if (StepUpSound.HasClip)
				{
					Singleton<SoundEffectManager>.Instance.PlayEffect(StepUpSound, gridObject.gridPos.y);
				}

				return false;
			}
		}

		BlockMovement(mover);
		return true;
	}

	private void BlockNextMovement(Movement movement, IntVector2 startPos, IntVector2 endPos)
	{
		movement.onMovementStart -= BlockNextMovement;

		if (endPos != GetComponent<GridObject>().gridPos)
		{
			return;
		}

		// Each disallowed entry direction closes the opposite exit: if entering while facing UP is
		// forbidden, moving DOWN off the tile is blocked too.
		List<Direction> blockMoveDirs = new List<Direction>();
		if (!AllowStepForward)
		{
			blockMoveDirs.Add(Direction.DOWN);
		}
		if (!AllowStepDown)
		{
			blockMoveDirs.Add(Direction.UP);
		}
		if (!AllowStepLeft)
		{
			blockMoveDirs.Add(Direction.RIGHT);
		}
		if (!AllowStepRight)
		{
			blockMoveDirs.Add(Direction.LEFT);
		}

		movement.SetNextBlockedMoves(blockMoveDirs.ToArray());
	}

	/// <summary>
	/// True when there is no sound; otherwise the sound's own load result.
	/// </summary>
	public bool LoadData()
	{
		bool result = true;
		if (StepUpSound != null)
		{
			result = StepUpSound.LoadData();
		}
		return result;
	}
}
