/*
 * Temporarily changes which team a hunter targets, then puts the old team back. Cast adds a
 * CharmSpell to the victim and calls Init. Init saves the team to restore, sets the charmed team
 * and registers the spell as a poolable component on the victim's grid object. It also spawns the
 * optional start VFX, loop VFX and sound. Start waits for the duration and calls Expire, which
 * restores the team, unregisters, returns the loop VFX to the pool and destroys the component.
 */
using System.Collections;
using UnityEngine;

public class CharmSpell : MonoBehaviour, IPoolableComponent
{
    private float _duration;
    private Team _originalTeam;
    private GridObjectHunter _victim;
    private VFXObject _loopVFX;

    /// <summary>
    /// Init runs right after AddComponent, before Unity calls Start, so the timer in Start already
    /// sees the duration Init sets.
    /// </summary>
    public static CharmSpell Cast(GridObjectHunter victim, GridObject caster, CharmSettings settings)
    {
        CharmSpell charm = victim.gameObject.AddComponent<CharmSpell>();
        charm.Init(victim, caster, settings);
        return charm;
    }

    /// <summary>
    /// Pooling the victim first cancels this wait through StopAllCoroutines, so Expire is not
    /// reached a second time.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(_duration);
        Expire();
    }

    public void Init(GridObjectHunter victim, GridObject caster, CharmSettings settings)
    {
        _victim = victim;
        // Captured before overriding. A charm stacked on a charmed hunter takes the team saved by
        // the earliest charm still on it, so each expiry restores the hunter's own team.
        CharmSpell earliest = _victim.GetComponent<CharmSpell>();
        _originalTeam = earliest != this ? earliest._originalTeam : _victim.TargetTeam;
        _victim.SetTargetTeam(settings.AttackTeamWhenCharmed);
        _victim.gridObject.AddPoolableComponent(this);
        _duration = settings.Duration;

        if (settings.CharmVFX)//Starting VFX
        {
            ResourcesManager.InstantiatePoolable<VFXObject>(settings.CharmVFX).AttachTo(_victim.gridObject, false);
        }

        if (settings.CharmedLoopVFX)
        {
            _loopVFX = ResourcesManager.InstantiatePoolable<VFXObject>(settings.CharmedLoopVFX, _victim.gridObject.transform, true);
        }

        if (settings.CharmSFX != null && settings.CharmSFX.HasClip == true)
        {
            // The sound is placed by the caster's grid row, not the victim's.
            SoundEffectManager.Instance.PlayEffect(settings.CharmSFX, caster.gridPos.y);
        }
    }

    private void Expire()
    {
        _victim.SetTargetTeam(_originalTeam);
        _victim.gridObject.RemovePoolableComponent(this);

        if (_loopVFX)
        {
            _loopVFX.BecomePoolableAndDisableComponents();
            _loopVFX = null;
        }

        Destroy(this);
    }

    /// <summary>
    /// Called when the victim's grid object is pooled: the pending timer is stopped and the charm
    /// ends at once, restoring the team before the object goes back to the pool.
    /// </summary>
    public void BecomePoolableAndDisable()
    {
        StopAllCoroutines();
        Expire();
    }

    public void BecomeActiveFromPool()
    {

    }
}

/// <summary>
/// Designer settings for a charm. Each VFX and the sound are optional and are skipped when unset
/// or, for the sound, when it has no clip.
/// </summary>
[System.Serializable]
public class CharmSettings
{
    public VFXObject CharmVFX;
    public VFXObject CharmedLoopVFX;
    public GridObjectSoundEffect CharmSFX;
    /// <summary>
    /// Unless changed, a charmed hunter targets monsters.
    /// </summary>
    public Team AttackTeamWhenCharmed = Team.MONSTER;
    public float Duration = 5f;
}
