/*
 * Creates one instance of a prefab under or beside this object, then resets its transform and
 * layer as the inspector flags say. Start spawns automatically unless manualSpawn is set. Other
 * code can call SpawnManual with any prefab. Each call first destroys the previous spawn through
 * ClearSpawn, so only one spawned object is tracked at a time.
 */
using UnityEngine;

// Instantiates a prefab as a child at runtime.
public class SpawnPrefabOnStart : MonoBehaviour {

    public GameObject Prefab;
    public bool manualSpawn = false;

    //whether to add a prefab as a child of this transform
    public bool AsChild = true;

    public bool setLocalPosZero = true, setLocalRotationIdentity = true, setLocalScaleOne = true;

    public bool setLayer = true;

    public bool SetCustomLocalPos = false;
    public Vector3 CustomLocalPos;

    GameObject currentGameObject;

    // Use this for initialization
    protected virtual void Start ()
    {
        if (!manualSpawn && Prefab != null)
            SpawnManual(Prefab);
    }

    public virtual void SpawnManual(GameObject prefab)
    {
        ClearSpawn();

        currentGameObject = Instantiate(prefab, transform.position, Quaternion.identity);

        // Removing "(Clone)" makes the spawned object's name match the prefab's name.
        currentGameObject.name = currentGameObject.name.Replace("(Clone)", string.Empty);

        // With AsChild false, the spawn becomes a sibling of this object. Passing false keeps the
        // spawn's local values under its new parent.
        if (AsChild)
            currentGameObject.transform.SetParent (transform, false);
        else
            currentGameObject.transform.SetParent (transform.parent, false);

        if (setLocalPosZero)
            currentGameObject.transform.localPosition = Vector3.zero;

        if (setLocalScaleOne)
            currentGameObject.transform.localScale = Vector3.one;

        if (setLocalRotationIdentity)
            currentGameObject.transform.localRotation = Quaternion.identity;

        if (setLayer)
            currentGameObject.transform.SetLayerRecursively(this.gameObject.layer);

        if (SetCustomLocalPos)
        {
            // The UI check is made on this object's transform, and the custom position is then set
            // as the spawn's anchoredPosition.
            if ((transform) is RectTransform)
                ((currentGameObject.transform) as RectTransform).anchoredPosition = CustomLocalPos;
            else
                currentGameObject.transform.localPosition = CustomLocalPos;
        }
    }

    public virtual void ClearSpawn()
    {
        if (currentGameObject != null)
            Destroy (currentGameObject);

        currentGameObject = null;
    }
}
