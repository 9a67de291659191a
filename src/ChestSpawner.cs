/*
 * Spawns a chest prefab on this object's grid cell once its room holds no monsters or bosses.
 * Awake hooks the GridObject's initialization, which then subscribes to the room's removal event.
 * Each removal recounts the room's monsters; when none remain, the handler unsubscribes and starts
 * a coroutine that waits for the cell to be free, then adds the chest hidden and shows it at end
 * of frame.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[RequireComponent(typeof(GridObject))]
public class ChestSpawner : MonoBehaviour, IPoolableComponent
{
    [SerializeField] GridObject _chestPrefab;
    GridObject gridObject;
    Room room;

    void Awake()
    {
        gridObject = GetComponent<GridObject>();
        gridObject.OnInitialized += OnGridObjectInitialized;
    }

    void Start()
    {

    }

    void OnGridObjectInitialized(GridObject gridObject)
    {
        if (gridObject.room == null)
        {
            return;
        }
        room = gridObject.room;
        room.onRemoveGridObject += RoomRemovedGridObject;
    }

    void RoomRemovedGridObject(Room room, GridObject go)
    {
        // Null entries are skipped before the type test. Bosses count as monsters, so a room with
        // only a boss left still blocks the chest.
        int monstersRemaining = room.gridObjects.Where(x => x != null && (x.type == GridObjectType.Monster || x.type == GridObjectType.Boss)).Count();
        if (monstersRemaining > 0)
            return;
        // Unsubscribing before starting the coroutine means later removals cannot start a second
        // spawn for the same room.
        room.onRemoveGridObject -= RoomRemovedGridObject;
        StartCoroutine(SpawnChestWhenClear());
    }

    IEnumerator SpawnChestWhenClear()
    {
        // Wait until there's only our GridObject in this grid position.
        var objs = room.GetGridObjectsAtPos(gridObject.gridPos);
        // A count above one means something else still shares this cell. It is rechecked every
        // half second, and the wait ends without a chest if pooling has cleared room meanwhile.
        while (objs.Count > 1)
        {
            yield return new WaitForSeconds(0.5f);
            if (room == null)
            {
                yield break;
            }
            objs = room.GetGridObjectsAtPos(gridObject.gridPos);
        }
        // Then spawn the chest
        SpawnChest();
    }

    void SpawnChest()
    {
        GridObject chest = gridObject.room.AddGridObject(_chestPrefab, gridObject.gridPos);
        chest.gameObject.SetActive(false);
        // Delay the chest spawning by a single frame so all pending gridObjects get a chance to be placed first.
        CoAnimator.CallbackAtEndOfFrame(() => {
            chest.gameObject.SetActive(true);
        });
    }

    public void BecomePoolableAndDisable()
    {
        // room stays null when initialization found no room, so there is then no handler to
        // detach.
        if (room)
        {
            room.onRemoveGridObject -= RoomRemovedGridObject;
            room = null;
        }
        StopCoroutine(SpawnChestWhenClear());
    }
    public void BecomeActiveFromPool()
    {

    }
}
