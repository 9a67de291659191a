using UnityEngine;

/// <summary>
/// The pool's containers: one under the inactive Pool object for each poolable id.
/// </summary>
public partial class ResourcesManager
{
    /// <summary>
    /// Returns the container holding the pooled copies with poolObj's id. The first call for an id
    /// makes it, named after the id, and registers it in poolTypeContainer.
    /// </summary>
    static Transform GetTypeContainer(PoolableObject poolObj)
    {
        Transform container;
        if (!Instance.poolTypeContainer.TryGetValue(poolObj.id, out container))
        {
            container = new GameObject(poolObj.id).transform;
            container.parent = Instance.poolContainer;
            Instance.poolTypeContainer.Add(poolObj.id, container);
            Instance.UpdateContainerName(container, poolObj);
        }
        return container;
    }
}
