/*
 * Launches a LobProjectile after the launch delay and aims it at a grid cell offset from the
 * launcher. The projectile is placed, launched and registered with the owner's room before its
 * target is set. The offset is rotated by the owner's facing when RelativeToFacingDirection is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobLauncher : ProjectileLauncher
{
	[Header( "Lob Projectile Launcher" )]
	public IntVector2 LobDistance;
	public bool RelativeToFacingDirection = true;

	override protected IEnumerator LaunchRoutine()
	{
		yield return new WaitForSeconds( launchDelay );

		LobProjectile prefab = ProjectilePrefab.GetComponent<LobProjectile>();
		// The type check is made on the prefab, so a wrong type fails before anything is spawned.
		if( !prefab )
		{
			Debug.LogError( "LobLauncher requires Projectile of type LobProjectile!" );
			yield break;
		}

		if( launchVFX )
			ResourcesManager.InstantiatePoolable<VFXObject>( launchVFX, transform, layer:"Default" );

		Projectile p = ResourcesManager.InstantiatePoolable<Projectile>( ProjectilePrefab );
		p.SetPosition( transform, domino:true );
		p.SetLauncher( this );
		p.Launch();
		if( owner && owner.collider )
			Physics.IgnoreCollision( owner.collider, p.collider );
		if( owner && owner.room )
			owner.room.AddProjectile( p );

		IntVector2 targetGridPos = transform.position.ToIntVector2XZ();
		if( RelativeToFacingDirection && owner )
			targetGridPos += LobDistance.TransformDirection( owner.facingDirection );
		else
			targetGridPos += LobDistance;
		LobProjectile lp = p.GetComponent<LobProjectile>();
		lp.SetTarget( targetGridPos.ToVector3X0Z() );
	}
}
