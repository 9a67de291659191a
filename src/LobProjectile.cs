/*
 * Moves a projectile along an arc from its launch point to a target, reading both horizontal
 * progress and extra height from curves over its normalized age. It dies when reflected instead of
 * bouncing back.
 */
using UnityEngine;

public class LobProjectile : Projectile
{
	[Header( "Lob Projectile" )]
	public float ArcHeight = 1f;
	public AnimationCurve BasePositionOverLifetime;
	public AnimationCurve ExtraYOverLifetime;

	private Vector3 _startPos;
	private Vector3 _targetPos;

	protected override void Start()
	{
		base.Start();
	}

	public void SetTarget( Vector3 targetPos )
	{
		_targetPos = targetPos;
	}

	protected override void FixedUpdate()
	{
		if( _dead )
			return;
		UpdatePosition();
	}

	protected override void UpdatePosition()
	{
		// For example, an age of 0.25 with a 1 second lifetime evaluates both curves at 0.25.
		float t = _age / _lifetime;
		float basePos = BasePositionOverLifetime.Evaluate( t );
		float nextY = ExtraYOverLifetime.Evaluate( t );
		Vector3 pos = Vector3.Lerp( _startPos, _targetPos, basePos );
		pos.y += nextY;
		rigidbody.MovePosition( pos );
		gridPos = GetGridPosFromPosition();
	}

	public override void Launch()
	{
		base.Launch();
		_startPos = transform.position;
	}

	public override void Reflect( GridObject reflector = null )
	{
		Die( false );
	}
}
