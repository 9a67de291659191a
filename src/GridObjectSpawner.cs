/*
 * Places a spawn point on a grid and records what kind of object it should spawn: a type, a list
 * of options, or one custom GridObject. Outside play mode, Update compares the transform, spawn
 * settings and gizmo tint with values recorded on the previous frame. Any change saves the nearest
 * parent RoomFragment. LoadData and GetData move the state, and the optional attack timer,
 * wireless broadcaster and wireless receiver components, to and from a GridObjectSpawnerData.
 * After a load, ResetRecords refreshes the recorded values so the loaded state is not saved
 * straight back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Requires a SnapToGrid to ensure that the spawned object is properly centered
/// </summary>
[RequireComponent(typeof(SnapToGrid))]
[SelectionBase]
[ExecuteInEditMode]
public class GridObjectSpawner : MonoBehaviour {

    public GridObjectType type;
    public GameObjectList spawnableOptions;
    public GridObject customSpawnable;

    // Transient values
    [HideInInspector]
    public bool needsSaving;
    /// <summary>
    /// When this holds a value, RecolorGhost tints the ghost with it. When it is null, the ghost's
    /// stored materials are put back.
    /// </summary>
    [HideInInspector]
    public Color? overwriteGizmoColor;
    /// <summary>
    /// Last seen tint. Nullable equality in Update treats two nulls as equal, so an unset tint
    /// never counts as a change.
    /// </summary>
    private Color? prevOverwriteColor;
    /// <summary>
    /// Identifier for this spawner. Awake generates one if it is empty, and LoadData replaces it
    /// with the saved id.
    /// </summary>
    [HideInInspector]
    public string id;

    private GameObject currentPrefab;
    private Transform currentGhost;

    /// <summary>
    /// Values seen on the previous editor frame; Update compares against these to decide whether
    /// something changed.
    /// </summary>
    Vector3 lastPos;
    Quaternion lastRot;
    float lastChance;
    GridObjectType lastType;
    GridObject lastCustomSpawnable;
    GameObjectList lastSpawnableOptions;

    /// <summary>
    /// Maps each ghost renderer to the material it had before any tint, so the tint can be undone.
    /// </summary>
    private Dictionary<Renderer, Material> originalMaterials = new Dictionary<Renderer, Material>();

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so every Monster spawner is generic, but a Treasure
    /// spawner is generic only when spawnableOptions is null. A Treasure spawner with an options
    /// list is not generic.
    /// </summary>
    public bool isGeneric { get { return type == GridObjectType.Monster || type == GridObjectType.Treasure && spawnableOptions == null; } }

    private void Awake() {
        // The id is only generated when missing, so a serialized or loaded id is kept across
        // reloads.
        if (string.IsNullOrEmpty(id)) {
            id = Guid.NewGuid().ToString();
        }
        // Destroy any current children that claim to be the ghost
        for (int i = transform.childCount - 1; i >= 0; i--) {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        // Records the current values so the first editor frame does not count them as changes.
        ResetRecords();
    }

    private void ResetRecords() {
        lastType = type;
        lastCustomSpawnable = customSpawnable;
        lastSpawnableOptions = spawnableOptions;
        lastPos = transform.localPosition;
        lastRot = transform.rotation;
    }

    void Start() {
        RedrawGhost();
    }

    public void Update() {
        // All change tracking runs only outside play mode.
        if (!Application.isPlaying) {
            var colorHasChanged = prevOverwriteColor != overwriteGizmoColor;
            if (colorHasChanged) {
                prevOverwriteColor = overwriteGizmoColor;
                RecolorGhost();
                needsSaving = true;
            }
            // Do nothing during play
            if (lastPos != transform.localPosition) {
                lastPos = transform.localPosition;
                needsSaving = true;
            }
            if (lastRot != transform.rotation) {
                lastRot = transform.rotation;
                needsSaving = true;
            }
            
            if (lastType != type) {
                lastType = type;
                needsSaving = true;
                RedrawGhost();
            }
            if (lastCustomSpawnable != customSpawnable) {
                lastCustomSpawnable = customSpawnable;
                needsSaving = true;
                RedrawGhost();
            }
            if (lastSpawnableOptions != spawnableOptions)
            {
                lastSpawnableOptions = spawnableOptions;
                needsSaving = true;
                RedrawGhost();
            }
            // A room save only happens when a parent RoomFragment is found. The flag is cleared
            // either way, so one edit does not cause a save on every later frame.
            if (needsSaving) {
                var roomFrag = MitabexHelper.GetComponentInParents<RoomFragment>(this);
                if (roomFrag) roomFrag.SaveData(true);
                needsSaving = false;
            }
        }
    }

    private void RedrawGhost() {
        if (Application.isPlaying) return;
    }

    private void DrawPrefab(GameObject newGhost) {
        if (!Application.isPlaying) {
            originalMaterials.Clear();
            if (currentGhost != null) {
                DestroyImmediate(currentGhost.gameObject);
                // Destroy any current children that claim to be the ghost
                for (int i = transform.childCount - 1; i >= 0; i--) {
                    DestroyImmediate(transform.GetChild(i).gameObject);
                }
            }
            currentPrefab = newGhost;
            currentGhost = new GameObject("Spawn Ghost").transform;
            currentGhost.gameObject.AddComponent<FollowInEditor>().target = transform;
            currentGhost.gameObject.AddComponent<SnapToGrid>();
            Transform preview = MitabexHelper.Instantiate(newGhost.transform, currentGhost, true, true, true);
            // Turn off all behaviours on the ghost
            foreach (Behaviour behaviour in preview.GetComponentsInChildren<Behaviour>()) {
                behaviour.enabled = false;
            }
            foreach (Renderer renderer in preview.GetComponentsInChildren<Renderer>()) {
                // Keys are the ghost copies' renderers, which RecolorGhost looks up to restore.
                originalMaterials.Add(renderer, renderer.sharedMaterial);
            }
            currentGhost.gameObject.AddComponent(typeof(DestroyOnLoad));
            currentGhost.name = "Spawner Ghost!";
            currentGhost.gameObject.hideFlags = HideFlags.HideInHierarchy;
            MitabexHelper.SetLayerRecursively(currentGhost, LayerMask.NameToLayer("EditorShit"));
            RecolorGhost();
        }
    }

    private void RecolorGhost() {
        if(currentGhost == null) {
            return;
        }
        // With a tint set, each renderer gets a new Material copied from its current one and
        // recolored. Without a tint, only renderers found in originalMaterials are restored; any
        // others keep their current material.
        Renderer[] renderers = currentGhost.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers) {
            if (overwriteGizmoColor != null) {
                Material mat = new Material(renderer.sharedMaterial);
                mat.color = overwriteGizmoColor.Value;
                renderer.sharedMaterial = mat;
            } else if (originalMaterials.ContainsKey(renderer)) {
                renderer.sharedMaterial = originalMaterials[renderer];
            }
        }
    }
    
    public IntVector2 GetGridPosFromPosition() {
        // Uses the local X and Z position. LoadData writes position[0] to X and position[1] to Z,
        // so a saved grid position loads back on the same axes.
        return transform.localPosition.ToIntVector2XZ();
    }

    public void LoadData(GridObjectSpawnerData data) {
        this.id = data.id;
        this.type = data.type;
        // Height is always set to 0 on load, so only the horizontal grid position is kept.
        transform.localPosition = new Vector3(data.position[0], 0, data.position[1]);
        transform.rotation = Quaternion.Euler(data.rotation[0], data.rotation[1], data.rotation[2]);
        this.spawnableOptions = data.GetSpawnableList();
        this.customSpawnable = data.GetCustomSpawnable();

        // The three optional components follow the same rule. If the data has no entry, an
        // existing component is removed. If it has one, the component is added when missing and
        // then loaded.
        CustomAttackTimer cat = GetComponent<CustomAttackTimer>();
        if (data.customAttackTimerData == null) {
            if (cat != null) Destroy(cat);
        } else {
            if (cat == null) {
                cat = gameObject.AddComponent<CustomAttackTimer>();
            }
            cat.LoadData(data.customAttackTimerData);
        }

        CustomWirelessBroadcaster cwb = GetComponent<CustomWirelessBroadcaster>();
        if (data.customBroadcasterData == null) {
            if (cwb != null) Destroy(cwb);
        } else {
            if (cwb == null) {
                cwb = gameObject.AddComponent<CustomWirelessBroadcaster>();
            }
            cwb.LoadData(data.customBroadcasterData);
        }

        CustomWirelessReceiver cwr = GetComponent<CustomWirelessReceiver>();
        if (data.customReceiverData == null) {
            if (cwr != null) Destroy(cwr);
        } else {
            if (cwr == null) {
                cwr = gameObject.AddComponent<CustomWirelessReceiver>();
            }
            cwr.LoadData(data.customReceiverData);
        }
        // Without this step, the loaded type, lists and transform would differ from the recorded
        // values, and the next editor Update would save the room straight back.
        ResetRecords();
    }

    public GridObjectSpawnerData GetData() {
        CustomAttackTimer cat = GetComponent<CustomAttackTimer>();
        CustomWirelessBroadcaster cwb = GetComponent<CustomWirelessBroadcaster>();
        CustomWirelessReceiver cwr = GetComponent<CustomWirelessReceiver>();
        // A missing optional component is saved as null. LoadData then reads that null as the cue
        // to remove the component.
        CustomAttackTimerData attackTimerData = cat != null ? cat.GetData() : null;
        WirelessBroadcasterData broadcasterData = cwb != null ? cwb.GetData() : null;
        WirelessReceiverData receiverData = cwr != null ? cwr.GetData() : null;
        // Euler angles are rounded to whole degrees before saving. For example, a Y rotation of
        // 89.6 is saved as 90.
        Vector3 rotation = new Vector3(Mathf.RoundToInt(transform.rotation.eulerAngles.x), Mathf.RoundToInt(transform.rotation.eulerAngles.y), Mathf.RoundToInt(transform.rotation.eulerAngles.z));
        return new GridObjectSpawnerData(id, GetGridPosFromPosition(), rotation, type, isGeneric, spawnableOptions, customSpawnable, attackTimerData, receiverData, broadcasterData);
    }
}
