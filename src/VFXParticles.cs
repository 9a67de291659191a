/*
 * Pooled effect driven by the first ParticleSystem found among its children. Each reactivation
 * cancels pending invokes and restarts the system. If duration is positive, it also schedules its
 * own return to the pool after that many seconds. Returning to the pool stops the system and
 * cancels invokes, so a stale scheduled return cannot fire during a later reuse.
 */
using UnityEngine;

public class VFXParticles : VFXObject, IPoolable {

    [TooltipAttribute("set to 0 or less to disable auto-destruct.")]
    [SerializeField]
    [HeaderAttribute("VFX Particles settings")]
    private float duration = 1;

    public ParticleSystem particleSystem
    {
        get;
        private set;
    }

    public override void BecomePoolableAndDisableComponents()
    {
        base.BecomePoolableAndDisableComponents();

        if(particleSystem != null)
        {
            particleSystem.Stop();
        }

        CancelInvoke();
    }

    public override void BecomeActiveFromPool()
    {
        base.BecomeActiveFromPool();

        CancelInvoke();

        // The lookup is cached once found; if no child has a ParticleSystem, it repeats on every
        // reuse and logs a message each time.
        if (particleSystem == null)
        {
            particleSystem = GetComponentInChildren<ParticleSystem>();
        }

        if(particleSystem != null)
        {
            // The system's object is switched off and on before Play, so each reuse starts from a
            // freshly enabled object.
            particleSystem.gameObject.SetActive(false);
            particleSystem.gameObject.SetActive(true);
            particleSystem.Play();
        }
        else
        {
            Debug.Log("VFXParticles missing Particle System! " + this, this);
        }

        // A duration of 0 or less schedules nothing, so the effect stays active until something
        // else returns it, such as InvokeBecomePoolable.
        if(duration > 0)
        {
            Invoke("BecomePoolableAndDisableComponents", duration);
        }
    }

    public override void InvokeBecomePoolable(float delay)
    {
        // Stopping first ends emission, which lets particles already emitted play out during the
        // delay before the pool return runs.
        if (particleSystem != null)
        {
            particleSystem.Stop();
        }
        Invoke("BecomePoolableAndDisableComponents", delay);
    }

    public ParticleSystem GetParticleSystem()
    {
        return particleSystem;
    }

    public void SetParticleColor(Color c)
    {
        if (particleSystem != null)
        {
            // Sets the start color, which affects particles emitted from now on; nothing happens
            // if no system was found.
            particleSystem.startColor = c;
        }
    }
}
