using System.Linq;
using UnityEngine;

/// <summary>
/// Root of a room fragment being edited: its GridObjectSpawner children are the fragment's
/// spawners. Spawners and their custom timers call SaveData when they are edited.
/// </summary>
[ExecuteInEditMode]
public class RoomFragment : MonoBehaviour
{
	public RoomFragmentData data;

	/// <summary>
	/// Writes the spawners under this object back into data, and with writeFile also saves the
	/// data to its file.
	/// </summary>
	public void SaveData(bool writeFile)
	{
		data.spawners = GetComponentsInChildren<GridObjectSpawner>().Select(x => x.GetData()).ToList();
		if (writeFile)
		{
			data.Save();
		}
	}
}
