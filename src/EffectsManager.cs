/*
 * Central singleton that creates visual effects by enum type and hands out shared effect
 * materials. SpawnEffectOverGridObject calls SpawnEffect, then moves the new effect to the top of
 * the grid object's health trigger and parents it there. Alert effects also play an interface
 * sound. Every effect starts as a child of this manager, so the manager must exist before any
 * spawn call.
 */
using UnityEngine;

public class EffectsManager : MonoBehaviour
{
    public static EffectsManager instance;

    [SerializeField, Header("Effect GameObjects")]
    private Transform stunEffectPrefab;
    [SerializeField]
    private Transform noStunEffectPrefab;
    [SerializeField]
    private VFXObject alertEffectPrefab;
    [SerializeField]
    private Transform haloEffectPrefab;

    [SerializeField, Header("Effect Materials")]
    private Material invincibilityEnemy;
    [SerializeField]
    private Material invincibilityPlayer;

    private void Awake()
    {
        // The first manager to wake claims the static slot. Any later copy destroys its whole
        // GameObject. Only a root object is kept across scene loads, since DontDestroyOnLoad works
        // on root GameObjects.
        if(instance == null)
        {
            instance = this;
        }

        if(instance != this)
        {
            Destroy(gameObject);
        }
        else if(transform.root == transform)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Spawns an effect over a gridObject of the given type
    /// </summary>
    /// <param name="type">The type of the effect</param>
    /// <param name="gridObject">The gridObject below the effect</param>
    /// <returns>The spawned effect</returns>
    public GameObject SpawnEffectOverGridObject(EffectType type, GridObject gridObject)
    {
        GameObject go = SpawnEffect(type);

        Health gridObjectHealth = gridObject.health;

        if(type == EffectType.Alert)
        {
            InterfaceSoundsList.Instance.enemyAlerted.Play();
        }

        if(gridObjectHealth != null && gridObjectHealth.healthTrigger != null)
        {
            // Asking the bounds for the point closest to one at height 200 above the object gives
            // the point on the top face above it. Example: bounds centred at (3,1,5) with extents
            // (0.5,1,0.5) and the object at (3,0,5) give (3,2,5).
            go.transform.position = (gridObjectHealth.healthTrigger.bounds).ClosestPoint(new Vector3(gridObject.transform.position.x, 200, gridObject.transform.position.z));
            // Parenting after positioning keeps the world position, so the effect then follows the
            // grid object.
            go.transform.parent = gridObject.transform;
        }
        else
        {
            Debug.LogWarning("Could not spawn effect " + go + " over " + gridObject + ", the object, health, or health trigger was null!");
        }

        return go;
    }

    /// <summary>
    /// Spawns an effect
    /// </summary>
    /// <param name="type">The type of the effect</param>
    /// <returns>The spawned effect</returns>
    public GameObject SpawnEffect(EffectType type)
    {
        switch(type)
        {
            case EffectType.Stun:
                return MitabexHelper.Instantiate(stunEffectPrefab, transform, dontDestroyOnLoad: false).gameObject;

            case EffectType.NoStun:
                return MitabexHelper.Instantiate(noStunEffectPrefab, transform, dontDestroyOnLoad: false).gameObject;

            case EffectType.Halo:
                return MitabexHelper.Instantiate(haloEffectPrefab, transform, dontDestroyOnLoad: false).gameObject;

            case EffectType.Alert:
                // Alert effects go through ResourcesManager.InstantiatePoolable on the Default
                // layer, unlike the other three types.
                return ResourcesManager.InstantiatePoolable<VFXObject>(alertEffectPrefab, transform, layer: "Default").gameObject;
            default:
                // The error uses this manager as its context object, and the caller gets null.
                Debug.LogError("Unknown or obsolete effect type " + type + "!", this);
                return null;
        }
    }

    /// <summary>
    /// Gets the material of an effect
    /// </summary>
    /// <param name="type">The material type</param>
    /// <returns>The material of the given type</returns>
    public Material GetEffectMaterial(EffectMaterialType type)
    {
        switch(type)
        {
            case EffectMaterialType.InvincibilityEnemy:
                // The serialized material asset is returned by reference, so every caller shares
                // one instance.
                return invincibilityEnemy;
            case EffectMaterialType.InvincibilityPlayer:
                return invincibilityPlayer;
            default:
                Debug.LogError("Unknown effect material " + type + "!");
                return null;
        }
    }
}
