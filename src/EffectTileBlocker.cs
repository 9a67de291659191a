using UnityEngine;

/// <summary>
/// Marker only; its presence on the object is what other code looks for.
/// </summary>
[RequireComponent(typeof(GridObject))]
/// <summary> When this gameObject is over any floor effect tiles, make sure those cannot destroy walls. </summary>
public class EffectTileBlocker : MonoBehaviour {
	// Intentionally left blank.
}
