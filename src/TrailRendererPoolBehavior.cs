/*
 * Resets a pooled trail when its object is reused. Setting TrailRenderer.time to zero for one
 * frame drops the trail points left from the object's last position, then the time set in the
 * inspector is restored.
 */
using System.Collections;
using UnityEngine;

[RequireComponent( typeof( TrailRenderer ) )]
public class TrailRendererPoolBehavior : MonoBehaviour, IPoolableComponent
{
  private float defaultTrailTime;

  public TrailRenderer trailRenderer { get; private set; }

  private void Awake()
  {
    if ( !trailRenderer )
      trailRenderer = GetComponent<TrailRenderer>();
    defaultTrailTime = trailRenderer.time;
  }

  private IEnumerator ResetTrail()
  {
    trailRenderer.time = 0.0f;
    yield return 0;
    trailRenderer.time = defaultTrailTime;
  }

  public void BecomePoolableAndDisable() { }

  public void BecomeActiveFromPool()
  {
    // Stops any reset still pending from an earlier activation, so two of them can't overlap and
    // restore the time out of order.
    StopAllCoroutines();
    StartCoroutine( ResetTrail() );
  }
}
