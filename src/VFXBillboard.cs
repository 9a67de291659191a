/*
 * Pooled billboard that faces the camera angle read when it is activated, and reapplies that
 * rotation every frame until it goes back to the pool.
 */
using UnityEngine;

public class VFXBillboard : MonoBehaviour, IPoolableComponent
{
  public Renderer R;
  public int Queue = 1000;
  private Quaternion cameraDir;

  private void Update()
  {
    if ( !this.enabled )
      return;
    this.transform.rotation = this.cameraDir;
  }

  public void BecomePoolableAndDisable()
  {
    this.enabled = false;
  }

  public void BecomeActiveFromPool()
  {
    this.enabled = true;
    // The facing is read only once per activation, so a later change to CameraAngle.FaceDirection
    // takes effect only on the next reuse.
    this.cameraDir = Quaternion.Euler( CameraAngle.FaceDirection );
    this.transform.rotation = this.cameraDir;
    if ( !this.R )
      return;
    this.R.material.renderQueue = this.Queue;
  }
}
