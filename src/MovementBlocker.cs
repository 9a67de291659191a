using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

[Serializable]
[RequireComponent(typeof(GridObject))]
public class MovementBlocker : MonoBehaviour
{
	[Tooltip("Stops entities from moving into this grid object's position.")]
	public bool blockMovement = true;

	[Tooltip("Mark 'false' for non-moving obstacles. Dynamic blockers will not trigger the Swipe Hinter.")]
	public bool isDynamic = true;

	public bool blocksFlyers = true;

	public GridObject gridObject { get; private set; }



	#region Unity Functions

	protected virtual void Awake()
	{
		this.gridObject = GetComponent<GridObject>();
	}

	private void Start()
	{

	}

	#endregion

	#region Movement
	/// <summary>
	/// Attempt to block the movment for the given GridObject, and call BlockMovement() if we're blocking
	/// </summary>
	public virtual bool TryBlockMovementFor(GridObject mover)
	{
		if (!this.blockMovement)
		{
			return false;
		}

		// A missing mover still counts as blocked, so callers without a mover treat the tile as
		// occupied.
		if (!mover)
		{
			return true;
		}

		// Flyers pass only when this blocker opts out of blocking them; a mover without a Movement
		// component is always blocked.
		if (!this.blocksFlyers && mover.movement && mover.movement.IsFlyer)
		{
			return false;
		}

		this.BlockMovement(mover);

		return true;
	}

	/// <summary>
	/// Block movement for the given GridObject, if applicable
	/// </summary>
	protected virtual void BlockMovement(GridObject mover)
	{
		// Do effects for when this is blocked
		if (mover is Player && this.isDynamic)
		{
			SwipeHinter.ResetBadTapMoves();
		}
	}

	#endregion
}
