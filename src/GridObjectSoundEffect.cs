/*
 * A serializable grid-object sound that keeps its pitch range, half-tone flag, type, priority and
 * fade distance as inspector fields. It exposes them through the overrides of SoundEffectBase,
 * which holds the clips and chooses one to play. FormerlySerializedAs lets data saved under the
 * names Type and Priority load into these fields. Both constructors leave the clip empty, so clips
 * come from serialized data. The implicit AudioClip conversion goes through Clip, so it can return
 * a random extra clip.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class GridObjectSoundEffect : SoundEffectBase
{
	[SerializeField]
	private int _minPitchInterval;
	[SerializeField]
	private int _maxPitchInterval;

	[SerializeField]
	private bool _allowHalfTones;

	[FormerlySerializedAs("Type")]
	[SerializeField]
	private SoundEffectType _type;

	[FormerlySerializedAs("Priority")]
	[SerializeField]
	private SoundEffectPriority _priority = SoundEffectPriority.NORMAL;

	[Tooltip("The number of rows away from the player at which the audio volume becomes 0.")]
	[SerializeField]
	private int _maxDisance = 5;

	public GridObjectSoundEffect()
	{
		_clip = null;
		_type = SoundEffectType.SFX;
		_priority = SoundEffectPriority.NORMAL;
	}

	public GridObjectSoundEffect(SoundEffectType type, SoundEffectPriority priority)
	{
		_clip = null;
		_type = type;
		_priority = priority;
	}

	public override int MinPitchInterval
	{
		get
		{
			return _minPitchInterval;
		}
	}

	public override int MaxPitchInterval
	{
		get
		{
			return _maxPitchInterval;
		}
	}

	public override bool AllowHalfTones
	{
		get
		{
			return _allowHalfTones;
		}
	}

	public override SoundEffectPriority Priority
	{
		get
		{
			return _priority;
		}
	}

	public override SoundEffectType Type
	{
		get
		{
			return _type;
		}
	}

	public override int MaxDistance
	{
		get
		{
			return _maxDisance;
		}
	}

	/// <summary>
	/// GridObjectSoundEffectsList uses this to set every entry's priority from its context-menu
	/// commands.
	/// </summary>
	public void SetPriority(SoundEffectPriority priority)
	{
		_priority = priority;
	}

	public static implicit operator AudioClip(GridObjectSoundEffect effect)
	{
		return effect.Clip;
	}
}
