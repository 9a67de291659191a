using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// The display environment for the CharacterSelect UI
public class DungeonCutout : Room {

    /// <summary>
    /// Tuning for the character-select stage. The four ids pick prefabs from the pool and tell the
    /// enemy kinds apart in ActivateEnemies. downAmount is how far below its rest position the
    /// cutout sits while hidden.
    /// </summary>
    [SerializeField, Header("Settings")]
    AnimationCurve curve;
    [SerializeField] string dummyID;
    [SerializeField] string slimeID;
    [SerializeField] string arrowTrapID;
    [SerializeField] string rockBlockerID;
    [SerializeField] float downAmount = 4;

    [Header("References")]
    public Transform playerContainer;
    [SerializeField] Transform playerSpot;


    /// <summary>
    /// Holds only the enemies that ActivateEnemies can animate per direction: moving dummies and
    /// arrow traps. The lists exist only after the pool has populated, so indexing it before then
    /// throws KeyNotFoundException.
    /// </summary>
    Dictionary<IntVector2, List<GridObject>> activeEnemies = new Dictionary<IntVector2, List<GridObject>>();

    // Prefabs
    GridObject dummyPrefab;
    GridObject slimeTilePrefab;
    GridObject arrowTrapPrefab;
    GridObject rockBlockerPrefab;


    bool animating;
    bool isVisible;


