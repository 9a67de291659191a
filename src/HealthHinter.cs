/*
 * Draws heart icons over a health owner's object and keeps them current through its health change
 * event. Init must be called once with the target. When the target's grid object is pooled, the
 * hinter unsubscribes and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( FollowGameObject ) )]
public class HealthHinter : MonoBehaviour
{
	public Image[] HeartImages;
	public Sprite EmptySprite;
	public Sprite FullSprite;
	public GridLayoutGroup GridLayout;

	private Health _health;
	private FollowGameObject _follow;

	private void Awake()
	{
		_follow = GetComponent<FollowGameObject>();
	}

	public void Init( Health health )
	{
		_health = health;
		_health.OnHealthChanged += OnHealthChanged;
		_health.gridObject.OnBecomePoolable += OnTargetPooled;
		SetHealth( _health.hearts, _health.MaxHearts );
		_follow.target = health.transform;
	}

	private void OnHealthChanged( Health health, GridObject attacker, int healthChangedAmount )
	{
		SetHealth( health.hearts, health.MaxHearts );
	}

	private void SetHealth( int hearts, int maxHearts )
	{
		GridLayout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
		// Six or more max hearts split the icons into two rows.
		int desiredConstraintCount = maxHearts < 6 ? 1 : 2;
		GridLayout.constraintCount = desiredConstraintCount;
		for( int i = 0; i < HeartImages.Length; i++ )
		{
			// Icons past maxHearts are hidden; for example, 3 of 4 hearts shows 4 icons with the
			// last one empty.
			bool show = maxHearts > i;
			HeartImages[ i ].gameObject.SetActive( show );
			if( show )
			{
				bool full = hearts > i;
				HeartImages[ i ].sprite = full ? FullSprite : EmptySprite;
			}
		}
	}

	private void OnTargetPooled( PoolableObject poolable )
	{
		poolable.OnBecomePoolable -= OnTargetPooled;
		Destruct();
	}

	private void Destruct()
	{
		if( _health )
		{
			_health.OnHealthChanged -= OnHealthChanged;
		}
		Destroy( gameObject );
	}
}
