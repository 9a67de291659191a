/*
 * Shows the listed objects while the power is readied, and hides them at start and when the power
 * executes.
 */
using UnityEngine;

public class EnableObjectsPower : PlayerPower
{
	public GameObject[] ShieldObjects;
	
	// Called on first enable hooray
	void Start()
	{
		foreach( var shieldObj in ShieldObjects )
			shieldObj.SetActive( false );
	}

	public override void Ready()
	{
		foreach( var shieldObj in ShieldObjects )
			shieldObj.SetActive( true );
	}

	public override void Execute()
	{
		foreach( var shieldObj in ShieldObjects )
			shieldObj.SetActive( false );
	}
}
