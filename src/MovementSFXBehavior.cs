/*
 * Plays footstep-type sounds when the object's Movement starts and ends a move. It subscribes to
 * Movement's events in OnEnable and unsubscribes in OnDisable, so a disabled object stays silent.
 * The start sound uses the row the move starts from and the end sound uses the destination row. An
 * entry with no main clip is skipped. LoadData loads both entries and returns true only if neither
 * load fails.
 */
using UnityEngine;

[RequireComponent(typeof(Movement))]
public class MovementSFXBehavior : MonoBehaviour, IUsesAudioResource
{
	public GridObjectSoundEffect MoveStartedSound = new GridObjectSoundEffect(SoundEffectType.SFX_FOOTSTEPS, SoundEffectPriority.NORMAL);

	public GridObjectSoundEffect MoveEndedSound = new GridObjectSoundEffect(SoundEffectType.SFX_FOOTSTEPS, SoundEffectPriority.NORMAL);

	private void OnEnable()
	{
		Movement movement = GetComponent<Movement>();
		movement.onMovementStart += OnMovementStarted;
		movement.onMovementEnd += OnMovementEnded;
	}

	private void OnDisable()
	{
		Movement movement = GetComponent<Movement>();
		movement.onMovementStart -= OnMovementStarted;
		movement.onMovementEnd -= OnMovementEnded;
	}

	private void OnMovementStarted(Movement movement, IntVector2 startPos, IntVector2 endPos)
	{
		if (MoveStartedSound.HasClip)
		{
			Singleton<SoundEffectManager>.Instance.PlayEffect(MoveStartedSound, startPos.y);
		}
	}

	private void OnMovementEnded(Movement movement, IntVector2 startPos, IntVector2 endPos)
	{
		if (MoveEndedSound.HasClip)
		{
			Singleton<SoundEffectManager>.Instance.PlayEffect(MoveEndedSound, endPos.y);
		}
	}

	public bool LoadData()
	{
		int errorCount = 0;
		if (MoveStartedSound != null)
		{
			errorCount += MoveStartedSound.LoadData() ? 0 : 1;
		}

		if (MoveEndedSound != null)
		{
			errorCount += MoveEndedSound.LoadData() ? 0 : 1;
		}
		return (errorCount == 0);
	}
}
