/*
 * Pooled effect for a list of particle systems set in the Inspector. Reactivation cancels pending
 * invokes, plays every system and schedules the return to the pool after duration seconds; that
 * return stops each system.
 */
using UnityEngine;

public class VFXParticlesGroup : VFXObject, IPoolable
{
	[Header("Particle Systems")]
	public ParticleSystem[] ParticleSystems;

	[SerializeField]
	private float duration = 1;
	
	//* IPoolable Implementation
	public override void BecomePoolableAndDisableComponents()
	{
		base.BecomePoolableAndDisableComponents();

		foreach(ParticleSystem p in ParticleSystems)
		{
			p.Stop();
		}

		CancelInvoke();
	}
	
	public override void BecomeActiveFromPool()
	{
		base.BecomeActiveFromPool();		

		CancelInvoke();
		
		foreach(ParticleSystem p in ParticleSystems)
		{
			p.Play();
		}

		Invoke("BecomePoolableAndDisableComponents", duration);
	}
}
