using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The exit of a room, on its top row. It stays locked while the room holds monsters and opens
/// when the last one is gone; the player can step through it once the next room is built.
/// </summary>
[RequireComponent(typeof(GridObject))]
public class RoomDoor : MonoBehaviour
{
	private GridObject _gridObject;
	/// <summary>
	/// Looked up on first use, so the theme's door prefab answers too before any Awake has run.
	/// </summary>
	public GridObject gridObject
	{
		get
		{
			if (_gridObject == null)
			{
				_gridObject = GetComponent<GridObject>();
			}
			return _gridObject;
		}
	}

	public bool locked { get; private set; }

	/// <summary>
	/// LevelDirector sets nextRoomReady on a room once the room after it is built.
	/// </summary>
	public bool traversable
	{
		get { return gridObject.room != null && gridObject.room.nextRoomReady; }
	}

	private Room watchedRoom;

	private void Awake()
	{
		// The door learns its room when Room.Init initializes it.
		gridObject.OnInitialized += OnGridObjectInitialized;
	}

	private void OnGridObjectInitialized(GridObject door)
	{
		if (watchedRoom != null)
		{
			watchedRoom.onAddGridObject -= RoomChanged;
			watchedRoom.onRemoveGridObject -= RoomChanged;
		}
		watchedRoom = door.room;
		if (watchedRoom == null)
		{
			return;
		}
		watchedRoom.onAddGridObject += RoomChanged;
		watchedRoom.onRemoveGridObject += RoomChanged;
	}

	private void RoomChanged(Room room, GridObject changed)
	{
		// A room being built or pooled is left alone: LevelDirector and ActiveChildren set the
		// door when the room is built and when it is entered.
		if (!room.roomActive || !IsMonster(changed))
		{
			return;
		}

		bool shouldLock = ShouldLockForMonsters(room);
		if (shouldLock && !locked)
		{
			Lock();
		}
		else if (!shouldLock && locked)
		{
			Unlock();
		}
	}

	private static bool IsMonster(GridObject gridObject)
	{
		return gridObject != null && (gridObject.type == GridObjectType.Monster || gridObject.type == GridObjectType.Boss);
	}

	public bool ShouldLockForMonsters(Room room)
	{
		return room.gridObjects.Any(IsMonster);
	}

	public void Lock()
	{
		SetLocked(true, "lock");
	}

	private void Unlock()
	{
		SetLocked(false, "unlock");
	}

	/// <summary>
	/// Opens at once, with no unlock animation, for a room that is entered without monsters.
	/// </summary>
	public void UnlockQuick()
	{
		SetLocked(false, "unlockQuick");
	}

	private void SetLocked(bool locked, string trigger)
	{
		this.locked = locked;
		if (gridObject.animator != null)
		{
			gridObject.animator.SetTriggerIfExists(trigger);
		}
	}

	/// <summary>
	/// Points out the monsters still standing, through the door's LockedDoorHinter if it has one.
	/// </summary>
	public void ShowLockedFeedback()
	{
		Room room = gridObject.room;
		if (room == null)
		{
			return;
		}
		LockedDoorHinter hinter = GetComponentInChildren<LockedDoorHinter>();
		if (hinter != null)
		{
			List<GridObject> monsters = room.gridObjects.Where(IsMonster).ToList();
			hinter.Show(monsters);
		}
	}
}
