/*
 * Makes the Health invincible from the chosen sides while the power is readied, and clears those
 * sides on execute or interrupt. Any blocked attack while the power is enabled interrupts the
 * player's powers, which ends the shield through Interrupt.
 */
using UnityEngine;

public class ShieldPower : PlayerPower
{
	public Health Health;

	public bool BlockMeleeFront = false;
	public bool BlockMeleeRight = false;
	public bool BlockMeleeLeft = false;
	public bool BlockMeleeBack = false;

	// Called on first enable hooray
	void Start()
	{}

	protected override void OnEnable()
	{
		base.OnEnable();
		Health.OnBlockedAttack += OnBlockedAttack;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Health.OnBlockedAttack -= OnBlockedAttack;
	}

	public override void Ready()
	{
		// Only flagged sides are touched, so sides set elsewhere keep their value.
		if( BlockMeleeFront )
			Health.InvincibleFromFront = true;
		if( BlockMeleeRight )
			Health.InvincibleFromRight = true;
		if( BlockMeleeLeft )
			Health.InvincibleFromLeft = true;
		if( BlockMeleeBack )
			Health.InvincibleFromBack = true;
	}

	public override void Execute()
	{
		if( BlockMeleeFront )
			Health.InvincibleFromFront = false;
		if( BlockMeleeRight )
			Health.InvincibleFromRight = false;
		if( BlockMeleeLeft )
			Health.InvincibleFromLeft = false;
		if( BlockMeleeBack )
			Health.InvincibleFromBack = false;
	}

	public override void Interrupt()
	{
		Execute();
	}

	private void OnBlockedAttack( Health health, GridObject attacker, IntVector2 attackDir )
	{
		// The Player is looked up on the Health's object, not on this one.
		Health.GetComponent<Player>().InterruptPowers();
	}
}
