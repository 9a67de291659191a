/*
 * Keeps a fixed pool of AudioSources that all output to one mixer group and plays clips on
 * whichever source is idle. SpawnAllSources must run before any play method, because it creates
 * the list that the play methods read; SoundEffectManager.Start does this for every group.
 * PlayEffect with a sound effect scales volume by how many rows the sound is from the player, and
 * for grid-object effects it picks a random pitch. PlayLoopedEffect always uses the first source
 * in the pool. That source can also be taken by one-shot plays whenever it is idle.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

[System.Serializable]
public class AudioSourceGroup
{
    public AudioMixerGroup AudioMixerGroup;

    public int MaxAudioSourceCount;

    public AudioSource OverrideAudioSourcePrefab;

    /// <summary>
    /// Filled by SpawnAllSources, with MaxAudioSourceCount entries in spawn order; index 0 is the
    /// loop source.
    /// </summary>
    private List<AudioSource> _sources;

	public void PlayEffect(SoundEffectBase effect, int row, int specialClipIndex = -1)
	{
        // Sources are tried in list order, so the earliest idle source wins.
        for (int i = 0; i < _sources.Count; i++) 
        {
            AudioSource source = _sources[i];

            if (source.isPlaying == true) { 
                continue;
            }

            // Volume falls linearly from 1 at the player's row to 0 at MaxDistance rows away. For
            // example, with MaxDistance 10 and the sound 4 rows away, the volume is 0.6; at 10 or
            // more rows away it is 0.
            float vol = Mathf.InverseLerp(effect.MaxDistance, 0, Mathf.Abs(row - Singleton<PlayerManager>.Instance.GetCurrentPlayerRow()));
            // Sounds that are too far away end the call right here, so the no-source log below is
            // never reached for them.
            if (vol <= 0) {
                return;
            }

            source.volume   = vol;
            // Pitch is reset on every play because pooled sources keep the pitch from their last
            // clip.
            source.pitch    = 1.0f;

            if (effect is GridObjectSoundEffect) {
            	int tempMinimum = effect.MinPitchInterval;
            	int tempMaximum = effect.MaxPitchInterval;

            	// When both interval bounds are 0, the pitch stays at 1.0 and no random pitch is
            	// drawn.
            	if (tempMinimum != 0 || tempMaximum != 0) {
            		if (effect.AllowHalfTones) {
            			source.pitch = NicePitcher.GetRandomHalfTonePitch(tempMinimum, tempMaximum);
            		} else {
            			source.pitch = NicePitcher.GetRandomWholeTonePitch(tempMinimum, tempMaximum);
            		}
            	}
            }

            source.clip     = effect.Clip;
            // The first source may still hold the loop flag of a looped effect that was stopped.
            source.loop     = false;

            source.Play();

            return;
        }

        // Reached only when every source in the pool is already playing.
        if (Singleton<SoundEffectManager>.Instance.Log == true) {
            Debug.Log(string.Format("AudioMixerGroup {0} had no available AudioSources to play the sound \"{1}\"", AudioMixerGroup.name, effect.Clip.name));
        }
	}

    /// <summary>
    /// Plays the clip once on the first source that is not playing.
    /// </summary>
    public void PlayEffect(AudioClip clip)
    {
        // Returns silently if SpawnAllSources has not run yet.
        if (_sources == null)
        {
            return;
        }

        for (int i = 0; i < _sources.Count; i++)
        {
            AudioSource source = _sources[i];

            if (source.isPlaying == true)
            {
                continue;
            }

            source.clip = clip;
            source.loop = false;
            source.Play();

            return;
        }
    }

    public void PlayLoopedEffect(AudioClip clip)
    {
        AudioSource first = _sources[0];

        // Asking for the clip that is already assigned does nothing, so a loop that is running is
        // not restarted.
        if (first.clip == clip)
        {
            return;
        }

        first.Stop();
        first.loop = true;

        first.clip = clip;

        // A null clip stops the loop and leaves the first source empty, which is how a loop is
        // switched off.
        if (clip == null) {
            return;
        }

        first.Play();
    }

    /// <summary>
    /// Each call builds a new list of MaxAudioSourceCount sources, all named after the mixer group
    /// and parented under the manager.
    /// </summary>
    public void SpawnAllSources()
    {
        _sources = new List<AudioSource>();

        string sourceName = string.Format("source ({0})", AudioMixerGroup.name);
        Transform parent = Singleton<SoundEffectManager>.Instance.transform;

        for (int i = 0; i < MaxAudioSourceCount; i++)
        {
            var prefab = Singleton<SoundEffectManager>.Instance.AudioSourcePrefab;
            // The group's own prefab, when one is set, replaces the manager's default prefab.
            if (OverrideAudioSourcePrefab)
            {
                prefab = OverrideAudioSourcePrefab;
            }
            var source = GameObject.Instantiate(prefab);
            source.name = sourceName;

            source.transform.parent = parent;
            source.outputAudioMixerGroup = AudioMixerGroup;
            _sources.Add(source);
        }
    }
}
