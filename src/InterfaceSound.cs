/*
 * A UI sound made of candidate clips that the SoundEffectManager plays. Play does nothing outside
 * play mode, for ambience entries, or while a cooldown is running. When cooldownSpamTime is
 * positive, a CoAnimator callback clears the cooldown after that time. LoadData loads every
 * non-null clip.
 */
using System;
using UnityEngine;

[System.Serializable]
public class InterfaceSound : IUsesAudioResource
{
	public AudioClip[] possibleSounds;

	public bool isBackgroundAmbience = false;

	private bool onCooldown = false;

	public float cooldownSpamTime = 0.1f;

	public void Play()
	{
		if (!Application.isPlaying || onCooldown)
		{
			return;
		}

		if (isBackgroundAmbience)
		{
			Debug.Log("Hey! Currently not playing music because we don't fade/know when to stop them.");
			return;
		}

		Singleton<SoundEffectManager>.Instance.PlayUIEffect(this);
		if (cooldownSpamTime > 0)
		{
			onCooldown = true;
			CoAnimator.Callback(
				() =>
				{
					onCooldown = false;
				}, cooldownSpamTime, true);
		}
	}

	public bool LoadData()
	{
		int errorCount = 0;
		for (int i = 0; i < possibleSounds.Length; i++)
		{
			AudioClip clip = possibleSounds[i];

			if (clip)
			{
				errorCount += clip.LoadAudioData() ? 0 : 1;
			}
		}
		return (errorCount == 0);
	}
}
