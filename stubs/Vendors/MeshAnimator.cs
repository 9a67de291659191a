// Stand-in for the MeshAnimator asset (baked mesh animation): it only remembers which skin it shows.
using UnityEngine;

public class MeshAnimator : MonoBehaviour
{
	public int SkinIndex { get; private set; }

	public void SetSkinIndex(int index)
	{
		SkinIndex = index;
	}
}
