/*
 * Pooled effect that plays its Animation when taken from the pool. After the set duration, it uses
 * Invoke to put itself back into the pooled, disabled state.
 */
using UnityEngine;

[RequireComponent( typeof( Animation ) )]
public class VFXAnimation : VFXObject, IPoolable
{
  [SerializeField] private float duration = 1.0f;

  public Animation animation { get; private set; }

  public override void BecomePoolableAndDisableComponents()
  {
    base.BecomePoolableAndDisableComponents();
    if ( animation != null )
      animation.Stop();
  }

  public override void BecomeActiveFromPool()
  {
    base.BecomeActiveFromPool();
    if ( !animation )
      animation = GetComponent<Animation>();
    animation.Play();
    // Invoke calls the method by name, so renaming BecomePoolableAndDisableComponents would
    // silently stop the return to the pool.
    Invoke( "BecomePoolableAndDisableComponents", duration );
  }
}
