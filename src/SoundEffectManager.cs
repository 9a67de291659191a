/*
 * A singleton that owns seven AudioSourceGroups, one per mixer group, and is the single entry
 * point for playing sounds. Start spawns every group's source pool, and all playback needs those
 * pools. PlayEffect sends a sound effect to a group chosen by its Type. Ambience and looped music
 * go through PlayLoopedEffect on their group's first source. UI sounds are picked at random from
 * an InterfaceSound. Only PlayEffect and PlayUIEffect check the master mute.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundEffectManager : Singleton<SoundEffectManager>
{
    [Header("Audio Mixer Groups")]
    public AudioSourceGroup AmbienceGroup = null;

    public AudioSourceGroup MusicGroup = null;

    public AudioSourceGroup SFXMasterGroup = null;

    public AudioSourceGroup SFXFootstepsGroup = null;
    
    public AudioSourceGroup SFXVoicesGroup = null;

    public AudioSourceGroup TrapsGroup = null;

    public AudioSourceGroup UIGroup = null;

    [Header("Prefab")]
    public AudioSource AudioSourcePrefab;

    [Header("Debug")]
    public bool Log = false;

    /// <summary>
    /// All seven groups must be assigned in the inspector, since each one is used without a null
    /// check.
    /// </summary>
    void Start()
    {
        AmbienceGroup.SpawnAllSources();
        MusicGroup.SpawnAllSources();
        SFXMasterGroup.SpawnAllSources();
        SFXFootstepsGroup.SpawnAllSources();
        SFXVoicesGroup.SpawnAllSources();
        TrapsGroup.SpawnAllSources();
        UIGroup.SpawnAllSources();
    }

    public void PlayEffect(SoundEffectBase effect, int row, int specialClipIndex = -1)
    {
        if (Singleton<AudioManager>.Instance.MutedMaster == true) {
            return;
        }

        if (effect == null) {
            return;
        }

        // Only the five types listed are routed; any other type is just logged, so ambience and
        // music cannot be played through this method.
        switch (effect.Type) {
            default:
            Debug.Log(string.Format("Tried to play a sound effect with an invalid type. (type = {0})", effect.Type));
                break;

            case SoundEffectType.SFX:
                SFXMasterGroup.PlayEffect(effect, row, specialClipIndex);
                break;

            case SoundEffectType.SFX_FOOTSTEPS:
                SFXFootstepsGroup.PlayEffect(effect, row, specialClipIndex);
                break;

            case SoundEffectType.SFX_VOICES:
                SFXVoicesGroup.PlayEffect(effect, row, specialClipIndex);
                break;

            case SoundEffectType.TRAPS:
                TrapsGroup.PlayEffect(effect, row, specialClipIndex);
                break;

            case SoundEffectType.UI:
                UIGroup.PlayEffect(effect, row, specialClipIndex);
                break;
        }
    }

    public void PlayAmbientLoop(AudioClip loopedClip)
    {
        AmbienceGroup.PlayLoopedEffect(loopedClip);
    }

    /// <summary>
    /// A random clip is drawn from possibleSounds; if none comes back, nothing is played.
    /// </summary>
    public void PlayUIEffect(InterfaceSound sound) {
        if (Singleton<AudioManager>.Instance.MutedMaster == true) {
            return;
        }
        AudioClip clip = MitabexHelper.Random(sound.possibleSounds);

        if (clip == null) {
            return;
        }
        UIGroup.PlayEffect(clip);
    }

    /// <summary>
    /// A looped track is skipped if it is already on the music group's first source, while a
    /// one-shot plays on any idle music source.
    /// </summary>
    public void PlayMusic(AudioClip track, bool loop = true) {
        if (loop == true) {
            MusicGroup.PlayLoopedEffect(track);
        } else {
            MusicGroup.PlayEffect(track);
        }
    }
}
