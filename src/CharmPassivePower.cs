/*
 * When the owner's grid object is initialized, a coroutine waits until the player's row is
 * non-negative and no room camera transition is running, then casts the charm once on a hunter in
 * the same room. Re-initializing or returning to the pool stops that pending wait. Audio loading
 * passes through to the charm sound effect when one is set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent( typeof( Player ) )]
public class CharmPassivePower : MonoBehaviour, IPoolableComponent, IUsesAudioResource
{
	[SerializeField]
	private CharmSettings _charmSettings;

	void Awake()
	{
		GetComponent<GridObject>().OnInitialized += OnInit;
	}

	void Start()
	{
	}

	private void OnInit(GridObject gridObject)
	{
		StopAllCoroutines();	// just safety
		StartCoroutine( WaitForPlayerEnteredRoom( gridObject ) );
	}

	private IEnumerator WaitForPlayerEnteredRoom(GridObject player)
	{
		while( player.gridPos.y < 0 || CameraManager.instance.IsTransitioningToRoom )
		{
			yield return null;
		}
		
		CastCharm( player );
	}

	private void CastCharm(GridObject caster)
	{
		var hunters = caster.room.gridObjects.SelectNotNull( x => x.GetComponent<GridObjectHunter>() ).Where( x => !x.ImmuneToCharm ).ToList();
		// No charm is cast when no grid object has a hunter or every hunter is immune. Otherwise
		// only row distance counts: with the caster at y 5, hunters at y 3 and 7 tie, and the
		// stable OrderBy keeps the one listed first.
		if( hunters.Count() == 0 )
		{
			return;
		}

		// Find the hunter closest to the caster
		GridObjectHunter closestHunter = hunters.OrderBy( x => Mathf.Abs( x.gridObject.gridPos.y - caster.gridPos.y ) ).First();

		CharmSpell.Cast(closestHunter, GetComponent<Player>(), _charmSettings);
	}
	

	#region IPoolableComponent Members
	public void BecomePoolableAndDisable()
	{
		// just safety
		StopAllCoroutines();
	}

	public void BecomeActiveFromPool()
	{
	}

	#endregion

	#region IUsesAudioResource Members

	public bool LoadData()
	{
		bool ret = true;
		// With no charm sound configured there is nothing to load, so this reports success.
		if (_charmSettings.CharmSFX != null)
		{
			ret = _charmSettings.CharmSFX.LoadData();
		}
		return ret;
	}

    #endregion
}
