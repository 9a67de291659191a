using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A pitfall attack is a pit tile that either plays a fall animation when triggered or, while perilous, damages everyone in its triggers.
/// You can make pitfalls perilous or safe.
/// After falling, the pitfall respawns after TimeUntilRespawn seconds.
/// </summary>
public class PitfallAttack : Attack {
    /// <summary>
    /// Seconds between a fall starting and the respawn trigger; each BeginFall call schedules its
    /// own respawn.
    /// </summary>
    public float TimeUntilRespawn = 5f;
    public bool IsPerilous { get; private set; }
    /// <summary>
    /// Damages whoever is in the triggers right now, without any fall; with no triggers it does
    /// nothing.
    /// </summary>
    public override void DoAttack(bool triggerAttackState = true) {
    	// you dont need to fall to damage
    	if (attackTriggers.Count > 0) {
    		foreach (AttackTrigger attackTrigger in attackTriggers) {
		    	HashSet<Health> victimsNow = attackTrigger.GetVictimsNow();
		    	foreach (Health victim in victimsNow) {
					victim.DamageHealth(this, damage, Knockback, false);
		    	}
		    }
		}
    }

    IEnumerator AnimateFallingGridObject(GridObject gridObject) {
        yield break;
    }

    public void BeginFall() {
        animator.SetTrigger("fall");
        Invoke("Respawn", TimeUntilRespawn);
    }

    /// <summary>
    /// Skips the trigger when the animator is not initialized, such as a disabled object.
    /// </summary>
    void Respawn() {
        if (animator.isInitialized) {
    	    animator.SetTrigger("respawn");
        }
    }

    // disables safety mode
    public void PitfallBecomePerilous() {
    	IsPerilous = true;
    	// Hits anyone already standing in the pit at the moment it turns perilous, not only later
    	// arrivals.
    	DoAttack(true);
    }

	// enables safe mode
    public void PitfallBecomeSafe() {
    	IsPerilous = false;
    }

    public override void BecomeActiveFromPool() {
        base.BecomeActiveFromPool();
        PitfallBecomeSafe();
        // Drops any respawn still scheduled from the previous use, so a reused pit does not
        // respawn by itself.
        CancelInvoke();
        animator.SetTrigger("pool");
    }

    public override void BecomePoolableAndDisable() {
        base.BecomePoolableAndDisable();
        // Stops a pending respawn from firing on a pooled, disabled pit.
        CancelInvoke();
    }
}
