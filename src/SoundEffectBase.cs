/*
 * A base sound effect that holds a main clip and optional extra clips. Subclasses override its
 * virtual defaults for priority, type, distance and pitch. GetClip picks the main clip or a random
 * extra, and LoadData preloads any clips that are still unloaded.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

public class SoundEffectBase : IUsesAudioResource
{
	[FormerlySerializedAs("Clip")]
	[SerializeField]
	protected AudioClip _clip;

	[SerializeField]
	protected AudioClip[] _extraClips = new AudioClip[0];

	public SoundEffectBase()
	{
	}

	public virtual AudioClip Clip
	{
		get
		{
			return GetClip();
		}
	}

	/// <summary>
	/// Only the main clip counts here, so an effect with extras but no main clip reads as empty,
	/// and callers that check HasClip skip it.
	/// </summary>
	public bool HasClip
	{
		get
		{
			return _clip != null;
		}
	}

	public virtual SoundEffectPriority Priority
	{
		get
		{
			return SoundEffectPriority.NORMAL;
		}
	}

	public virtual SoundEffectType Type
	{
		get
		{
			return SoundEffectType.SFX;
		}
	}

	public virtual int MaxDistance
	{
		get
		{
			return 99; // Hugely loud sounds with no limit!
		}
	}

	public virtual int MinPitchInterval
	{
		get
		{
			return 0;
		}
	}

	public virtual int MaxPitchInterval
	{
		get
		{
			return 0;
		}
	}

	public virtual bool AllowHalfTones
	{
		get
		{
			return false;
		}
	}

	public AudioClip GetClip()
	{
		AudioClip clip = null;
		if (_extraClips.Length == 0)
		{
			clip = _clip;
		}
		else
		{
			// The upper bound is exclusive. With 2 extras the result is -1, 0 or 1, and -1 picks
			// the main clip, so each of the three clips has a one-in-three chance.
			int randIndex = UnityEngine.Random.Range(-1, _extraClips.Length);

			if (randIndex == -1)
			{
				clip = _clip;
			}
			else
			{
				clip = _extraClips[randIndex];
			}
		}

		if (clip == null)
		{
			Debug.LogError("missing reference to audio clip!");
		}

		return clip;
	}

	public bool LoadData()
	{
		int errorCount = 0;

		// Clips that are already loading or loaded are skipped, and a null main clip adds no
		// error.
		if (_clip && _clip.loadState == AudioDataLoadState.Unloaded)
		{
			errorCount += _clip.LoadAudioData() ? 0 : 1;
		}

		if (_extraClips.Length > 0)
		{
			for (int i = 0; i < _extraClips.Length; i++)
			{
				if (_extraClips[i] == null)
				{
					Debug.LogWarning("Missing extra clip, accompanying " + _clip.name);
				}
				else if (_extraClips[i].loadState == AudioDataLoadState.Unloaded)
				{
					errorCount += _extraClips[i].LoadAudioData() ? 0 : 1;
				}
			}
		}

		if (errorCount > 0)
		{
			Debug.Log("loading a sound! failures=" + errorCount);
		}

		return errorCount == 0;
	}
}
