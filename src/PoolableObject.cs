using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of everything ResourcesManager pools. BecomePoolableAndDisableComponents hands the object
/// back to the pool and BecomeActiveFromPool takes it out again; each passes the news on to the
/// IPoolableComponents on this object and its children, and to any registered later.
/// </summary>
public class PoolableObject : MonoBehaviour, IPoolable
{
	[Header("Pool Settings")]
	[SerializeField]
	[Tooltip("Names this object's pool, so copies of one prefab share a container. Must be unique.")]
	private string _id;
	[Tooltip("Uncheck to keep this object out of random spawns and the pool's head start.")]
	public bool canSpawn = true;
	[Tooltip("Most pooled copies kept when the pool is cleared; 0 leaves it to the pool.")]
	public int maxPoolAmount;
	[Tooltip("Copies made while the game loads, ready before the first spawn.")]
	public int overridePoolAmount;

	public delegate void BecomePoolableHandler(PoolableObject poolable);

	/// <summary>
	/// Raised each time this object goes back to the pool.
	/// </summary>
	public event BecomePoolableHandler OnBecomePoolable;

	protected bool started;

	private List<IPoolableComponent> poolableComponents = new List<IPoolableComponent>();

	public string id
	{
		get { return _id; }
	}

	/// <summary>
	/// True from BecomePoolableAndDisableComponents until BecomeActiveFromPool: the object is
	/// waiting in the pool and belongs to nothing.
	/// </summary>
	public bool poolable { get; private set; }

	protected virtual void Awake()
	{
		poolableComponents = new List<IPoolableComponent>(GetComponentsInChildren<IPoolableComponent>(true));
	}

	protected virtual void Start()
	{
		started = true;
	}

	public void AddPoolableComponent(IPoolableComponent component)
	{
		poolableComponents.Add(component);
	}

	public void RemovePoolableComponent(IPoolableComponent component)
	{
		poolableComponents.Remove(component);
	}

	public virtual void BecomePoolableAndDisableComponents()
	{
		poolable = true;
		// A copy, since a component may remove itself while it is told.
		foreach (IPoolableComponent component in poolableComponents.ToArray())
		{
			component.BecomePoolableAndDisable();
		}
		if (OnBecomePoolable != null)
		{
			OnBecomePoolable(this);
		}
		ResourcesManager.PreparePoolable(this);
	}

	/// <summary>
	/// Activates the object and resets its components for a new use.
	/// </summary>
	public virtual void BecomeActiveFromPool()
	{
		poolable = false;
		gameObject.SetActive(true);
		foreach (IPoolableComponent component in poolableComponents.ToArray())
		{
			component.BecomeActiveFromPool();
		}
	}
}
