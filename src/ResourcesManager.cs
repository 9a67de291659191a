/*
 * Loads every asset named in the "ResourceList" text asset into lookup lists and pre-instantiates
 * pooled copies, then hands out reused or new instances and trims oversized pools. One
 * scene-persistent instance owns the state: Awake sets it up, and PopulatePool runs either to
 * completion in edit mode or as a coroutine from Start in play mode. Population goes in order:
 * parse, load assets, raise onPoolReady, spawn pool copies, then raise onPoolPopulated and allow
 * clearing. Released objects pass through PreparePoolable into the "Wait" container, and a delayed
 * PoolAllObjects moves them into per-id containers under the inactive "Pool" object, where
 * InstantiatePoolable takes them back out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;

/// <summary>
/// ResourcesManager makes sure all the resources are populated. Attach this code to a GameObject, then instances any Poolable objects as a 'source' that can be cloned via the InstantiatePoolable function.
/// </summary>
[ExecuteInEditMode]
public partial class ResourcesManager : MonoBehaviour {

    static ResourcesManager _instance = null;
    public static ResourcesManager Instance {
        get {
            // Lazily creates a host GameObject when nothing has registered yet; its Awake then
            // claims the singleton slot.
            if (_instance == null)
            {
                _instance = new GameObject("Resources Manager").AddComponent<ResourcesManager>();
                _instance.transform.position = new Vector3(0,0,-100);
            }
            return _instance;
        }
    }
    public System.Action onPoolPopulated;
    public System.Action onPoolReady;
    public System.Action<float> onPoolProgress;

    /// <summary>
    /// Number of loaded or spawned items between progress reports and frame yields; each phase of
    /// PopulatePool resets it.
    /// </summary>
    int poolSpawnRate = 40;

    internal List<PoolableObject> basePoolableObjects;
    internal List<GridObject> gridObjects;
    internal List<VFXObject> vfxObjects;
    internal List<EnvironmentTheme> environments;
    internal HashSet<GameObjectList> lists;
    /// <summary>
    /// Filled with an empty list for every GridObjectType at the start of PopulatePool, so lookups
    /// by type fail until population has begun.
    /// </summary>
    internal Dictionary<GridObjectType, List<GridObject>> gridObjectTypesMapped = new Dictionary<GridObjectType, List<GridObject>>();
    /// <summary>
    /// Per-id cap on pooled copies, seeded from asset settings and raised by the overload clearing.
    /// </summary>
    internal Dictionary<string, int> poolMax = new Dictionary<string, int>();
    internal Dictionary<string, Transform> poolTypeContainer = new Dictionary<string, Transform>();
    internal bool populating = false;
    float poolStartTime = 0;

	//This is ordered since we might want to generate sectors etc.
	public List<RoomFragmentData> fragments;
    TextAsset resourceList;
    public bool Populated { get; private set; }

    [ReadOnly] public int pooled = 0;
    /// <summary>
    /// Counts fresh instantiations and drops by one for each copy destroyed by clearing; it is
    /// compared against needToClear.
    /// </summary>
    [ReadOnly] public int created = 0;
    [ReadOnly] public int poolReady = 0;
    /// <summary>
    /// When set, clearing runs whatever the value of created.
    /// </summary>
    [SerializeField] bool clearAlways = false;
    [SerializeField] int needToClear = 800;

    Transform waitContainer;
    Transform poolContainer;

    /// <summary>
    /// Becomes true only at the very end of PopulatePool, so clearing cannot start while the pool
    /// is still being filled.
    /// </summary>
    bool canClearPool;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        // Any second manager, including one made by the Instance getter before a scene copy wakes,
        // destroys itself and skips all setup.
        if (_instance != this) 
        {
            if (Application.isPlaying)
            {
                GameObject.Destroy(gameObject);
            }
            else
            {
                GameObject.DestroyImmediate(gameObject);
            }
            return;
        }

        // Only a root object can be kept across scene loads.
        if (this.transform.root == this.transform)
        {
            DontDestroyOnLoad(this);
        }
        resourceList = Resources.Load<TextAsset>("ResourceList");
		fragments = new List<RoomFragmentData>();
        gridObjects = new List<GridObject>();
        vfxObjects = new List<VFXObject>();
        basePoolableObjects = new List<PoolableObject>();
        environments = new List<EnvironmentTheme>();
        lists = new HashSet<GameObjectList>();

        waitContainer = new GameObject("Wait").GetComponent<Transform>();
        waitContainer.parent = this.transform;

        poolContainer = new GameObject("Pool").GetComponent<Transform>();
        poolContainer.parent = this.transform;

        // Keeping the pool parent inactive leaves everything stored beneath it inactive in the
        // hierarchy.
        poolContainer.gameObject.SetActive(false);

        if (Application.isEditor && !Application.isPlaying)
        {
            // Draining the enumerator by hand runs the whole load in this frame; the nested
            // UpdateProgress enumerators are yielded as values and not stepped, so their progress
            // work does not run on this path.
            var enumer = PopulatePool();
            while (enumer.MoveNext()) ;
        }
    }

    int frameCount = 0;
    int totalFrameCount = 0;
    float loadTime = 0;
    void Start() {
        // The guards stop a second run when the edit-mode load already ran or a coroutine is in
        // progress.
        if (Application.isPlaying && !Populated && !populating)
        {
            StartCoroutine(PopulatePool());
        }
    }

    void Update()
    {
        // frameCount is reset at each logged loading phase, while totalFrameCount keeps running
        // for the final total.
        frameCount++;
        totalFrameCount++;
    }

    public void UpdateCounter() {
    }

    public void UpdateContainerName(Transform container, PoolableObject poolObj)
    {
    }

    float progress = 0;
    float progressRange = 0;
    /// <summary>
    /// A negative argument closes the current phase: its whole range is folded into progress and
    /// the report shows the new total. Otherwise the report is progress plus subProgress scaled by
    /// the phase range, e.g. progress 0.01, range 0.4, subProgress 0.5 gives 0.21.
    /// </summary>
    IEnumerator UpdateProgress(float subProgress = -1)
    {
        if (subProgress < 0)
        {
            progress += progressRange;
            progressRange = 0;
            subProgress = 0;
        }
        if (onPoolProgress != null)
        {
            onPoolProgress(subProgress * progressRange + progress);
        }
        yield return null;

    }

    IEnumerator PopulatePool()
    {
        populating = true;
        int count = 0;
        int totalToSpawn = 0;

        yield return UpdateProgress();

        // Each progressRange is the share of the bar the following phase may fill, and the values
        // add up to the whole bar: 0.01, 0.4, 0.15, 0.05, then the remainder.
        progressRange = 0.01f;

        var loadingTime = PlayerPrefs.GetFloat("loadingTime");
        loadTime = Time.unscaledTime;
        foreach (GridObjectType type in Enum.GetValues(typeof(GridObjectType)))
        {
            gridObjectTypesMapped[type] = new List<GridObject>();
        }


        Dictionary<PoolableObject, int> toSpawn = new Dictionary<PoolableObject, int>();

        // The root holds a total "Count" plus one array per ResourceType name. Fragment entries
        // are JSON, and all other entries are Resources paths.
        JObject allData = (JObject)JsonConvert.DeserializeObject(resourceList.text);
        int allResCount = allData["Count"].Value<int>();
        progress += progressRange;
        if (onPoolProgress != null)
        {
            onPoolProgress(progress);
        }

        yield return null;

        progressRange = 0.4f;

        poolSpawnRate = 10;
        JArray fragmentList = (JArray)allData[ResourceType.RoomFragmentData.ToString()];
        foreach (JValue v in fragmentList)
        {
            RoomFragmentData fragment = JsonConvert.DeserializeObject<RoomFragmentData>(v.ToString());
            fragments.Add(fragment);
            count++;
            if (count % poolSpawnRate == 0)
            {
                // The fraction is a running count over all resources, not over this array, scaled
                // into the current phase range.
                yield return UpdateProgress( (float)count / allResCount);
            }
        }

        poolSpawnRate = 10;
        JArray gridObjectList = (JArray)allData[ResourceType.GridObject.ToString()];
        foreach (JValue v in gridObjectList)
        {
            GridObject obj = Resources.Load<GridObject>(v.ToString());
            if (obj == null)
            {
                Debug.LogError("Resource not found : "+v.ToString());
            }
            else
            {
                gridObjects.Add(obj);

                if (obj.type == GridObjectType.Undecided)
                {
                    Debug.LogWarning("Undecided : "+obj);
                }

                // In production builds without cheats, unfinished objects stay in gridObjects but
                // are left out of the per-type map.
                if (
                    (LootyEnvironment.isProductionBuild && !LootyEnvironment.isUseCheats) ? !obj.unfinished : true)
                {

                    gridObjectTypesMapped[obj.type].Add(obj);
                }
                if (obj.canSpawn)
                {
                    // An override above zero schedules that many copies and raises the cap to
                    // match, e.g. override 5 with max 3 spawns 5 and caps at 5. A max alone sets
                    // only the cap. Dictionary.Add throws if the same asset is listed twice.
                    if (obj.overridePoolAmount > 0 || obj.maxPoolAmount > 0)
                    {
                        if (obj.overridePoolAmount > 0)
                        {
                            toSpawn.Add(obj, obj.overridePoolAmount);
                            totalToSpawn += obj.overridePoolAmount;
                            if (obj.overridePoolAmount > obj.maxPoolAmount)
                            {
                                obj.maxPoolAmount = obj.overridePoolAmount;
                            }
                        }
                        if (obj.maxPoolAmount > 0)
                        {
                            // The cap is keyed by id, so objects sharing an id overwrite each
                            // other's cap.
                            poolMax[obj.id] = obj.maxPoolAmount;
                        }
                    }
                }
                count++;
                if (count % poolSpawnRate == 0)
                {
                    yield return UpdateProgress((float)count / allResCount);
                }
            }

        }

        if (gridObjectTypesMapped[GridObjectType.Undecided].Count > 0)
        {
            Debug.LogWarning("Found " + gridObjectTypesMapped[GridObjectType.Undecided].Count + " undecided GridObject types... ");
        }


        // Closes the 0.4 range that covered fragments and grid objects; VFX, poolables, themes and
        // lists then share 0.15.
        yield return UpdateProgress();
        progressRange = 0.15f;
        poolSpawnRate = 20;
        JArray vfxObjectList = (JArray)allData[ResourceType.VFXObject.ToString()];
        foreach (JValue v in vfxObjectList)
        {
            VFXObject obj = Resources.Load<VFXObject>(v.ToString());
            if (obj == null)
            {
                Debug.LogError("Resource not found : " + v.ToString());
            }
            else
            {
                vfxObjects.Add(obj);
                if (obj.canSpawn)
                {
                    if (obj.overridePoolAmount > 0 || obj.maxPoolAmount > 0)
                    {
                        if (obj.overridePoolAmount > 0)
                        {
                            toSpawn.Add(obj, obj.overridePoolAmount);
                            totalToSpawn += obj.overridePoolAmount;
                            if (obj.overridePoolAmount > obj.maxPoolAmount)
                            {
                                obj.maxPoolAmount = obj.overridePoolAmount;
                            }
                        }
                        if (obj.maxPoolAmount > 0)
                        {
                            poolMax[obj.id] = obj.maxPoolAmount;
                        }
                    }
                }
                count++;
                if (count % poolSpawnRate == 0)
                {
                    yield return UpdateProgress((float)count / allResCount);
                }
            }
        }

        JArray poolableObjectList = (JArray)allData[ResourceType.PoolableObject.ToString()];
        foreach (JValue v in poolableObjectList)
        {
            PoolableObject obj = Resources.Load<PoolableObject>(v.ToString());
            if(obj == null) {
                Debug.LogError("Resource not found : " + v.ToString());
            }
            else
            {
                basePoolableObjects.Add(obj);
                if (obj.canSpawn)
                {
                    if (obj.overridePoolAmount > 0 || obj.maxPoolAmount > 0)
                    {
                        if (obj.overridePoolAmount > 0)
                        {
                            toSpawn.Add(obj, obj.overridePoolAmount);
                            totalToSpawn += obj.overridePoolAmount;
                            if (obj.overridePoolAmount > obj.maxPoolAmount)
                            {
                                obj.maxPoolAmount = obj.overridePoolAmount;
                            }
                        }
                        if (obj.maxPoolAmount > 0)
                        {
                            poolMax[obj.id] = obj.maxPoolAmount;
                        }
                    }
                }
                count++;
                if (count % poolSpawnRate == 0)
                {
                    yield return UpdateProgress((float)count / allResCount);
                }

            }
        }

        JArray themeList = (JArray)allData[ResourceType.EnvironmentTheme.ToString()];
        foreach (JValue v in themeList)
        {
            EnvironmentTheme obj = Resources.Load<EnvironmentTheme>(v.ToString());
            if (obj == null)
            {
                Debug.LogError("Resource not found : " + v.ToString());
            }
            else
            {
                environments.Add(obj);
                count++;
                if (count % poolSpawnRate == 0)
                {
                    yield return UpdateProgress((float)count / allResCount);
                }
            }

        }


        JArray gameObjectList = (JArray)allData[ResourceType.GameObjectList.ToString()];
        foreach (JValue v in gameObjectList)
        {
            GameObjectList obj = Resources.Load<GameObjectList>(v.ToString());
            if (obj == null)
            {
                Debug.LogError("Resource not found : " + v.ToString());
            }
            else
            {
                lists.Add(obj);
                count++;
                if (count % poolSpawnRate == 0)
                {
                    yield return UpdateProgress((float)count / allResCount);
                }
            }

        }

        // Edit mode ends after asset loading, so no copies are spawned and Populated stays false
        // there.
        if (Application.isEditor && !Application.isPlaying)
        {
            yield break;
        }
        yield return UpdateProgress();
        progressRange = 0.05f;


		float dt = Time.unscaledTime - loadTime;
		Debug.LogWarning("[Loading] Prepare: " + frameCount + " frames, took " + dt.ToString("N2") + " seconds, fps " + frameCount / dt);
		frameCount = 0;
		loadingTime += dt;
		loadTime = Time.unscaledTime;

        // Raised once every list is loaded, before any pool copies exist.
        if (onPoolReady != null)
        {
            onPoolReady();
        }

        yield return UpdateProgress();
        poolStartTime = Time.unscaledTime;

        int totalSoFar = 0;

        List<PoolableObject> allPooled = new List<PoolableObject>();

		frameCount = 0;
		dt = Time.unscaledTime - loadTime;
		loadingTime += dt;
		loadTime = Time.unscaledTime;
		// The spawn phase takes whatever is left of the bar, e.g. 1 - 0.61 = 0.39 after the
		// earlier phases.
		progressRange = 1 - progress;
        poolSpawnRate = 20;

        // The keys are snapshotted into a list so they can be walked by index.
        List<PoolableObject> poolableKeys = toSpawn.Keys.ToList();
        for (int p = 0; p < poolableKeys.Count; p++)
        {
            var poolable = poolableKeys[p];
            for (int i = 0; i < toSpawn[poolable]; i++)
            {
                // Copies go under the Wait container and wait for a PoolAllObjects pass to reach
                // their type containers.
                PoolableObject result = InstantiatePoolable(poolable, waitContainer, false, false, false, "Default");
                result.BecomePoolableAndDisableComponents();
                allPooled.Add(result);
                totalSoFar++;
                if (totalSoFar % poolSpawnRate == 0)
                {
                    // When nothing is scheduled, totalToSpawn is zero and this loop body never
                    // runs.
                    yield return UpdateProgress((float)totalSoFar / totalToSpawn);
                }
            }

        }

		dt = Time.unscaledTime - loadTime;
		Debug.LogWarning("[Loading] Complete: " + frameCount + " frames, took " + dt.ToString("N2") + " seconds, fps " + frameCount / dt);
		frameCount = 0;
		loadingTime += dt;
		loadTime = Time.unscaledTime;

		Debug.LogWarning("[Loading] Total " + totalFrameCount + " frames, took " + loadingTime.ToString("N2") + " seconds");

		yield return UpdateProgress();

		populating = false;
		 Populated = true;
		Debug.LogWarning("Pool populated! Total: " + totalSoFar + ", took " + (Time.unscaledTime - poolStartTime).ToString("N2") + " seconds");
        if (onPoolPopulated != null) { onPoolPopulated(); }

        canClearPool = true;
    }

    /// <summary>
    /// Set while a PoolAllObjects callback is pending, so many releases in a row schedule only one
    /// pass.
    /// </summary>
    static bool waitingPoolAllObjects = false;


    static void PoolAllObjects()
    {
        PoolableObject[] pooled = Instance.waitContainer.GetComponentsInChildren<PoolableObject>();
        foreach (var poolObj in pooled)
        {
            Transform container = GetTypeContainer(poolObj);
            // The indexer throws unless poolTypeContainer already holds an entry for the object's
            // id.
            poolObj.transform.SetParent(Instance.poolTypeContainer[poolObj.id], false);
        }
        // Cleared last, so the next PreparePoolable schedules a fresh pass.
        waitingPoolAllObjects = false;
    }

    public static void PoolAllObjectsAndClearOverload(float delay = 5)
    {
        // The pending batched pass is cancelled and run now instead, so nothing is left under Wait
        // before the counts are checked.
        CoAnimator.CancelAnimation("PoolAllObjects");
        PoolAllObjects();

        if (!Instance.canClearPool)
        {
            return;
        }
        if (!Instance.clearAlways && Instance.created < Instance.needToClear)
        {
            return;
        }
        CoAnimator.Callback(() =>
        {
            try
            {
                int cleared = 0;

                foreach (var kvp in Instance.poolTypeContainer)
                {
                    Transform container = kvp.Value;
                    if (container != null)
                    {
                        if (!Instance.poolMax.ContainsKey(kvp.Key))
                        {
                            // A type with no recorded cap gets a third of its current size, e.g. 9
                            // children give a cap of 3 and 6 are destroyed.
                            Instance.poolMax[kvp.Key] = (container.childCount / 3);
                        }

                        if (container.childCount > Instance.poolMax[kvp.Key])
                        {
                            // The cap only ratchets upward to a third of the current size and
                            // stays raised. For example, 30 children with cap 4 become cap 10, and
                            // children 29 down to 10 are destroyed.
                            if (Instance.poolMax[kvp.Key] < container.childCount/3)
                            {
                                Instance.poolMax[kvp.Key] = (container.childCount / 3);
                            }
                            // The loop walks backward so destroying children does not shift the
                            // indices still to be visited.
                            for (int i = container.childCount - 1; i >= Instance.poolMax[kvp.Key]; i--)
                            {
                                var child = container.GetChild(i);
                                PoolableObject poolableComponent = child.GetComponent<PoolableObject>();
                                // Children without the component or not flagged poolable are
                                // skipped, so a container can remain above its cap.
                                if (poolableComponent != null && poolableComponent.poolable)
                                {
                                    // Destroy is deferred to the end of the frame; detaching first
                                    // keeps the doomed child from being handed out by
                                    // InstantiatePoolable as child 0 meanwhile.
                                    child.parent = null;
                                    GameObject.DestroyObject(child.gameObject);
                                    Instance.created--;
                                    cleared++;
                                }
                            }
                        }
                    }
                }

                Debug.Log("ClearOverload : " + cleared);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so the delayed callback never throws out.
                Debug.LogError("ClearOverload : " + e.Message);
            }

        }, delay);
    }

    public static void PreparePoolable<T>(T poolable) where T : PoolableObject, IPoolable
    {

        // An object whose grandparent is the Pool container already sits in a type container and
        // needs nothing more.
        if (poolable.transform.parent != null && poolable.transform.parent.parent != null && poolable.transform.parent.parent == Instance.poolContainer)
        {
            return;
        }

        poolable.transform.SetParent(Instance.waitContainer, false);
        // The object is moved down and put on the "PooledAndInvisible" layer while it waits for
        // the batched pass.
        poolable.transform.localPosition += Vector3.down * 30f;
        MitabexHelper.SetLayerRecursively(poolable, LayerMask.NameToLayer("PooledAndInvisible"));
        if (!waitingPoolAllObjects)
        {
            waitingPoolAllObjects = true;
            CoAnimator.CallbackNamed("PoolAllObjects", PoolAllObjects, 2);
        }
    }

    public static List<GridObject> GetAllGridObjectsOfType(GridObjectType type)
    {
        // Returns the live list held in the map, not a copy, so changes by callers affect later
        // lookups.
        return Instance.gridObjectTypesMapped[type];
    }

    public static List<GridObject> GetAllGridObjects()
    {
        return Instance.gridObjects;
    }

    public static List<Player> GetAllPlayers()
    {
        return GetAllGridObjectsOfType(GridObjectType.Player).Select(x =>
        {
            return x.GetComponent<Player>();
        }).Where(x => !x.name.StartsWith("_")).ToList();
    }

    public static EnvironmentTheme GetEnvironmentFromId(string id)
    {
        // An empty id quietly yields null, while an unknown id logs an error and also yields null.
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        EnvironmentTheme environment = Instance.environments.Where(x => x.id == id).FirstOrDefault();
        if (environment == null)
        {
            Debug.LogError("Could not find environment for id: " + id);
        }
        return environment;
    }

    public static GameObjectList GetListWithName(string listName)
    {
        // Linear scan of a set, so if names repeat, which match is returned is not fixed.
        foreach (var list in Instance.lists)
        {
            if (list.name == listName)
            {
                return list;
            }
        }
        return null;
    }



    /// <summary>
    /// Spawns a duplicate of the poolable object passed in. This will instantly SetActive(true) the object, so make sure it is in the right state before being called.
    /// </summary>
    /// <param name="prefab">The poolable object to instantiate</param>
    /// <param name="container">A parent transform that will contain the new object. Defaults to null/World origin location.</param>
    /// <param name="layer">Layer to put the poolable in</param>
    /// <returns>New instance of the object</returns>
    public static T InstantiatePoolable<T>(T prefab, Transform container = null, bool resetPosition = false, bool resetRotation = false, bool resetScale = false, string layer = "Default") where T : PoolableObject, IPoolable
    {
        if (prefab == null)
        {
            Debug.LogError("Attempting to instantiate null poolable prefab!");
            return null;
        }

        Transform typeContainer = GetTypeContainer(prefab);
        T item = null;

        // Only the first child is tried; if it lacks a T component, a new instance is made and
        // that child stays pooled.
        if (typeContainer.childCount > 0)
        {
            item = typeContainer.GetChild(0).GetComponent<T>();
        }

        if (item != null)
        {
            Instance.pooled++;
            // Reparenting is done before ResetLocal, so the reset flags apply relative to the new
            // container.
            item.transform.parent = container;
            MitabexHelper.ResetLocal(item, resetPosition, resetRotation, resetScale);
            item.BecomeActiveFromPool();
        }
        else
        {
            // Fresh instances raise created, which is what eventually lets overload clearing run.
            Instance.created++;
            item = MitabexHelper.Instantiate(prefab, container, resetPosition, resetRotation, resetScale);
            item.BecomeActiveFromPool();
        }

        MitabexHelper.SetLayerRecursively(item, LayerMask.NameToLayer(layer));
        return item;

    }

}
