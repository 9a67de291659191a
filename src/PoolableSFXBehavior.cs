/*
 * Caches the GridObject in Start. PlaySoundEffect returns early unless that object is in an active
 * room.
 */
using UnityEngine;

public class PoolableSFXBehavior : MonoBehaviour
{
	public string Name;
	
	private GridObject _gridObject;
	
	// Use this for initialization
	void Start ()
	{
		_gridObject = GetComponent<GridObject>();
	}
	
	public void PlaySoundEffect()
	{
		if (_gridObject.room == null)
		{
			return;
		}
		
		if (!_gridObject.room.roomActive)
		{
			return;
		}
	}

}
