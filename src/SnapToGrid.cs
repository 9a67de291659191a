using UnityEngine;

/// <summary>
/// In the editor it keeps this object centred on a grid cell, rounding its local x and z to whole
/// cells every frame; in play mode it does nothing, so animated moves are left alone.
/// </summary>
[ExecuteInEditMode]
public class SnapToGrid : MonoBehaviour
{
	void Awake()
	{
		// Nothing is snapped in play mode, so the component switches itself off there rather than
		// running Update every frame. In the editor its enabled state is left as it is set.
		if (Application.isPlaying)
		{
			enabled = false;
		}
	}

	void Update()
	{
		// Still checked, in case the component is switched back on during play.
		if (!Application.isPlaying)
		{
			Vector3 position = transform.localPosition;
			transform.localPosition = new Vector3(Mathf.Round(position.x), position.y, Mathf.Round(position.z));
		}
	}
}
