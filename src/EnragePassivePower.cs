/*
 * Gives its object an attack buff and a looping effect that grow with its missing hearts. Health
 * change and death events are subscribed only while the object is active from the pool, and they
 * feed CalculateRage, which replaces the old buff and effect whenever the rage value changes.
 * Leaving the pool resets rage to zero and unsubscribes.
 */
using UnityEngine;

[RequireComponent( typeof( Attack ), typeof( Health ) )]
public class EnragePassivePower : MonoBehaviour, IPoolableComponent
{
	[Tooltip( "First vfx in list will play when 1 damage has been taken, second will play when 2 damage has been taken, etc." )]
	public VFXObject[] LoopingRageVFX;

	public int MaxBuffDamage = 2;

	private int _rage = 0;

	private Attack _attack;
	private Health _health;
	private VFXObject _loopingVFX;
	private AttackBuff _buff;

	private void Awake()
	{
		_attack = GetComponent<Attack>();
		_health = GetComponent<Health>();
	}

	private void CalculateRage( Health health )
	{
		int hurt = health.MaxHearts - health.hearts;
		CalculateRage( hurt );
	}

	private void CalculateRage( int damageTaken )
	{
		// An unchanged rage value keeps the current buff and effect, so the same VFX is not
		// spawned again.
		if( _rage == damageTaken )
			return;
		_rage = damageTaken;

		if( _buff != null )
		{
			_attack.RemoveBuff( _buff );
			_buff = null;
		}
		if( _rage > 0 )
		{
			// Example: with MaxBuffDamage 2, three missing hearts give a +2 buff.
			int damageBuffAmount = Mathf.Min( _rage, MaxBuffDamage );
			_attack.AddBuff( _buff = new AttackBuff( damageBuffAmount ) );
		}

		VFXObject nextVFX = null;
		if( _rage > 0 )
		{
			// Rage past the list length reuses the last effect; for 4 rage and 3 effects the index
			// is 2.
			int prefabIndex = Mathf.Clamp( _rage - 1, 0, LoopingRageVFX.Length - 1 );
			nextVFX = LoopingRageVFX[ prefabIndex ];
		}
		SetLoopingVFX( nextVFX );
	}

	private void OnHealthChanged( Health health, GridObject attacker, int healthChangedAmount )
	{
		CalculateRage( health );
	}

	private void OnDeath( Health health, GridObject attacker )
	{
		CalculateRage( 0 );
	}

	private void SetLoopingVFX( VFXObject vfx )
	{
		if( _loopingVFX != null )
			_loopingVFX.BecomePoolableAndDisableComponents();
		if( vfx == null )
			_loopingVFX = null;
		else
			_loopingVFX = ResourcesManager.InstantiatePoolable<VFXObject>( vfx, this.transform, layer:"Default" );
	}

	public void BecomePoolableAndDisable()
	{
		CalculateRage( 0 );
		_health.OnHealthChanged -= OnHealthChanged;
		_health.OnDeath -= OnDeath;
	}

	public void BecomeActiveFromPool()
	{
		_health.OnHealthChanged += OnHealthChanged;
		_health.OnDeath += OnDeath;
		CalculateRage( _health );
	}
}
