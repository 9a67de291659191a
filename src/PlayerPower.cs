/*
 * Base class for player powers: while enabled, it hooks Ready, Execute and Interrupt to the parent
 * Player's power events, and subclasses override the empty defaults.
 */
using UnityEngine;

public class PlayerPower : TieredComponent
{
	protected Player _player;

	protected virtual void OnEnable()
	{
		// The looked-up player is cached, so later enables reuse it.
		if( !_player )
			_player = GetComponentInParent<Player>();
		_player.OnExecutePower += Execute;
		_player.OnInterruptPower += Interrupt;
		_player.OnReadyPower += Ready;
	}

	protected virtual void OnDisable()
	{
		if( !_player )
			_player = GetComponentInParent<Player>();
		_player.OnExecutePower -= Execute;
		_player.OnInterruptPower -= Interrupt;
		_player.OnReadyPower -= Ready;
	}

	public virtual void Ready()
	{
		
	}

	public virtual void Execute()
	{
		
	}

	public virtual void Interrupt()
	{
		
	}
}
