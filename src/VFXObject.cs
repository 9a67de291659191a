/*
 * Base class for pooled visual effects. On Awake and on each reactivation it parents a parentless
 * object under ProjectileHolder.Instance. It can switch its layer for a while and restore that
 * layer when returned to the pool. InvokeBecomePoolable schedules that return through Unity's
 * Invoke.
 */
using UnityEngine;

public class VFXObject : PoolableObject, IPoolable {

    /// <summary>
    /// Holds the layer from before the first SetLayerTemporarily call and stays null until that
    /// call.
    /// </summary>
    protected int? _previousLayer;

    protected override void Awake()
    {
        base.Awake();

        if(transform.parent == null)
        {
            transform.parent = ProjectileHolder.Instance.transform;
        }
    }
    //* IPoolable Implementation
    public override void BecomeActiveFromPool()
    {
        base.BecomeActiveFromPool();

        if(transform.parent == null)
        {
            transform.parent = ProjectileHolder.Instance.transform;
        }
    }

    public override void BecomePoolableAndDisableComponents()
    {
        base.BecomePoolableAndDisableComponents();

        if(_previousLayer.HasValue)
        {
            MitabexHelper.SetLayerRecursively(this, _previousLayer.Value);
        }
    }

    public void SetLayerTemporarily(int layer)
    {
        // Only the first call records the layer; for example, going from layer 0 to 5 and then to
        // 8 still stores 0, which is the layer restored on return to the pool.
        if(!_previousLayer.HasValue)
        {
            _previousLayer = gameObject.layer;
        }

        if(layer != gameObject.layer)
        {
            MitabexHelper.SetLayerRecursively(this, layer);
        }
    }

    public virtual void InvokeBecomePoolable(float delay)
    {
        // Invoke finds the method by this string and calls it after delay seconds, so the string
        // must match the method name exactly.
        Invoke("BecomePoolableAndDisableComponents", delay);
    }
}
