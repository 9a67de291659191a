/*
 * Serializable UnityEvent whose listeners receive a Room and a GridObject.
 */
using UnityEngine.Events;

[System.Serializable]
public class RoomRemovedGridObjectEvent : UnityEvent<Room, GridObject> {}
