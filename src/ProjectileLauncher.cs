/*
 * Fires pooled projectiles from this transform, using stats picked for the current tier.
 * LaunchProjectile checks that the component is enabled, that the tier has a prefab, and that the
 * owner's room allows the launch, then starts LaunchRoutine. The routine waits launchDelay and
 * spawns the optional launch VFX and the projectile at this transform. It then copies layer and
 * stats through SetLauncher, registers the projectile with the owner's room and calls Launch. The
 * projectile copies the tiered values at spawn, so later tier changes do not affect projectiles
 * already in flight.
 */
using System.Collections;
using UnityEngine;

public class ProjectileLauncher : TieredComponent, IPoolableComponent
{
    [Header("Launching")]
    public VFXObject launchVFX;
    public float launchDelay = 0f;
    public bool CanLaunchOutOfBounds = false;
    
    [Header("Projectile Attack Settings")]
    [SerializeField]
    protected bool _canAttackBlockerHealth = false;
    [SerializeField]
    [Header("Projectile Settings")]
    private TieredProjectile _projectilePrefab = new TieredProjectile(null);
    [SerializeField]
    [Tooltip("Only applicable when Speed = 0")]
    private TieredFloat _projectileLifetime = new TieredFloat(0.75f);
    [SerializeField]
    private TieredFloat _projectileRange = new TieredFloat(2f);
    [SerializeField]
    private TieredFloat _projectileSpeed = new TieredFloat(5f);
    [SerializeField]
    private TieredInt _damage = new TieredInt(1);
    [SerializeField]
    private TieredBool _knockback = new TieredBool(false);

    /// <summary>
    /// Each tiered getter reads the value for GetTier(), which is 1 when no TieredStats has been
    /// assigned.
    /// </summary>
    public Projectile ProjectilePrefab
    {
        get
        {
            return _projectilePrefab.GetValueAtTier(GetTier());
        }
    }

    public float ProjectileLifetime
    {
        get
        {
            return _projectileLifetime.GetValueAtTier(GetTier());
        }
    }

    public float ProjectileRange
    {
        get
        {
            return _projectileRange.GetValueAtTier(GetTier());
        }
    }

    public float ProjectileSpeed
    {
        get
        {
            return _projectileSpeed.GetValueAtTier(GetTier());
        }
    }

    public bool CanAttackBlockerHealth
    {
        get
        {
            return _canAttackBlockerHealth;
        }
    }

    public int damage
    {
        get
        {
            return _damage.GetValueAtTier(GetTier());
        }
    }

    public bool Knockback
    {
        get
        {
            return _knockback.GetValueAtTier(GetTier());
        }
    }

    public GridObject owner { get; private set; }

    private void Awake()
    {
        // Taken from this object or a parent; LaunchProjectile reads its room, so a launcher needs
        // an owner.
        owner = GetComponentInParent<GridObject>();
    }

    private void Start()
    {
        
    }

    public void LaunchProjectile()
    {
        if (!enabled)
        {
            return;
        }

        if (ProjectilePrefab == null)
        {
            return;
        }

        // With no room, a launcher on the Default layer drops the launch, and logs a warning only
        // once ResourcesManager is populated; on any other layer it fires anyway.
        if (owner.room == null)
        {
            if (gameObject.layer == LayerMask.NameToLayer("Default"))//If not the layer that is used for comps
            {
                if (ResourcesManager.Instance.Populated)
                {
                    Debug.LogWarning("Projectile's owner has no room!", this);
                }
                return;
            }
        }
        else
        {
            // Theater rooms skip the bounds check.
            if ((owner.room is TheaterRoom) == false)
            {
                if (!CanLaunchOutOfBounds)
                {
                    // The cell tested is the owner's cell plus this launcher's offset from the
                    // owner on the XZ plane; outside the room the launch is dropped unless
                    // CanLaunchOutOfBounds is set.
                    if (owner.room.GetIsInBounds(owner.gridPos + IntVectorsExtensions.ToIntVector2XZ(transform.position - owner.transform.position)) == false)
                    {
                        return;
                    }
                }
            }

        }

        StartCoroutine(LaunchRoutine());
    }

    /// <summary>
    /// Each LaunchProjectile call starts its own routine, so several delayed launches can wait at
    /// once.
    /// </summary>
    protected virtual IEnumerator LaunchRoutine()
    {
        yield return new WaitForSeconds(launchDelay);
        if (launchVFX)
        {
            VFXObject vfx = ResourcesManager.InstantiatePoolable<VFXObject>(launchVFX);
            MitabexHelper.SetLayerRecursively(vfx, gameObject.layer);
            vfx.SetPosition(transform, true);
        }
        // The prefab is read again after the delay, so a tier change during launchDelay picks the
        // new one.
        Projectile p = ResourcesManager.InstantiatePoolable<Projectile>(ProjectilePrefab).SetPosition(transform, true);
        MitabexHelper.SetLayerRecursively(p, gameObject.layer);
        // Must come before Launch, which uses the copied speed and range to time the wane
        // animation.
        p.SetLauncher(this);
        if (owner && owner.room)
        {
            // Only an owner with a room gets the projectile registered.
            owner.room.AddProjectile(p);
        }
        p.Launch();
    }

    public void BecomePoolableAndDisable()
    {
        // Stops pending launches; projectiles already spawned keep flying.
        StopAllCoroutines();
    }

    public void BecomeActiveFromPool()
    {

    }
}
