/*
 * Plays voice lines (attack, cheer, hurt, death) for a grid object in response to its own events.
 * OnEnable subscribes to the object's Attack and Health events, and for players to room
 * completion; OnDisable removes the same handlers. Every voice goes through PlayEffect. It refuses
 * while another voice is still running, and also when the room is inactive, when there is no clip,
 * or when the chance roll fails. Otherwise it sends the effect to SoundEffectManager with the
 * object's row, for distance falloff. VoiceSoundEffect is the effect type these lists hold and is
 * always routed to the voices group.
 */
using UnityEngine;
using System.Collections;

public class VoiceSFXBehavior : MonoBehaviour, IUsesAudioResource {

	public VoiceSoundEffectsList SoundEffectList;

	/// <summary>
	/// Set in Awake, which runs before the first OnEnable, so the subscriptions can rely on it.
	/// </summary>
	GridObject gridObject;

    /// <summary>
    /// True while a voice is playing; it blocks every other voice from this object until
    /// PreventMultipleSounds clears it.
    /// </summary>
    bool makingSound = false;

	void Awake()
	{
		gridObject = GetComponent<GridObject>();
	}

	void Start()
	{
	}

	/// <summary>
	/// Subscribes every time the object is enabled; OnDisable unsubscribes again.
	/// </summary>
	void OnEnable()
	{
		Attack attack = gridObject.attack;
		if (attack)
		{
			attack.OnDoDamage += CheerAtDamageDelt;
			attack.OnAttackStarted += Attack;
		}

		Health health = gridObject.health;
		if (health)
		{
			health.OnHurt += SFX_Voice_Hurt;
			health.OnDeath += Die;
		}

		//if this object is player, start subscribing to completing rooms
		if (gridObject is Player)
		{
			Singleton<PlayerManager>.Instance.onPlayerCompletedRoom += CheerAtCompletedRoom;
		}
	}

	void OnDisable()
	{
		Attack attack = gridObject.attack;
		if (attack)
		{
			attack.OnDoDamage -= CheerAtDamageDelt;
			attack.OnAttackStarted -= Attack;
		}

		Health health = gridObject.health;
		if (health)
		{
			health.OnHurt -= SFX_Voice_Hurt;
			health.OnDeath -= Die;
		}

		// The player manager may already be gone when the scene unloads.
		if (gridObject is Player && Singleton<PlayerManager>.Instance)
		{
			Singleton<PlayerManager>.Instance.onPlayerCompletedRoom -= CheerAtCompletedRoom;
		}
	}

    void PlayEffect(VoiceSoundEffect effect, bool forcePlay = false) {
        if (makingSound == true) {
            return;
        }

        // Objects with no room are not blocked here; only rooms that exist but are inactive
        // suppress the voice.
        if (gridObject.room != null && gridObject.room.roomActive == false) {
            return;
        }

        if (effect.HasClip == false) {
            return;
        }

        // forcePlay skips the roll. Otherwise the effect plays when a random value in 0..1 falls
        // below ChanceToPlay; for example, 0.3 plays about three times in ten.
        if (forcePlay == true || effect.ChanceToPlay > UnityEngine.Random.value) {
            Singleton<SoundEffectManager>.Instance.PlayEffect(effect, gridObject.gridPos.y);

            makingSound = true;
            // The coroutine is started only while the object is active in the hierarchy.
            if (gameObject.activeInHierarchy == true)
            {
                StartCoroutine(PreventMultipleSounds(effect.Clip.length));
            }
        }
    }

    /// <summary>
    /// Holds the lock for the clip's length; a 1.5 s clip blocks further voices for 1.5 s.
    /// </summary>
    IEnumerator PreventMultipleSounds(float waitTime)
    {
        makingSound = true;
        yield return new WaitForSeconds(waitTime);
        makingSound = false;
    }

    void CheerAtDamageDelt(Health health)
	{
		SFX_Voice_Cheer();
	}

	/// <summary>
	/// The event fires for every player, so only this object's own completions cheer.
	/// </summary>
	void CheerAtCompletedRoom(Player p, Room r, int rooms)
	{
		if (p == gridObject as Player)
		{
			SFX_Voice_Cheer();
		}
	}

	void Attack(Attack attack)
	{
		SFX_Voice_Attack();
	}

	void Die(Health health, GridObject attacker)
	{
		SFX_Voice_Death();
	}

	/// <summary>
	/// Each voice method is virtual and does nothing when no list is assigned.
	/// </summary>
	public virtual void SFX_Voice_Attack()
	{
		if (!SoundEffectList)
		{
			return;
		}
        PlayEffect(SoundEffectList.AttackVoice);
	}
	
	public virtual void SFX_Voice_Cheer()
	{
		if (!SoundEffectList)
		{
			return;
		}
        PlayEffect(SoundEffectList.CheerVoice);
	}

	public virtual void SFX_Voice_Hurt()
	{
		if (!SoundEffectList)
		{
			return;
		}
        PlayEffect(SoundEffectList.HurtVoice);
	}

	public virtual void SFX_Voice_Death()
	{
		if (!SoundEffectList)
		{
			return;
		}
        PlayEffect(SoundEffectList.DeathVoice);
	}

    /// <summary>
    /// Returns false when no list is set; otherwise it returns whatever the list's own LoadData
    /// reports.
    /// </summary>
    public bool LoadData()
    {
        if (SoundEffectList == null)
        {
            Debug.LogWarning(this + " has no sfx list!", gameObject);
            return false;
        }
        return SoundEffectList.LoadData();
    }
}

[System.Serializable]
public class VoiceSoundEffect : SoundEffectBase
{
    [SerializeField]
    [Range(0, 1)]
    protected float _chanceToPlay = 1.0f;

    [SerializeField]
    private SoundEffectPriority _priority = SoundEffectPriority.NORMAL;

    [Tooltip("The number of rows away from the player at which the audio volume becomes 0.")]
    [SerializeField]
    private int _maxDisance = 10;

    /// <summary>
    /// Both constructors start with no clip, so HasClip is false until one is assigned.
    /// </summary>
    public VoiceSoundEffect()
    {
        _clip = null;
    }

    public VoiceSoundEffect(SoundEffectPriority priority, float chance) {
        _clip = null;

        _priority = priority;
        _chanceToPlay = chance;
    }

    public float ChanceToPlay
    {
        get
        {
            return _chanceToPlay;
        }
    }

    public override SoundEffectPriority Priority
    {
        get
        {
            return _priority;
        }
    }

    public override int MaxDistance
    {
        get
        {
            return _maxDisance;
        }
    }

    //Return the correct audio mixer group for this object type
    public override SoundEffectType Type {
        get {
            return SoundEffectType.SFX_VOICES;
        }
    }

    public void SetPriority(SoundEffectPriority priority) {
        _priority = priority;
    }

    /// <summary>
    /// Lets a voice effect be passed wherever an AudioClip is expected, by returning its Clip.
    /// </summary>
    public static implicit operator AudioClip(VoiceSoundEffect effect) {
        return effect.Clip;
    }
}
