/*
 * A ScriptableObject asset holding an object's four voice effects. FormerlySerializedAs keeps data
 * saved under the old public names loading into the renamed fields. The virtual getters let a
 * subclass supply other effects, and SetAllPriority and LoadData go through the getters, so they
 * act on whatever those return. Two inspector context-menu entries set all four priorities to
 * NORMAL or to PLAYER.
 */
using UnityEngine;

[CreateAssetMenu(menuName="Looty Dungeon/Voice Sound Effect List")]
public class VoiceSoundEffectsList : ScriptableObject, IUsesAudioResource {

    [UnityEngine.Serialization.FormerlySerializedAs("AttackVoice")]
    [SerializeField]
    public VoiceSoundEffect
        _attackVoice = new VoiceSoundEffect();

    [UnityEngine.Serialization.FormerlySerializedAs("CheerVoice")]
    [SerializeField]
    public VoiceSoundEffect
        _cheerVoice = new VoiceSoundEffect();

    [UnityEngine.Serialization.FormerlySerializedAs("DeathVoice")]
    [SerializeField]
    public VoiceSoundEffect
        _deathVoice = new VoiceSoundEffect();

    [UnityEngine.Serialization.FormerlySerializedAs("HurtVoice")]
    [SerializeField]
    public VoiceSoundEffect
        _hurtVoice = new VoiceSoundEffect();

    public virtual VoiceSoundEffect AttackVoice
    {
        get
        {
            return _attackVoice;
        }
    }

    public virtual VoiceSoundEffect CheerVoice
    {
        get
        {
            return _cheerVoice;
        }
    }

    public virtual VoiceSoundEffect DeathVoice
    {
        get
        {
            return _deathVoice;
        }
    }

    public virtual VoiceSoundEffect HurtVoice
    {
        get
        {
            return _hurtVoice;
        }
    }

    /// <summary>
    /// Goes through the getters, so overridden effects are the ones changed; each getter must
    /// return a non-null effect.
    /// </summary>
    public void SetAllPriority(SoundEffectPriority priority) {
        AttackVoice.SetPriority(priority);
        CheerVoice.SetPriority(priority);
        DeathVoice.SetPriority(priority);
        HurtVoice.SetPriority(priority);
    }

    [ContextMenu("Set all priority Normal")]
    public void SetAllPriorityNormal() {
        SetAllPriority(SoundEffectPriority.NORMAL);
    }

    [ContextMenu("Set all priority Player")]
    public void SetAllPriorityPlayer() {
        SetAllPriority(SoundEffectPriority.PLAYER);
    }

    public bool LoadData()
    {
        // Counts the effects that failed to load. For example, two failures give err 2, and the
        // method returns false.
        int err = 0;

        // Null effects and effects without a clip are skipped and do not count as failures.
        if (AttackVoice != null && AttackVoice.HasClip)
        {
            err += AttackVoice.LoadData() ? 0 : 1;
        }
        if (CheerVoice != null && CheerVoice.HasClip)
        {
            err += CheerVoice.LoadData() ? 0 : 1;
        }
        if (DeathVoice != null && DeathVoice.HasClip)
        {
            err += DeathVoice.LoadData() ? 0 : 1;
        }
        if (HurtVoice != null && HurtVoice.HasClip)
        {
            err += HurtVoice.LoadData() ? 0 : 1;
        }

        return err == 0;
    }
}
