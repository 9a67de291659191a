/*
 * A Health that can only be damaged by attacks flagged as able to hit blockers. When it dies from
 * an attacker, it spawns an optional pooled effect at its position.
 */
using UnityEngine;

public class BlockerHealth : Health
{
    [SerializeField] [Header("Blocker Health")] private VFXObject _deathVFX;

    public override bool CanBeAttackedBy(Attack attack = null)
    {
        if (attack)
        {
            return attack.CanAttackBlockerHealth;
        }

        // With no attack to check, it cannot be attacked.
        return false;
    }

    protected override void DieFromAttacker(GridObject attacker)
    {
        if (_deathVFX)
        {
            Transform ourTransform = transform;
            var vfx = ResourcesManager.InstantiatePoolable<VFXObject>(_deathVFX).SetPosition(ourTransform);
            vfx.SetLayerTemporarily(gameObject.layer);
        }

        base.DieFromAttacker(attacker);
    }
}
