/*
 * A pooled grid object that travels forward from a launcher and damages or stops on what it
 * touches. SetLauncher copies damage, knockback, owner, lifetime, range, speed and layer from the
 * launcher. Launch then resets age and distance and marks the projectile live. With a positive
 * speed, FixedUpdate moves it until the travelled distance reaches the range; otherwise Update
 * ages it until the lifetime ends. Trigger contacts are checked against blockers, then against the
 * launcher's own objects, and other grid objects go to Hit, which deals damage and may call Die
 * before the object returns to the pool.
 */
using UnityEngine;

[RequireComponent(typeof(Collider), typeof(Rigidbody))]
public class Projectile : GridObject, IPoolable, IUsesAudioResource
{
    [Header("Projectile (VFX)")]
    public VFXObject HitVFX;
    public VFXObject DeathVFX;
    public Transform VFXPositioner;

    [Header("Projectile (Audio)")]
    public GridObjectSoundEffect HitSFX;
    /// <summary>
    /// When true, HitSFX plays in Die instead of in Hit, so it sounds once at the end even if
    /// nothing was hit.
    /// </summary>
    public bool AlwaysPlayHitSFXOnDeath;

    public AnimationClip waneClip;
    public AnimationClip breakClip;

    private ProjectileLauncher _launcher;
    private GridObject _owner;
    protected float _age;
    protected float _distance;

    [Header("Projectile (Attack)")]
    [Tooltip("If this projectile collides with a grid object (like a monster/player) should it die?")]
    public bool dieOnEnityHit = true;
    [Tooltip("If this projectile collides with a wall, pillar, or other solid object, should it die?")]
    public bool dieOnObstacleHit = true;
    [Tooltip("Is the projectile stopped by ProjectileBlcokers?")]
    public bool dieOnProjectileBlocker = true;

    /// <summary>
    /// Fallback values used until SetLauncher copies the launcher's tiered values.
    /// </summary>
    protected float _lifetime = 0.5f;
    protected float _range = 2.0f;
    protected float _speed = 5f;
    
    [ReadOnly]
    [SerializeField]
    protected bool _dead = true;
    
    public ProjectileLauncher launcher
    {
        get { return _launcher; }
    }

    public Rigidbody rigidbody { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        rigidbody = GetComponent<Rigidbody>();
        // Continuous detection keeps a fast body from skipping past thin colliders between physics
        // steps.
        rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
    }

    protected virtual void Update()//game update
    {
        if (_dead) { return; }

        // Only projectiles with speed zero or below age out by lifetime; moving ones end by range
        // in FixedUpdate instead.
        if (_speed > 0) { return; }
        
        UpdateAge();
    }

    protected virtual void FixedUpdate()//physics update
    {
        if (_dead) { return; }

        if (_speed <= 0) { return; }

        UpdatePosition();
    }

    protected virtual void UpdateAge()
    {
        _age += Time.deltaTime;
        if (_age >= _lifetime)
        {
            Die(true);
            return;
        }
    }

