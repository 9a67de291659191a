/*
 * Cloaks the player when hurt while still detectable, and uncloaks on a hurt while already
 * undetectable, after finishing an attack, or on entering a room.
 */
using UnityEngine;

[RequireComponent( typeof( Attack ), typeof( Health ) )]
public class SneakWhenHurtAbility : CloakAbilityBase
{
	private Attack _attack;
	private Health _health;

	private void Start()
	{	
		base.Start();
		_attack = GetComponent<Attack>();
		_health = GetComponent<Health>();
		_attack.OnAttackFinished += OnAttackFinished;
		_health.OnHurt += OnPlayerHurt;
		_player.OnEnterRoom += OnPlayerEnterRoom;
	}

	private void OnAttackFinished( Attack attack )
	{
		SetPlayerCloaked( false );
	}

	private void OnPlayerHurt()
	{
		if( _player.Detectable )
			SetPlayerCloaked( true );
		else
			SetPlayerCloaked( false );
	}

	private void OnPlayerEnterRoom( Room room )
	{
		SetPlayerCloaked( false );
	}
}
