/*
 * Keeps an indexed list of prefab containers, each pairing a container object with a
 * GridObjectType, and lays out this object's children in a flat grid.
 */
using UnityEngine;

public class PrefabsHelper : MonoBehaviour {
	public PrefabContainer[] Containers;

	bool _hasBeenSelected;

	public int MaxObjectsPerRow = 10;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ArrangeChildren()
	{
		int x = 0, z = 0;
		foreach(Transform child in transform)
		{
			child.localPosition = new Vector3(x, 0, z);
			x++;
			// With MaxObjectsPerRow 10, the eleventh child lands at x 0, z -1, so new rows grow
			// toward negative z.
			if(x > MaxObjectsPerRow-1)
			{
				x = 0;
				z-=1;
			}
		}

	}


	public PrefabContainer GetContainer(int index)
	{
		// An out-of-range index returns null instead of throwing.
		if (index < 0)
			return null;
		if (index > Containers.Length - 1)
			return null;

		return Containers [index];
	}

	public GameObject  GetGroupContinerObject(int index)
	{
		PrefabContainer container = GetContainer (index);
		if (container != null)
			return container .ContainerObject;
		return null;
	}
}

[System.Serializable]
public class PrefabContainer
{
	public GameObject  ContainerObject;
	public GridObjectType PrefabType;
}
