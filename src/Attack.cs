/*
 * Runs one melee or projectile attack for a grid unit and tracks whether it is in progress and
 * cooling down. TryAttack looks at the tile the unit faces and either plays a fail animation, when
 * an attack could only hit blocking invulnerable objects or the room edge, or calls DoAttack,
 * which sets InProgress. InProgress stays set until AttackFinished, a hurt or death interrupt, or
 * pool reactivation clears it. DoDamageFromAnimation gathers victims from child AttackTriggers,
 * skips blocked hits and applies tiered damage plus buffs. Sibling Health and Movement components
 * reset the cooldown or cancel the attack through their events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent( typeof( GridObject ) )]
public class Attack : TieredComponent, IPoolableComponent, IUsesAudioResource
{
	public delegate void AttackFailedHandler( Attack attack );
	public event AttackFailedHandler OnAttackFailed;

	public delegate void AttackFinishedHandler( Attack attack );
	public event AttackFinishedHandler OnAttackFinished;

	public delegate void AttackStartedHandler( Attack attack );
	public event AttackStartedHandler OnAttackStarted;

	/// <summary>
	/// Raised by DoDamage after each DamageHealth call, with the Health that was hit.
	/// </summary>
	public delegate void DoDamageHandler( Health health );
	public event DoDamageHandler OnDoDamage;

	[Header( "Effects" )]
	public CustomDeathEffectType CustomDeathEffectType;
	public GridObjectSoundEffect StrikeSFX;
	public VFXObject StrikeVFX;

	[Header( "Base Attack" )]


	[SerializeField]
	protected bool _canAttackBlockerHealth;
	public bool ignoreInvicibility;

	/// <summary>
	/// Set in Awake from the child launcher count; when true, TryAttack never turns an attack into
	/// a failure.
	/// </summary>
	[SerializeField]
	[ReadOnly]
	private bool _hasLaunchers;

	/// <summary>
	/// Filled once in Awake from child AttackTriggers, so triggers added later are not used.
	/// </summary>
	[HideInInspector]
	public HashSet<AttackTrigger> attackTriggers = new HashSet<AttackTrigger>();

	/// <summary>
	/// Ticked every Update and reset when an attack finishes, movement ends, a knockback happens or
	/// the object returns from the pool.
	/// </summary>
	[SerializeField]
	protected Cooldown _cooldown = new Cooldown();

	[SerializeField]
	private TieredInt _damage = new TieredInt( 1 );

	[SerializeField]
	private TieredFloat _speedMultiplier = new TieredFloat( 1.0f );

	[SerializeField]
	private TieredBool _knockback = new TieredBool( false );

	private List<AttackBuff> _buffs = new List<AttackBuff>();
	private ProjectileLauncher[] _launchers = new ProjectileLauncher[0];

	//===Properties===

	public Animator animator { get; private set; }
	public GridObject gridObject { get; private set; }
	public AttackTimer attackTimer { get; private set; }

	public bool CanAttackBlockerHealth => _canAttackBlockerHealth;

	public Cooldown Cooldown => _cooldown;

	public int damage
	{
		get
		{
			int damage = _damage.GetValueAtTier( GetTier() );
			// Buffs are summed onto the tier value and the total is floored at zero: a tier value
			// of 3 with buffs of -2 and -4 gives -3, which returns 0.
			if( _buffs != null && _buffs.Count > 0 ) { damage += _buffs.Select( x => x.DamageBuff ).Aggregate( ( x, y ) => x + y ); }

			return Mathf.Max( 0, damage );
		}
	}

	public float SpeedMultiplier => _speedMultiplier.GetValueAtTier( GetTier() );

	public bool Knockback => _knockback.GetValueAtTier( GetTier() );

	public ProjectileLauncher[] Launchers => _launchers;

	public bool InProgress { get; private set; }

	/// <summary>
	/// Same condition that TryAttack checks first to return AttackResult.Cooldown.
	/// </summary>
	public bool CanAttack { get { return !InProgress && !Cooldown.InProgress; } }

	//===Monobehaviour===

	protected virtual void Awake()
	{
		animator = GetComponent<Animator>();
		attackTimer = GetComponent<AttackTimer>();
		gridObject = GetComponent<GridObject>();

		Health health = GetComponent<Health>();
		if( health != null )
		{
			health.OnDeath += OnDeath;
			// Being hurt only clears InProgress; it neither resets the cooldown nor raises
			// OnAttackFinished.
			health.OnHurt += OnInterrupt;
			health.OnKnockedBack += OnKnockedBack;
		}

		Movement movement = GetComponent<Movement>();

		if( movement != null )
		{
			movement.onMovementEnd += OnMovementEnded;
		}

		//cache our attack triggers
		AttackTrigger[] triggers = GetComponentsInChildren<AttackTrigger>();

		foreach( AttackTrigger trigger in triggers )
		{
			attackTriggers.Add( trigger );
		}

		_launchers = GetComponentsInChildren<ProjectileLauncher>();
		_hasLaunchers = _launchers.Length > 0;
	}

	//===Privates===

	private void Update()
	{
		Cooldown.Update();
	}

	//===Public Functions===

	public void SetCanAttackBlockerHealth( bool canAttackBlockerHealth )
	{
		_canAttackBlockerHealth = canAttackBlockerHealth;
	}

	public void SetDamage( int damage )
	{
		// Replaces the tiered value with a new TieredInt built from the single given value.
		_damage = new TieredInt( damage );
	}

	public void SetKnockback( bool knockback )
	{
		_knockback = new TieredBool( knockback );
	}

	public AttackResult TryAttack( bool checkForInvincibleTargets = true )
	{
		if( InProgress || Cooldown.InProgress ) { return AttackResult.Cooldown; }

		AttackResult attackResult = AttackResult.Failed;

		//if no launchers or attack timer and in front of an invincible obstacle or room edge, fake attack
		bool fakeAttack = false;
		if( gridObject && gridObject.room && checkForInvincibleTargets )
		{
			// Only the single tile directly in front of the unit is inspected.
			List<GridObject> victimsAtPos = gridObject.room.GetGridObjectsAtPos( gridObject.gridPos + gridObject.facingDirection, false );
			IEnumerable<GridObject> victimsThatBlock = victimsAtPos
				.Where( x => ( x.health == null || x.health.isInvincible ) && x.BlocksMovementFor( gridObject ) );

			// The attack is faked only when that tile is non-empty and every object on it blocks
			// movement and has no Health or is invincible; one vulnerable or non-blocking object
			// makes it real, and an empty tile fakes only at the room edge.
			bool hasInvincibleVictims = victimsAtPos.Count > 0 && victimsThatBlock.Count() == victimsAtPos.Count;
			fakeAttack = hasInvincibleVictims || gridObject.isFacingEdgeOfRoom;
		}

		// Launchers or an AttackTimer force a real attack. A failed attack leaves InProgress and
		// the attack cooldown untouched, so it can be retried at once.
		if( fakeAttack && !_hasLaunchers && !attackTimer ) { FailAttack(); attackResult = AttackResult.Failed; }
		else
		{
			DoAttack();
			attackResult = AttackResult.Success;
			// A successful attack also restarts the unit's movement cooldown.
			if( gridObject && gridObject.movement ) { gridObject.movement.Cooldown.Reset(); }
		}

		return attackResult;
	}

	public virtual void DoAttack( bool triggerAttackState = true )
	{
		// The speed multiplier goes to the animator before the trigger so the attack animation
		// plays at that speed.
		if( animator ) { MitabexHelper.TrySetFloat( animator, "attack speed", SpeedMultiplier ); }
		if( triggerAttackState && animator ) { animator.SetTrigger( "attack" ); }
		AttackStarted();
	}

	//===Protected Functions===

	protected virtual void FailAttack()
	{
		if( animator ) { animator.SetTrigger( "attack fail" ); }
		if( OnAttackFailed != null ) { OnAttackFailed( this ); }
	}

	protected void AttackStarted()
	{
		//* Trigger OnAttackStarted event
		if( OnAttackStarted != null ) { OnAttackStarted( this ); }

		// Set after the event, so OnAttackStarted handlers still see InProgress as false.
		InProgress = true;
	}

	public void AttackFinished()
	{
		// The cooldown restarts before listeners are told and before InProgress clears, so
		// handlers see the new cooldown already running.
		ResetCooldown();

		//* Trigger OnAttackFinished event
		if( OnAttackFinished != null ) { OnAttackFinished( this ); }

		InProgress = false;
	}

	//===Event Handlers===

	private void OnDeath( Health health, GridObject attacker ) { OnInterrupt(); }

	private void OnInterrupt()
	{
		InProgress = false;
	}

	private void OnMovementEnded( Movement movement, IntVector2 startPos, IntVector2 endPos ) { ResetCooldown(); }
	private void OnKnockedBack( Health health, GridObject other ) { ResetCooldown(); }

	//===Animation Events===

	public void TurnAttackTriggersOn() { }

	public virtual void DoDamageFromAnimation()
	{
		// Without a room, no victims are gathered and no damage is done.
		if( gridObject.room == null ) { return; }

		// flag boss attack on the player manager
		if( gridObject.type == GridObjectType.Boss ) { Singleton<PlayerManager>.Instance.BossAttack = true; }

		// loop through attack triggers
		if( attackTriggers.Count > 0 )
		{
			foreach( AttackTrigger attackTrigger in attackTriggers )
			{
				// Each trigger gets the current facing, which is then used for the block check.
				if( gridObject ) { attackTrigger.TrySetAttackDirection( gridObject.facingDirection ); }

				IntVector2 attackDirection = attackTrigger.AttackDirection;

				// loop through all victims
				HashSet<Health> victims = attackTrigger.GetVictimsNow();
				foreach( Health victim in victims )
				{
					// ignore if victim can NOT be attacked
					if( !victim.CanBeAttackedBy( this ) ) { continue; }

					//check the victim is not shielded or blocking
					bool attackBlocked = victim.TryBlockAttackFromDirection( gridObject, attackDirection );

					//no? then do the attack and send an event
					if( attackBlocked )
					{
						if( victim.gridObject.type == GridObjectType.Player )
						{
							// When the blocked victim is the player, a quest event is raised with
							// this attacker's grid object.
							QuestsManager.HandleQuestEvent( new QuestEvent( QuestEventType.SpecialRoleResistAttack, this.gridObject, 1 ) );
						}

						continue;
					}

					// DoDamage checks CanBeAttackedBy again before applying damage.
					DoDamage( victim );
				}
			}
		}
	}

	public virtual void DoDamage( Health health )
	{
		// Repeated here because DoDamage is public and can be called without going through the
		// trigger loop.
		if( !health.CanBeAttackedBy( this ) ) { return; }

		//! damage
		health.DamageHealth( this, damage, Knockback, ignoreInvicibility );

		//* trigger event
		if( OnDoDamage != null ) { OnDoDamage( health ); }

		// create strike VFX
		if( StrikeVFX != null )
		{
			VFXObject vfx = ResourcesManager.InstantiatePoolable<VFXObject>( StrikeVFX, null );
			// The strike sound is played only when a strike VFX is also set.
			MitabexHelper.SetPosition( vfx, transform );

			//play sound
			if( gridObject && StrikeSFX.HasClip ) { Singleton<SoundEffectManager>.Instance.PlayEffect( StrikeSFX, gridObject.gridPos.y ); }
		}
	}

	public void LaunchProjectiles()
	{
		// fire all projectile attack launchers
		foreach( ProjectileLauncher projectileLauncher in _launchers )
		{
			projectileLauncher.LaunchProjectile();
		}
	}

	public void FireAllLaunchers()
	{
		// Matches LaunchProjectiles except that nothing fires while the object is outside a room.
		if( gridObject.room == null ) { return; }

		foreach( ProjectileLauncher projectileLauncher in _launchers )
		{
			projectileLauncher.LaunchProjectile();
		}
	}

	//===Cooldown===

	public void ResetCooldown( float? duration = null ) { Cooldown.Reset( duration ); }

	//===Buffs===

	public void AddBuff( AttackBuff effector ) { _buffs.Add( effector ); }
	public void RemoveBuff( AttackBuff effector ) { _buffs.Remove( effector ); }

	//===IPoolableComponent===

	public virtual void BecomePoolableAndDisable() { }

	public virtual void BecomeActiveFromPool()
	{
		// A pooled object comes back with no attack in progress and a fresh cooldown.
		OnInterrupt();
		ResetCooldown();
	}

	//===IUsesResource===

	public bool LoadData()
	{
		bool completed = true;

		// True is returned when there is no StrikeSFX; otherwise the result of loading it.
		if( StrikeSFX != null ) { completed = StrikeSFX.LoadData(); }

		return completed;
	}

}
