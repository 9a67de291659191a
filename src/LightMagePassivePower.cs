/*
 * Grants an attack buff, a looping effect and the buffed launcher while its object is at full
 * health, and switches back to the normal launcher otherwise. CheckBuff works this out again on
 * initialization and on each health change or death. Those two events are subscribed only while
 * the object is active from the pool.
 */
using UnityEngine;

[RequireComponent( typeof( Health ), typeof( Attack ) )]
public class LightMagePassivePower : MonoBehaviour, IPoolableComponent
{
	public int DamageBuff = 2;
	public ProjectileLauncher NormalLauncher;
	public ProjectileLauncher BuffedLauncher;
	public VFXObject BuffedVFX;

	private Attack attack;
	private Health health;
	
	private VFXObject _loopingVFX;
	private AttackBuff _buff;

	private void Awake()
	{
		attack = GetComponent<Attack>();
		health = GetComponent<Health>();
		health.gridObject.OnInitialized += OnInit;
	}

	private void OnInit( GridObject gridObject )
	{
		CheckBuff();
	}

	private void OnHealthChanged( Health health, GridObject attacker, int healthChangedAmount )
	{
		CheckBuff();
	}

	private void OnDeath( Health health, GridObject attacker )
	{
		CheckBuff();
	}

	private void CheckBuff()
	{
		// Full health is the only trigger; 3 of 3 hearts grants the buff, and 2 of 3 removes it.
		bool wantsBuff = health.hearts == health.MaxHearts;
		// The null check stops a second buff from stacking when health changes while still full.
		if( wantsBuff && _buff == null )
		{
			attack.AddBuff( _buff = new AttackBuff( DamageBuff ) );
		}
		else if( !wantsBuff )
		{
			attack.RemoveBuff( _buff );
			_buff = null;
		}

		// The effect is swapped only when the state changes, so repeated full-health checks reuse
		// the running effect.
		if( wantsBuff && !_loopingVFX )
		{
			SetLoopingVFX( BuffedVFX );
		}
		else if( !wantsBuff && _loopingVFX )
		{
			SetLoopingVFX( null );
		}
		// The launchers follow the buff, also where no effect is shown (no room, or a cutout).
		NormalLauncher.enabled = !wantsBuff;
		BuffedLauncher.enabled = wantsBuff;
	}

	private void SetLoopingVFX( VFXObject vfx )
	{
		if( health.gridObject.room == null )
			// This is in a weird place
			return;
		if( health.gridObject.room is DungeonCutout )
			// Was in weird place
			return;

		if( _loopingVFX != null )
			_loopingVFX.BecomePoolableAndDisableComponents();
		if( vfx == null )
			_loopingVFX = null;
		else
			_loopingVFX = ResourcesManager.InstantiatePoolable<VFXObject>( vfx, this.transform, layer:"Default" );
	}

	public void BecomePoolableAndDisable()
	{
		health.OnHealthChanged -= OnHealthChanged;
		health.OnDeath -= OnDeath;
	}

	public void BecomeActiveFromPool()
	{
		health.OnHealthChanged += OnHealthChanged;
		health.OnDeath += OnDeath;
	}
}
