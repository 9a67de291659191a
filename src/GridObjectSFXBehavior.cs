/*
 * Plays a grid object's sounds from the assigned list through the shared SoundEffectManager. Each
 * SFX_ method returns when no list is assigned, and otherwise passes one list entry to PlayEffect.
 * PlayEffect plays it only while the object is in an active room and the entry has a main clip,
 * and passes the object's grid row to the manager. LoadData preloads the list's clips and counts a
 * missing list as success.
 */
using UnityEngine;

public class GridObjectSFXBehavior : MonoBehaviour, IUsesAudioResource
{
	public GridObjectSoundEffectsList SoundEffectList;

	private GridObject gridObject;

	private void Awake()
	{
		gridObject = GetComponent<GridObject>();
	}

	private void Start() {}

	private void PlayEffect(GridObjectSoundEffect effect)
	{
		if (gridObject.room == null)
		{
			return;
		}

		if (!gridObject.room.roomActive)
		{
			return;
		}

		if (!effect.HasClip)
		{
			return;
		}

		Singleton<SoundEffectManager>.Instance.PlayEffect(effect, gridObject.gridPos.y);
	}

	public virtual void SFX_Attack()
	{
		if (!SoundEffectList)
		{
			return;
		}

		PlayEffect(SoundEffectList.AttackSound);
	}

	public virtual void SFX_AltAttack()
	{
		if (!SoundEffectList)
		{
			return;
		}

		PlayEffect(SoundEffectList.AltAttackSound);
	}

	public virtual void SFX_Scoot()
	{
		if (!SoundEffectList)
		{
			return;
		}

		PlayEffect(SoundEffectList.MoveSound);
	}

	public virtual void SFX_GotHit()
	{
		if (!SoundEffectList)
		{
			return;
		}

		PlayEffect(SoundEffectList.HurtSound);
	}

	public virtual void SFX_Death()
	{
		if (!SoundEffectList)
		{
			return;
		}

		PlayEffect(SoundEffectList.DeathSound);
	}

	public bool LoadData()
	{
		if (SoundEffectList == null)
		{
			return true;
		}

		return SoundEffectList.LoadData();
	}
}