    void Awake() {
        // A 5 by 7 grid puts the player tile (2,3) in the middle column and middle row.
        dimensions = new IntVector2(5, 7);
        SpawnContainers();

        ResourcesManager.Instance.onPoolPopulated += () => {
            // First() throws if the pool has no object with the configured id.
            dummyPrefab = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.Monster).Where(x => x.id == dummyID).First();
            slimeTilePrefab = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.EffectTile).Where(x => x.id == slimeID).First();
            arrowTrapPrefab = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.Trap).Where(x => x.id == arrowTrapID).First();
            rockBlockerPrefab = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.Decoration).Where(x => x.id == rockBlockerID).First();

            foreach (var dir in IntVector2.cardinalDirections) {
                activeEnemies[dir] = new List<GridObject>();
            }
            

            // I know this is weird, but we need to start the cutout disabled and don't want awake or start 
            // to double as an activation mechanism later, so we do this
            CoAnimator.CallbackAtEndOfFrame(() => {
                gameObject.SetActive(false);
            });
        };


    }

    /// <summary>
    /// Starts lowered and marked hidden, so the next BecomeVisible(true) slides it up instead of
    /// returning early.
    /// </summary>
    public void Enter() {
        // We need to control our own visibility because otherwise a player who is put in level from story mode while in character select will still see the dungeon part
        roomActive = true;
        gameObject.SetActive(true);
        transform.localPosition = Vector3.down * downAmount;
        isVisible = false;
    }

    public void Exit() {
        roomActive = false;
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Returns early when the state is unchanged, so the player is never added to or removed from
    /// the grid twice. Grid x maps to local X and grid y to local Z, so (2,3) sits at (2,0,3).
    /// </summary>
    public void BecomeVisible(bool visible, Player player) {
        if (isVisible == visible)
            return;
        isVisible = visible;

        Vector3 targetPos = visible ? Vector3.zero : Vector3.down * downAmount;
        CoAnimatorHelper.LerpLocalPositionTo(transform, targetPos, 0.5f, easing: Ease.EaseInOutCubic);

        if (visible) {
            AddGridObject(player, new IntVector2(2, 3), false);
            player.transform.parent = playerSpot;
            player.transform.localPosition = new Vector3(2, 0, 3);
            player.gridPos = new IntVector2(2, 3);
            player.gridPos = new IntVector2(2, 3);
        } else {
            // Cancels temporary invincibility on every grid object with health before the player
            // leaves the grid.
            foreach(var health in gridObjects.SelectNotNull(x => x.health)) {
                health.CancelTemporaryInvincibility();
            }
            RemoveGridObject(player);
        }
    }


    /// <summary>
    /// Dummy timeline: lunge at once, turn around 0.5s later, step back 0.25s after that, face -dir
    /// again 0.25s later.
    /// </summary>
    public void ActivateEnemies(IntVector2 dir) {
        activeEnemies[dir].ForEach(gridObject => {
            // For dummy, animate the lunge and then move back 
            if (gridObject.id == dummyID) {
                IntVector2 startPos = gridObject.gridPos;
                gridObject.movement.TryMoveTo(gridObject.gridPos + gridObject.facingDirection);
                CoAnimator.Callback(() => {
                    // Might have died
                    if (gridObject == null)
                        return;

                    // We moved, so rotate to the opposite direction to walk back
                    if (gridObject.gridPos != startPos) {
                        gridObject.movement.TryRotateTo(-gridObject.facingDirection);
                    }

                    CoAnimator.Callback(() => {
                        // Might have died
                        if (gridObject == null)
                            return;
                        
                        // If we didn't move, just rotate back; otherwise move back and then rotate
                        if (gridObject.gridPos == startPos) {
                            // -dir is the facing given on setup, so the dummy ends where it
                            // started.
                            gridObject.movement.TryRotateTo(-dir);
                        } else {
                            // Relies on the earlier TryRotateTo having reversed facingDirection,
                            // so this step heads back toward startPos.
                            gridObject.movement.TryMoveTo(gridObject.gridPos + gridObject.facingDirection, false, false);

                            CoAnimator.Callback(() => {
                                // Might have died
                                if (gridObject == null)
                                    return;
                                    
                                gridObject.movement.TryRotateTo(-dir);
                            }, 0.25f);
                        }
                    }, 0.25f);
                }, 0.5f);
            }
            // For trap, just tell it to attack (we trust it was given the correct direction on setup)
            else if (gridObject.id == arrowTrapID) {
                // Its AttackTimer is disabled on setup, so the trap fires only from here.
                gridObject.attack.DoAttack(true);
            } else {
                Debug.LogWarning("Unknown character select enemy id cannot be activated: " + gridObject.id + " in dir: " + dir);
            }
        });
    }


    public void SetupDisplayEnvironment(Player player) {
        // Every non-player object goes back to the pool; the player stays on its tile.
        gridObjects.Where(x => x != null && !(x is Player)).ForEach(x => x.BecomePoolableAndDisableComponents());

        foreach (var dir in IntVector2.cardinalDirections) {
            activeEnemies[dir].Clear();
        }

        // Spawn character-specific enemies
        foreach (var dir in IntVector2.cardinalDirections) {
            var display = player.GetCharacterSelectDisplayForDirection(dir);
            foreach (var enemyDisplay in display.enemies) {
				// Need to clamp range for dummies, otherwise they are off the screen, never go where we spawn theo other enemies anyway
                Vector3 offset = new Vector3(dir.x * Mathf.Clamp(enemyDisplay.range, 1, 2), 0, dir.y * Mathf.Clamp(enemyDisplay.range, 1, 3));
                GridObject enemy = null;
                if (enemyDisplay.enemy == CharacterSelectEnemy.StaticDummy || enemyDisplay.enemy == CharacterSelectEnemy.MovingDummy) {
                    enemy = ResourcesManager.InstantiatePoolable(dummyPrefab, gridObjectsContainer, layer: "Character Select");
					// Static dummies are never added to activeEnemies, so they never move.
					if (enemyDisplay.enemy == CharacterSelectEnemy.MovingDummy) {
                    	activeEnemies[dir].Add(enemy);
					}
                } else if (enemyDisplay.enemy == CharacterSelectEnemy.SlimeTile) {
                    enemy = ResourcesManager.InstantiatePoolable(slimeTilePrefab, gridObjectsContainer, layer: "Character Select");
                } else if (enemyDisplay.enemy == CharacterSelectEnemy.ArrowTrap) {
                    enemy = ResourcesManager.InstantiatePoolable(arrowTrapPrefab, gridObjectsContainer, layer: "Character Select");
                    enemy.GetComponent<AttackTimer>().enabled = false;
                    activeEnemies[dir].Add(enemy);
                } else if (enemyDisplay.enemy == CharacterSelectEnemy.RockBlocker) {
                    enemy = ResourcesManager.InstantiatePoolable(rockBlockerPrefab, gridObjectsContainer, layer: "Character Select");
                }
                AddGridObject(enemy, offset.ToIntVector2XZ() + new IntVector2(2, 3), false);
                // Faces back along -dir, toward the player tile.
                enemy.transform.rotation = Quaternion.LookRotation(-dir.ToVector3X0Z(), Vector3.up);
                enemy.facingDirection = -dir;
            }
        }
    }
}
