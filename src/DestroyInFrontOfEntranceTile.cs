using UnityEngine;

[RequireComponent(typeof(GridObject))]
/// <summary> Destroys this gameObject if it is within a few tiles in front of the entrance door. </summary>
/// <remarks> This can be useful for objects that might block the player, like destroyable pots. </remarks>
public class DestroyInFrontOfEntranceTile : MonoBehaviour {

	[SerializeField] private int _destroyWithinXTilesOfEntrance = 3;

	private void Awake () {
		// Subscribed in Awake so the check runs once the GridObject knows its room and position.
		GetComponent<GridObject>().OnInitialized += OnGridObjectInitialized;
	}

	private void Start () {

	}

	private void OnGridObjectInitialized(GridObject gridObject)
	{
		if (!enabled) { return; }

		// Only tiles in the entrance's column count.
		if (gridObject.gridPos.x != gridObject.room.entrance.x) { return; }

		// Tiles behind the entrance also pass, since a negative difference never exceeds the
		// limit; with 3, y offsets up to 3 are cleared.
		if (gridObject.gridPos.y - gridObject.room.entrance.y > _destroyWithinXTilesOfEntrance) { return; }

		gridObject.BecomePoolableAndDisableComponents();
	}
}
