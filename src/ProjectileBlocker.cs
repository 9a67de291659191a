/*
 * Decides what happens to a projectile that touches this object. Projectile's trigger handler
 * calls BlockProjectile, which restarts the effect and raises onBlockProjectile. It also reports a
 * quest event when the parent is a non-dummy player. It then either reflects the projectile and
 * returns false, or returns the tiered destroy setting as whether the projectile should die.
 */
using UnityEngine;

public class ProjectileBlocker : TieredComponent
{
    public ParticleSystem FX;
    private GridObject gridObject;

    [SerializeField]
    private TieredBool _destroyProjectiles = new TieredBool(true);
    [SerializeField]
    private TieredBool _reflectProjectiles = new TieredBool(false);

    public bool DestroyProjectiles
    {
        get
        {
            return _destroyProjectiles.GetValueAtTier(GetTier());
        }
    }

    public bool ReflectProjectiles
    {
        get
        {
            return _reflectProjectiles.GetValueAtTier(GetTier());
        }
    }

    public delegate void OnBlockProjectileHandler(Projectile projectile);

    public event OnBlockProjectileHandler onBlockProjectile;
    
    private void Awake()
    {
        // May be null; then the player check is skipped and a reflected projectile gets no owner.
        gridObject = GetComponentInParent<GridObject>();
    }

    private void Start()
    {

    }

    public bool BlockProjectile(Projectile projectile)
    {
        PlayFX();

        if (onBlockProjectile != null)
        {
            onBlockProjectile(projectile);
        }

        if (gridObject != null && gridObject.type == GridObjectType.Player && !((Player)gridObject).isDummy)
        {
            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.SpecialRoleResistAttack, gridObject, 1));
        }

        // Reflection takes priority over DestroyProjectiles, and a reflected projectile never dies
        // here.
        if (ReflectProjectiles)
        {
            projectile.Reflect(gridObject);
            return false;
        }
        else
        {
            return DestroyProjectiles;
        }
    }

    private void PlayFX()
    {
        if (FX)
        {
            // Stopping first restarts an effect that is still playing.
            FX.Stop();
            FX.Play();
        }
    }
}
