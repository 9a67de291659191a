/*
 * An asset, created from the asset menu, that groups a grid object's attack, alternate attack,
 * move, hurt and death sounds for GridObjectSFXBehavior. The move entry starts as a footstep-type
 * effect and the others as plain effects. Two editor context-menu commands set the priority of all
 * five entries at once. LoadData asks each entry that has a main clip to load its audio.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Looty Dungeon/Sound Effect List")]
public class GridObjectSoundEffectsList : ScriptableObject, IUsesAudioResource
{
	public GridObjectSoundEffect AttackSound = new GridObjectSoundEffect();

	public GridObjectSoundEffect AltAttackSound = new GridObjectSoundEffect();

	public GridObjectSoundEffect MoveSound = new GridObjectSoundEffect(SoundEffectType.SFX_FOOTSTEPS, SoundEffectPriority.NORMAL);

	public GridObjectSoundEffect HurtSound = new GridObjectSoundEffect();

	public GridObjectSoundEffect DeathSound = new GridObjectSoundEffect();

	public void SetAllPriority(SoundEffectPriority priority)
	{
		AttackSound.SetPriority(priority);
		AltAttackSound.SetPriority(priority);
		MoveSound.SetPriority(priority);
		HurtSound.SetPriority(priority);
		DeathSound.SetPriority(priority);
	}

	[ContextMenu("Set all priority Normal")]
	public void SetAllPriorityNormal()
	{
		SetAllPriority(SoundEffectPriority.NORMAL);
	}

	[ContextMenu("Set all priority Player")]
	public void SetAllPriorityPlayer()
	{
		SetAllPriority(SoundEffectPriority.PLAYER);
	}

	public bool LoadData()
	{
		// Entries without a main clip are skipped, so their extra clips are not loaded here.
		// Failures are counted instead of returned at once, so every later entry is still loaded
		// after one fails.
		int errorCount = 0;

		if (AttackSound != null && AttackSound.HasClip)
		{
			errorCount += AttackSound.LoadData() ? 0 : 1;
		}

		if (AltAttackSound != null && AltAttackSound.HasClip)
		{
			errorCount += AltAttackSound.LoadData() ? 0 : 1;
		}

		if (MoveSound != null && MoveSound.HasClip)
		{
			errorCount += MoveSound.LoadData() ? 0 : 1;
		}

		if (HurtSound != null && HurtSound.HasClip)
		{
			errorCount += HurtSound.LoadData() ? 0 : 1;
		}

		if (DeathSound != null && DeathSound.HasClip)
		{
			errorCount += DeathSound.LoadData() ? 0 : 1;
		}
		return (errorCount == 0);
	}
}
