/*
 * A blocker that a Player can interact with by walking into it while facing one of the enabled
 * directions. Each interaction fires an animator trigger, an optional quest event, an optional
 * sound and the OnInteracted callback. A non-repeatable blocker ignores further bumps until
 * pooling resets its interacted flag. LoadData lets the sound effect load its clip ahead of use.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class InteractableMovementBlocker : MovementBlocker, IPoolableComponent, IUsesAudioResource
{
	[Header("Interaction")]
	public bool AllowInteractForward = true;

	public bool AllowInteractDown = true;

	public bool AllowInteractLeft = true;

	public bool AllowInteractRight = true;

	[HideInInspector]
	public bool OneShotInteraction = true;

	public bool Repeatable = false;

	[Header("Quest events")]
	public QuestEventType fireQuestEvent;

	public GridObjectSoundEffect InteractionSoundEffect;

	/// <summary>
	/// Invoked last in Interact, after the animation, quest event and sound.
	/// </summary>
	public Action OnInteracted;

	protected bool _interacted = false;

	protected Animator animator;

	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
	}

	private void Start()
	{

	}

	/// <summary>
	/// The facing vector goes through ToDirection, so a diagonal or zero facing gives NONE and
	/// never interacts. Non-player movers are only blocked.
	/// </summary>
	protected override void BlockMovement(GridObject mover)
	{
		base.BlockMovement(mover);
		if (mover is Player)
		{
			if (_interacted && Repeatable == false)
			{
				return;
			}
			Direction directionFromOrientation = CardinalDirections.ToDirection(mover.facingDirection);
			if ((directionFromOrientation == Direction.UP && AllowInteractForward) ||
				(directionFromOrientation == Direction.DOWN && AllowInteractDown) ||
				(directionFromOrientation == Direction.LEFT && AllowInteractLeft) ||
				(directionFromOrientation == Direction.RIGHT && AllowInteractRight))
			{
				Interact();
			}
		}
	}

	protected virtual void Interact()
	{
		_interacted = true;
		if (animator && animator.isInitialized)
		{
			animator.SetTrigger("interacted");
			// The animator bool is written only when it differs from the field.
			if (animator.GetBool("repeatable") != Repeatable)
			{
				animator.SetBool("repeatable", Repeatable);
			}
		}
		if (fireQuestEvent != QuestEventType.Unknown)
		{
			QuestsManager.HandleQuestEvent(new QuestEvent(fireQuestEvent, GetComponent<GridObject>()));
		}

		if (InteractionSoundEffect.HasClip)
		{
			// The grid row, gridPos.y, is passed along with the effect.
			Singleton<SoundEffectManager>.Instance.PlayEffect(InteractionSoundEffect, GetComponent<GridObject>().gridPos.y, -1);
		}
		if (OnInteracted != null)
		{
			OnInteracted();
		}
	}

	public virtual void BecomePoolableAndDisable()
	{
		animator.enabled = false;
		MitabexHelper.SetTriggerIfExists(animator, "idle");
	}

	/// <summary>
	/// Clears the interacted flag, so a non-repeatable blocker works again after reuse.
	/// </summary>
	public virtual void BecomeActiveFromPool()
	{
		_interacted = false;
		animator.enabled = true;
		MitabexHelper.SetTriggerIfExists(animator, "idle");
	}

	public bool LoadData()
	{
		// Without a sound effect there is nothing to load, and the result stays true.
		bool result = true;
		if (InteractionSoundEffect != null)
		{
			result = InteractionSoundEffect.LoadData();
		}
		return result;
	}
}