    protected virtual void UpdatePosition()
    {
        // Example: speed 5 with a fixed step of 0.02 moves 0.1 per step, so a range of 2 is
        // reached after 20 steps, 0.4 seconds.
        float delta = Time.fixedDeltaTime * _speed;
        rigidbody.MovePosition(rigidbody.position + (transform.forward * delta));
        // The cell is recomputed every step so Hit, Die and the sounds use where the projectile is
        // now.
        gridPos = GetGridPosFromPosition();
        _distance += delta;
        
        if (_distance >= _range)
        {
            Die(true);
            return;
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // A blocker ends handling of this contact even when it does not kill the projectile, for
        // example after reflecting it.
        if (dieOnProjectileBlocker)
        {
            ProjectileBlocker blocker = other.GetComponent<ProjectileBlocker>();
            if (blocker && blocker.enabled)
            {
                bool shouldDie = blocker.BlockProjectile(this);
                if (shouldDie)
                {
                    Die(true);
                }
                return;
            }
        }

        if (launcher)
        {
            ProjectileLauncher otherLauncher = other.GetComponent<ProjectileLauncher>();
            // Skips the launcher that fired it and the launcher's parent, so a projectile does not
            // hit its shooter as it spawns; after Reflect clears the launcher this check no longer
            // runs.
            if (otherLauncher == launcher || other.gameObject == launcher.transform.parent.gameObject)
            {
                return;
            }
        }

        GridObject gridObject = other.GetComponent<GridObject>();
        // Pickups are never hit.
        if (gridObject != null && gridObject.GetComponent<Pickup>() == null)
        {
            // Grid objects with no health and a trigger collider are passed through, except other
            // projectiles, which are hit.
            if (!gridObject.health && gridObject.collider.isTrigger)//in this case it is no need to Hit since it would be the same
            {
                if (gridObject is Projectile)
                {
                    Hit(gridObject);
                }
                else
                {
                    return;
                }
                
            }
            else if (_owner != gridObject)
            {
                // The owner, taken from the launcher or set by Reflect, is never hit.
                Hit(gridObject);
            }
        }
    }

    public void SetLauncher(ProjectileLauncher launcher)
    {
        _launcher = launcher;


        // With null only the launcher reference is cleared; owner, lifetime, range and speed keep
        // their last values until another launcher is set.
        if (launcher == null) { return; }
        
        if (attack)
        {
            attack.SetCanAttackBlockerHealth(launcher.CanAttackBlockerHealth);
            attack.SetDamage(launcher.damage);
            attack.SetKnockback(launcher.Knockback);
        }
        
        _owner = _launcher.owner;
        _lifetime = launcher.ProjectileLifetime;
        _range = launcher.ProjectileRange;
        _speed = launcher.ProjectileSpeed;
        
        // The projectile takes the launcher's layer.
        MitabexHelper.SetLayerRecursively(this, launcher.gameObject.layer);

    }

    public virtual void Launch() 
    {
        facingDirection = (transform.forward.normalized).ToIntVector2XZ();
        _dead = false;
        _age = 0f;
        _distance = 0f;

        // Without a wane clip no wane animation is scheduled.
        if (waneClip == null) { return; }

        CancelInvoke();
        if (animator && _speed > 0 && waneClip)
        {
            // Times the wane so it ends as range is reached. Example: range 2 at speed 5 flies 0.4
            // s, and a 0.25 s clip is triggered after 0.15 s. A clip longer than the flight is
            // clamped to start at once.
            Invoke("AnimateWane", Mathf.Max(0f, (_range / _speed) - waneClip.length));
        }
    }

    public void Hit(GridObject victim)
    {
        if (victim == null)
        {
            Debug.LogWarning("Projectile hit null victim??");
            return;
        }
        SpawnHitVFX();

        if (HitSFX.HasClip == true && AlwaysPlayHitSFXOnDeath == false)
        {
            SoundEffectManager.Instance.PlayEffect(HitSFX, gridPos.y, -1);
        }

        Health health = victim.health;
        if (health != null)
        {
            // Damage is dealt only when the attack accepts this health; a blocker health it cannot
            // attack stops the projectile if dieOnObstacleHit is set.
            if (attack && health.CanBeAttackedBy(attack))
            {
                attack.DoDamage(health);
            }
            else if (health is BlockerHealth && dieOnObstacleHit)
            {
                // Moves the projectile to the victim's cell so Die and its sound use that
                // position.
                gridPos = victim.gridPos;
                Die(false);
            }

            // Skipped when the blocker branch has already called Die, so one hit dies once.
            if (dieOnEnityHit && !_dead)
            {
                gridPos = victim.gridPos;
                Die(false);
            }
        }
        else if (dieOnObstacleHit)
        {
            // A grid object with no health counts as an obstacle.
            gridPos = victim.gridPos;
            Die(false);
        }
    }

    public virtual void Die(bool spawnDeathVFX)
    {
        _dead = true;

        if (spawnDeathVFX)
        {
            SpawnDeathVFX();
        }

        if (HitSFX.HasClip == true && AlwaysPlayHitSFXOnDeath == true)
        {
            SoundEffectManager.Instance.PlayEffect(HitSFX, gridPos.y, -1);
        }

        SpawnOnEvent spawnOnEvent = GetComponent<SpawnOnEvent>();
        if (spawnOnEvent != null)
        {
            if (spawnOnEvent.spawnOnEvent == SpawnOnEvent.SpawnEvent.Death)
            {
                spawnOnEvent.Spawn();
            }
            else if (spawnOnEvent.spawnOnEvent == SpawnOnEvent.SpawnEvent.ProjectileDiedWithoutHittingAnything && spawnDeathVFX)
            {
                // In this class, Die gets true only from the age, range and blocker paths, so this
                // spawn marks a projectile that ended without hitting anything. The cell is
                // clamped into the room, so in a 6-wide room x = -1 becomes 0 and x = 6 becomes 5.
                IntVector2 spawnPos = gridPos;
                spawnPos.x = Mathf.Clamp(spawnPos.x, 0, room.dimensions.x - 1);
                spawnPos.y = Mathf.Clamp(spawnPos.y, 0, room.dimensions.y - 1);
                spawnOnEvent.Spawn(spawnPos);
            }
        }

        Destruct();
    }

    public virtual void Reflect(GridObject reflector = null)
    {
        // Turns around in place, and resetting age and distance gives it a full range again.
        // Clearing the launcher lets it hit its former shooter, while the reflector becomes the
        // owner it ignores.
        transform.Rotate(0f, 180f, 0f);
        _age = 0f;
        _distance = 0f;
        _launcher = null;
        _owner = reflector;
        CancelInvoke();
        if (animator && _speed > 0 && waneClip)
        {
            animator.SetTrigger("pool");
            Invoke("AnimateWane", (_range / _speed) - waneClip.length);
        }
    }
    
    private void SpawnDeathVFX()
    {
		if (DeathVFX != null)
        {
			// VFXPositioner, when set, overrides where death effects appear.
			Transform vfxPosTransform = transform;

			if (VFXPositioner != null)
			{
				vfxPosTransform = VFXPositioner;
			}

			VFXObject deathVfx = ResourcesManager.InstantiatePoolable<VFXObject>(DeathVFX).SetPosition(vfxPosTransform, false);
			deathVfx.SetLayerTemporarily(gameObject.layer);
        }
    }

    private void SpawnHitVFX()
    {
        if (HitVFX)
        {
			Transform vfxPosTransform = transform;

			if (VFXPositioner != null)
			{
				vfxPosTransform = VFXPositioner;
			}

			VFXObject hitVfx = ResourcesManager.InstantiatePoolable<VFXObject>(HitVFX).SetPosition(vfxPosTransform, false);
            hitVfx.SetLayerTemporarily(gameObject.layer);
        }
    }

    protected void Destruct()
    {
        BecomePoolableAndDisableComponents();
    }

    private void AnimateWane()
    {
        if (animator.isInitialized)
        {
            animator.SetTrigger("wane");
        }
    }

    private void AnimateBreak()
    {
    }

    public override void BecomePoolableAndDisableComponents()
    {
        // Pending wane invokes are cancelled and the animator is sent the pool trigger only once
        // the object has started.
        if (started)
        {
            CancelInvoke();
            if (animator)
            {
                animator.SetTrigger("pool");
            }
        }
        base.BecomePoolableAndDisableComponents();
        // After base pooling the projectile is marked dead and its collider is turned off, so no
        // trigger fires while it waits in the pool.
        _dead = true;
        collider.enabled = false;
        SetLauncher(null);
    }

    /// <summary>
    /// Coming back from the pool, the projectile is live again under ProjectileHolder; Launch still
    /// resets facing and schedules the wane.
    /// </summary>
    public override void BecomeActiveFromPool()
    {
        base.BecomeActiveFromPool();
        _age = 0f;
        _distance = 0f;
        _dead = false;
        transform.parent = ProjectileHolder.Instance.transform;
        collider.enabled = true;
    }

    /// <summary>
    /// Returns true when there is no hit sound, otherwise the result of loading it.
    /// </summary>
    public bool LoadData()
    {
        bool ret = true;

        if (HitSFX != null)
        {
            ret = HitSFX.LoadData();
        }

        return ret;
    }
}
