/*
 * Serializable UnityEvent whose listeners receive one Room argument.
 */
using UnityEngine.Events;

[System.Serializable]
public class RoomBecameActiveEvent : UnityEvent<Room> {}
