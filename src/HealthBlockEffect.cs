/*
 * Restarts this object's particle system whenever the assigned Health raises OnBlockedAttack, and
 * listens only while the component is enabled.
 */
using UnityEngine;

public class HealthBlockEffect : MonoBehaviour
{
    public Health Health;
    public ParticleSystem ParticleSystem { get; private set; }
    private void Start( )
    {
        this.ParticleSystem = this.GetComponent<ParticleSystem>( );
    }
    private void OnEnable( )
    {
        this.Health.OnBlockedAttack += this.OnBlockedAttack;
    }
    private void OnDisable( )
    {
        this.Health.OnBlockedAttack -= this.OnBlockedAttack;
    }
    private void OnBlockedAttack( Health health, GridObject attacker, IntVector2 attackDir )
    {
        // Stopping first makes each blocked attack replay the effect from its start, even if the
        // last burst is still playing.
        this.ParticleSystem.Stop( );
        this.ParticleSystem.Play( );
    }
}
