/*
 * Puts a hunter to sleep until a timer runs out, it is hurt, or it starts moving. Cast adds a
 * SleepSpell to the victim and calls Init. Init sets the sleeping flag, registers for pooling and
 * subscribes to the victim's movement start and hurt events. It also spawns the optional VFX and
 * sound. The timer, OnVictimHurt and OnMovementStarted each call Expire, which clears the flag,
 * unregisters, pools the loop VFX, unsubscribes both handlers and destroys the component.
 */
using System.Collections;
using UnityEngine;

public class SleepSpell : MonoBehaviour, IPoolableComponent
{
    private float _duration;
    private GridObjectHunter _victim;
    private VFXObject _loopVFX;

    public static SleepSpell Cast(GridObjectHunter victim, GridObject caster, SleepSpellSettings settings)
    {
        SleepSpell sleep = victim.gameObject.AddComponent<SleepSpell>();
        sleep.Init(victim, caster, settings);
        return sleep;
    }

    /// <summary>
    /// A duration of zero or less starts no timer, so only damage, movement or pooling end the
    /// sleep.
    /// </summary>
    private IEnumerator Start()
    {
        if (_duration <= 0.0f)
            yield break;
        yield return new WaitForSeconds(_duration);
        Expire();
    }

    public void Init(GridObjectHunter victim, GridObject caster, SleepSpellSettings settings)
    {
        _victim = victim;
        _victim.SetIsSleeping(true);
        _victim.gridObject.AddPoolableComponent(this);
        Movement movement = _victim.gridObject.GetComponent<Movement>();
        if (movement != null)
        {
            // Any movement start wakes the victim, whatever the start and end cells.
            movement.onMovementStart += OnMovementStarted;
        }
        
        _duration = settings.Duration;

        if (_victim.gridObject.health)
        {
            _victim.gridObject.health.OnHurt += OnVictimHurt;
        }

        if (settings.SleepVFX) //Starting VFX
        {
            ResourcesManager.InstantiatePoolable<VFXObject>(settings.SleepVFX).AttachTo(_victim.gridObject, false);
        }

        if (settings.SleepLoopVFX)
        {
            _loopVFX = ResourcesManager.InstantiatePoolable<VFXObject>(settings.SleepLoopVFX, _victim.gridObject.transform, true);
        }

        if (settings.CastSFX != null && settings.CastSFX.HasClip == true)
        {
            // The sound is placed by the caster's grid row, not the victim's.
            SoundEffectManager.Instance.PlayEffect(settings.CastSFX, caster.gridPos.y);
        }
    }

    private void Expire()
    {
        _victim.SetIsSleeping(false);
        _victim.gridObject.RemovePoolableComponent(this);
        
        if (_loopVFX)
        {
            _loopVFX.BecomePoolableAndDisableComponents();
            _loopVFX = null;
        }

        Movement movement = _victim.gridObject.GetComponent<Movement>();
        if (movement != null)
        {
            // Unsubscribing keeps a later move or hurt event from calling Expire again on the
            // destroyed component.
            movement.onMovementStart -= OnMovementStarted;
        }

        if (_victim.gridObject.health)
        {
            _victim.gridObject.health.OnHurt -= OnVictimHurt;
        }
        Destroy(this);
    }

    /// <summary>
    /// Any hurt event wakes the victim, however small the damage.
    /// </summary>
    private void OnVictimHurt()
    {
        Expire();
    }

    private void OnMovementStarted(Movement movement, IntVector2 startPos, IntVector2 endPos)
    {
        Expire();
    }


    public void BecomePoolableAndDisable()
    {
        // The timer is stopped before expiring so it cannot fire after the victim is pooled.
        StopAllCoroutines();
        Expire();
    }

    public void BecomeActiveFromPool()
    {

    }
}

/// <summary>
/// Designer settings for a sleep spell. Each VFX and the sound are optional, and Duration zero or
/// below means no timed wake-up.
/// </summary>
[System.Serializable]
public class SleepSpellSettings
{
    public VFXObject SleepVFX;
    public VFXObject SleepLoopVFX;
    public GridObjectSoundEffect CastSFX;
    public float Duration = 5f;
}
