using UnityEngine;

/// <summary>Tells GridDefinitions that this gameObject should take the place of the target floor tile.</summary>
public class ReplacesFloorTile : MonoBehaviour {

}
