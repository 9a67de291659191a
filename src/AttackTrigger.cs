/*
 * Finds the Health components inside a box-shaped hit area, offset from this object, for an attack
 * to damage. It also stores an attack direction. An inspector override can pin that direction to a
 * fixed cardinal direction, which is applied again when the object leaves the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackTrigger : MonoBehaviour, IPoolableComponent
{
    /// <summary>
    /// The box cast starts one centimetre below the hit box and sweeps back up by the same
    /// distance, so it ends on the hit box itself.
    /// </summary>
    private static readonly Vector3 down1cm = Vector3.down * 0.01f;

    // Read-only member fields
    public Bounds WorldHitBox { get { return new Bounds(transform.position + _hitBox.center, _hitBox.size); } }
    public IntVector2 AttackDirection { get; private set; }
    
    private Health ourHealth;
    
    // Set in inspector
    public bool OverrideAttackDirection = false;
    [SerializeField] protected Bounds _hitBox = new Bounds(Vector3.zero, Vector3.one);
    public Direction CustomAttackDirection = Direction.NONE;

    void Awake()
    {
        ourHealth = MitabexHelper.GetComponentInParents<GridObject>(this).health;
    }

    /// <summary>
    /// Returns false when the override is on. The passed direction is then ignored and the custom
    /// direction is stored instead.
    /// </summary>
    public bool TrySetAttackDirection(IntVector2 dir)
    {
        if(OverrideAttackDirection)
        {
            AttackDirection = CardinalDirections.ToIntVector2(CustomAttackDirection);
            return false;
        }
        AttackDirection = dir;
        return true;
    }

    // If stationary, use raycasts to detect active victims.
    public virtual HashSet<Health> GetVictimsNow()
    {
        // Only looking at our own layer, ignoring trigger colliders.
        var touchingColliders = Physics.BoxCastAll(WorldHitBox.center + down1cm, WorldHitBox.extents, Vector3.up, Quaternion.identity, down1cm.magnitude, LayerMask.GetMask(LayerMask.LayerToName(gameObject.layer)), QueryTriggerInteraction.Ignore);

        // A set, so a Health reached through several colliders is counted once.
        var victims = new HashSet<Health>();
        foreach (var hit in touchingColliders)
        {
            var victim = GetVictimFromCollider(hit.collider);
            if (victim != null)
            {
                victims.Add(victim);
            }
        }
        return victims;
    }
    
    /// <summary>
    /// Rejects the collider when this component is disabled, or when its object has no Health, has
    /// the owning grid object's Health, or is already dead.
    /// </summary>
    protected virtual Health GetVictimFromCollider(Collider other)
    {
        if (!this.enabled)
        {
            return null;
        }
        var health = other.GetComponent<Health>();
        if (health == null)
        {
            return null;
        }
        if (health == ourHealth)
        {
            return null;
        }
        if(health.dead)
        {
            return null;
        }
        return health;
    }

    public virtual void BecomePoolableAndDisable()
    {
        
    }

    public virtual void BecomeActiveFromPool()
    {
        if (OverrideAttackDirection)
        {
            AttackDirection = CardinalDirections.ToIntVector2(CustomAttackDirection);
        }
    }
}
