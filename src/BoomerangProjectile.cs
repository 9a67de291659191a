/*
 * Drives a projectile that flies forward a set distance, then heads back to its launcher and dies
 * on arrival, hitting each grid object at most once per flight. Launch must run before the physics
 * steps, since it resets the flags and creates the victim list that OnTriggerEnter reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoomerangProjectile : Projectile
{
	private bool _returning;
	private List<GridObject> _victims;
	private new Collider collider;

	public override void Launch()
	{
		_dead = false;
		_age = 0f;
		_returning = false;
		_victims = new List<GridObject>();

		if( !collider )
			collider = GetComponent<Collider>();
	}

	protected override void UpdatePosition()
	{
		float moveDelta = Time.fixedDeltaTime * _speed;
		if( _returning )
		{
			// The return point is the launcher's position pulled back along its forward axis by
			// its own local z offset.
			var launcherPos = launcher.transform.position - launcher.transform.localPosition.z * launcher.transform.forward;
			Vector3 target = Vector3.MoveTowards( rigidbody.position, launcherPos, moveDelta );
			rigidbody.MovePosition( target );
			// A squared distance below 0.05 means the projectile is within about 0.22 units of the
			// return point.
			bool closeEnough = Vector3.SqrMagnitude( launcherPos - target ) < 0.05f;
			if( closeEnough )
				Die( true );
		}
		else
		{
			rigidbody.MovePosition( rigidbody.position + transform.forward * moveDelta );
			gridPos = GetGridPosFromPosition();
		}
		// Example: speed 10 and a fixed step of 0.02 give 0.2 per step, so a range of 5 turns it
		// around after 25 steps.
		_distance += moveDelta;
		if( !_returning && _distance >= _range )
			_returning = true;
	}

	protected override void OnTriggerEnter( Collider other )
	{
		var blocker = other.GetComponent<ProjectileBlocker>();
		if( blocker && blocker.enabled )
		{
			bool reflected = blocker.BlockProjectile( this );
			if( reflected )
				Die( true );
			return;
		}

		var otherLauncher = other.GetComponent<ProjectileLauncher>();
		if( otherLauncher == launcher || other.gameObject == launcher.transform.parent.gameObject )
			return;

		var gridObject = other.GetComponent<GridObject>();
		if( gridObject != null && gridObject.GetComponent<Pickup>() == null )
		{
			if( _victims.Contains( gridObject ) )
				return;
			Hit( gridObject );
			_victims.Add( gridObject );
		}
	}
}
