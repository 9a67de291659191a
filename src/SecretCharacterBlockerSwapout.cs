/*
 * When its GridObject finishes initializing, this may replace that object with a randomly chosen
 * secret hero blocker. The chance comes from PlayerManager. The swap adds the blocker to the same
 * room at the same grid position, disables this object and marks the run as having spawned one.
 */
using UnityEngine;

// Tagging this component interface for handling by the gridobject!
[RequireComponent(typeof(GridObject))]
public class SecretCharacterBlockerSwapout : MonoBehaviour, IPoolableComponent
{
    #region Init

    private void Awake()
    {
        // Subscribed once in Awake, so the roll happens on every initialization of the grid
        // object, including reuse from the pool.
        GetComponent<GridObject>().OnInitialized += GridObjectInitialized;
    }

    #endregion

    #region IPoolableComponent implementation

    public void BecomeActiveFromPool()
    {
        if (!ResourcesManager.Instance.Populated)
        {
            return;
        }
    }

    private void GridObjectInitialized(GridObject gridObject)
    {
        if(CheatsManager.GetSwitch(CheatSwitchType.NoSecret) || (Singleton<PlayerManager>.Instance.CanSpawnSecretHeroBlocker &&
                           UnityEngine.Random.value < Singleton<PlayerManager>.Instance.secretBlockerSpawnChance))
        {
            if(gridObject == null)
            {
                Debug.LogError("No GridObject on " + this + "!!!!");
                return;
            }
            if(gridObject.room == null)
            {
                Debug.LogWarning("GridObject's room was null for secret blocker! " + this);
                return;
            }
            // Room number 0 never receives a secret blocker.
            if(gridObject.room.roomNumber == 0)
            {
                return;
            }

            // The Value's blocker is what gets placed; the Key is only logged.
            var secretHeroBlocker = MitabexHelper.Random(Singleton<PlayerManager>.Instance.SecretHeroBlockers);
            gridObject.room.AddGridObject(secretHeroBlocker.Value.blocker, gridObject.gridPos, true);
            gridObject.BecomePoolableAndDisableComponents();
            Debug.Log("Spawning secret character blocker! " + secretHeroBlocker.Key);
            Singleton<PlayerManager>.Instance.SecretHeroBlockerSpawnedThisRun = true;
        }
    }
    
    public void BecomePoolableAndDisable()
    {
    }

    #endregion
}
