using UnityEngine;

/// <summary>
/// Marks a grid object that belongs to the room itself: when a room pools its objects without
/// pooling everything (Room.Pool(false)), objects carrying this stay.
/// </summary>
public class RoomComponent : MonoBehaviour
{
}
