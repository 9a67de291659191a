/*
 * Activates the listed blockers while the power is readied, and deactivates them on execute or
 * interrupt. A projectile blocked by one of them interrupts all of the player's powers, which in
 * turn hides the blockers through Interrupt.
 */
using UnityEngine;

public class EnableProjectileBlockersPower : PlayerPower
{
	public ProjectileBlocker[] ProjectileBlockers;

	private void Start()
	{
		foreach( var blocker in ProjectileBlockers )
		{
			blocker.gameObject.SetActive( false );
		}
	}

	public override void Ready()
	{
		foreach( var blocker in ProjectileBlockers )
		{
			blocker.gameObject.SetActive( true );
			blocker.onBlockProjectile += OnBlockProjectile;
		}
	}

	public override void Execute()
	{
		foreach( var blocker in ProjectileBlockers )
		{
			blocker.gameObject.SetActive( false );
			blocker.onBlockProjectile -= OnBlockProjectile;
		}
	}

	public override void Interrupt()
	{
		Execute();
	}

	private void OnBlockProjectile( Projectile projectile )
	{
		GetComponentInParent<Player>().InterruptPowers();
	}
}
