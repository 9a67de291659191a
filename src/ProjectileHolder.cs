/*
 * Parents projectile objects and can destroy all of them, by default once on Start.
 */
using UnityEngine;

public class ProjectileHolder : Singleton<ProjectileHolder>
{
	[SerializeField]
	private bool _clearOnStart = true;

	private void Start()
	{
		if (_clearOnStart)
		{
			Clear();
		}
	}

	public void Clear()
	{
		foreach (Transform item in transform)
		{
			Object.Destroy(item.gameObject);
		}
	}

	public void ClearAllCharacterSelect()
	{
	}
}
