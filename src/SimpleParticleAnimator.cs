/*
 * Drives a particle system's emission rate from a field. Update copies emissionRate into the
 * emission's constant maximum whenever they differ, so EmitParticles and ClearParticles only set
 * the field, and the change applies in that Update. EmitParticleCount restarts the system and
 * emits a burst at once. The pooling hooks stop and clear the particles on release and play them
 * on reuse.
 */
using UnityEngine;

public class SimpleParticleAnimator : MonoBehaviour, IPoolableComponent 
{
	public ParticleSystem particles;
	public ParticleSystem[] particlesToClear;
	public float defaultEmissionRate;
	public float emissionRate;

	void Start () 
	{
		
	}

	// Update is called once per frame
	void Update () 
	{
		// EmissionModule and MinMaxCurve are structs, so the curve is copied, edited and then
		// assigned back through the module.
		ParticleSystem.EmissionModule em = particles.emission;
		if (em.rate.constantMax != emissionRate)
		{
			ParticleSystem.MinMaxCurve rate = em.rate;
			rate.constantMax = emissionRate;
			em.rate = rate;
		}
	}

	// ==============================================
	// ---------------- Useful Helpers --------------
	// ==============================================
	public void EmitParticles()
	{
		if (particles)
		{
			emissionRate = defaultEmissionRate;
		}
	}

	public void EmitParticleCount(int count)
	{
		particles.Stop();
		particles.Play();
		particles.Emit(count);
	}

	public void ClearParticles()
	{
		if (particles)
		{
			emissionRate = 0;
		}
	}

	public void ClearAllParticles()
	{
	}

	#region IPoolableComponent implementation
	public void BecomePoolableAndDisable ()
	{
		particles.Stop();
		particles.Clear();
	}

	public void BecomeActiveFromPool ()
	{
		particles.Play();
	}
	#endregion
}
