/*
 * Spawns a HealthHinter for every object with health in the owner's room, skipping blocker health.
 * On initialization it binds to the owner's room, tracks the objects already there, and then
 * follows the room's add and remove events. Leaving the pool unbinds it from the room.
 */
using UnityEngine;
using System.Collections.Generic;

public class InspectHealthPower : MonoBehaviour, IPoolableComponent
{
	public HealthHinter HealthHinterPrefab;

	private Room _currentRoom;
	/// <summary>
	/// Each tracked object is listed once, which keeps a second hinter from being spawned for it.
	/// </summary>
	private List<GridObject> _trackedObjects = new List<GridObject>();

	private void Awake()
	{
		GetComponent<GridObject>().OnInitialized += OnInit;
	}

	// Called on first enable hooray
	private void Start()
	{}

	private void OnInit( GridObject gridObject )
	{
		SetRoom( gridObject.room );
		if( _currentRoom != null )
			foreach( var testGridObject in _currentRoom.gridObjects )
				if( testGridObject.health )
					TryTrackGridObject( testGridObject );
	}

	private void SetRoom( Room room )
	{
		if( _currentRoom )
		{
			_currentRoom.onAddGridObject -= OnAddGridObject;
			_currentRoom.onRemoveGridObject -= OnRemoveGridObject;
		}
		// Null and DungeonCutout rooms leave no current room.
		_currentRoom = null;
		if( !room )
			return;
		if( room is DungeonCutout )
			return;
		_currentRoom = room;
		if( _currentRoom != null )
		{
			_currentRoom.onAddGridObject += OnAddGridObject;
			_currentRoom.onRemoveGridObject += OnRemoveGridObject;
		}
	}

	private void OnAddGridObject( Room room, GridObject gridObject )
	{
		TryTrackGridObject( gridObject );
	}

	private void OnRemoveGridObject( Room room, GridObject gridObject )
	{
		StopTracking( gridObject );
	}

	private void OnTrackedObjectPooled( PoolableObject poolable )
	{
		GridObject gridObject = poolable as GridObject;
		// Only grid objects are removed; other poolables are ignored.
		if( gridObject )
			StopTracking( gridObject );
	}

	private bool TryTrackGridObject( GridObject gridObject )
	{
		if( !gridObject.health )
			return false;
		if( gridObject.health is BlockerHealth )
			return false;
		if( _trackedObjects.Contains( gridObject ) )
			return false;
		// The hinter is created unparented and removes itself when its target is pooled, so
		// nothing here keeps a reference to it.
		var hinter = Instantiate<HealthHinter>( HealthHinterPrefab );
		hinter.Init( gridObject.health );
		_trackedObjects.Add( gridObject );
		// This handler lets a pooled object be untracked even if the room never reports its
		// removal.
		gridObject.OnBecomePoolable += OnTrackedObjectPooled;
		return true;
	}

	private void StopTracking( GridObject gridObject )
	{
		// The tracking list and the pooled handler are updated; the hinter removes itself when the
		// target is pooled.
		if( _trackedObjects.Contains( gridObject ) )
			_trackedObjects.Remove( gridObject );
		gridObject.OnBecomePoolable -= OnTrackedObjectPooled;
	}

	public void BecomePoolableAndDisable()
	{
		SetRoom( null );
	}

	public void BecomeActiveFromPool()
	{}
}
