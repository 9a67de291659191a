/*
 * Cloaks the player on spawn and on each room entry, and uncloaks on attacking, being hurt or
 * dying. With a positive tiered CloakTime, the cloak lasts that many seconds after the player's
 * next move ends; otherwise it stays until one of those events.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( Attack ), typeof( Health ) )]
public class SneakyEntryAbility : CloakAbilityBase
{
	[SerializeField, Tooltip( "The amount of time the GridObject can be cloaked. If equal to zero or less, give the stealth no time limit." )]
	private TieredFloat _cloakTime = new TieredFloat( -1 );
	public float CloakTime
	{
		get { return _cloakTime.GetValueAtTier( GetTier() ); }
	}

	private Attack _attack;
	private Health _health;
	private bool _playerMoved;

	private void Start()
	{	
		base.Start();
		_player.attack.OnAttackFinished += OnAttackFinished;
		_player.health.OnHurt += OnPlayerHurt;
		_player.health.OnDeath += OnDeath;
		_player.movement.onMovementEnd += OnPlayerMoved;
		_player.OnEnterRoom += OnPlayerEnterRoom;
		_player.OnSpawned += OnPlayerSpawned;
	}

	private void OnAttackFinished( Attack attack )
	{
		SetPlayerCloaked( false );
	}

	private void OnPlayerHurt()
	{
		SetPlayerCloaked( false );
	}

	private void OnDeath( Health health, GridObject attacker )
	{
		SetPlayerCloaked( false );
	}

	private void OnPlayerMoved( Movement movement, IntVector2 startPos, IntVector2 endPos )
	{
		_playerMoved = true;
	}

	private void OnPlayerSpawned()
	{
		BeginSneakyEntry();
	}

	private void OnPlayerEnterRoom( Room room )
	{
		BeginSneakyEntry();
	}

	private void BeginSneakyEntry()
	{
		// Stopping coroutines first makes a new entry restart the timer instead of running two at
		// once.
		StopAllCoroutines();
		_playerMoved = false;
		if( CloakTime <= 0 )
			SetPlayerCloaked( true );
		else
			StartCoroutine( TimedCloakRoutine( CloakTime ) );
	}

	private IEnumerator TimedCloakRoutine( float duration )
	{
		SetPlayerCloaked( true );
		// The countdown starts only after a move ends; for example, a CloakTime of 3 uncloaks the
		// player 3 seconds after that move.
		while( !_playerMoved )
			yield return null;
		yield return new WaitForSeconds( duration );
		SetPlayerCloaked( false );
	}
}
