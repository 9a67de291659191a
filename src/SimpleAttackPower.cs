/*
 * Performs an attack on execute, finding the Attack on this object when none is assigned; readying
 * does nothing.
 */
using UnityEngine;

public class SimpleAttackPower : PlayerPower
{
	public Attack Attack;

	public override void Ready()
	{
	}

	public override void Execute()
	{
		if( !Attack )
			Attack = GetComponent<Attack>(); // Be lazy today.
		if( !Attack )
			Debug.LogError( "Missing reference to Attack component.", this );
		Attack.DoAttack( false );
	}
}
