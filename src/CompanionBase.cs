/*
 * Base for companions that follow a Player: SpawnAtOwner stores the owner and places the companion
 * at the owner's position plus _followOffset. Returning to the pool clears the owner, so the duck
 * and parrot Update methods, which return early without an owner, stop acting.
 */
using UnityEngine;

public class CompanionBase : GridObject, IPoolable
{
    [SerializeField]
    [Header("Companion base settings")]
    protected Vector3 _followOffset;

    [SerializeField]
    [Tooltip("The default constant speed of the companion when following.")]
    protected float _flySpeed;

    [SerializeField]
    [Tooltip("The lerp amount when the companion is very close to follow position.")]
    protected float _lerpSpeed;

    protected Player _owner { get; private set; }

    public virtual void SpawnAtOwner(Player player)
    {
        _owner = player;
        transform.position = _owner.transform.position + _followOffset;
    }

    public virtual void RemoveOwner()
    {
        if (_owner)
        {
            _owner = null;
        }
    }

    public override void BecomePoolableAndDisableComponents()
    {
        base.BecomePoolableAndDisableComponents();
        // Runs after the base pooling step, so the owner is dropped last.
        RemoveOwner();
    }

    public override void BecomeActiveFromPool()
    {
        base.BecomeActiveFromPool();
    }
}
