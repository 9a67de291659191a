using UnityEngine;

/// <summary>
/// In the editor it keeps this object centred on a grid cell, rounding its local x and z to whole
/// cells every frame; in play mode it does nothing, so animated moves are left alone.
/// </summary>
[ExecuteInEditMode]
public class SnapToGrid : MonoBehaviour
{
	void Update()
	{
		if (!Application.isPlaying)
		{
			Vector3 position = transform.localPosition;
			transform.localPosition = new Vector3(Mathf.Round(position.x), position.y, Mathf.Round(position.z));
		}
	}
}
