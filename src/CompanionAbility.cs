/*
 * Keeps at most one pooled companion with the player. While active from the pool, it listens for
 * the player's room entry and spawn events. Each event either moves the existing companion to the
 * player or creates a new one. When the companion returns to the pool, its own event clears the
 * reference, so the next event creates a fresh companion. The handlers are attached only in
 * BecomeActiveFromPool, so nothing reacts until that has run.
 */
using UnityEngine;

[RequireComponent(typeof(Player))]
public class CompanionAbility : MonoBehaviour, IPoolableComponent
{
    public CompanionBase CompanionPrefab;
    #region MonoBehaviour methods

    protected virtual void Awake()
    {
    }
    #endregion

    #region Public methods

    public void SpawnCompanion()
    {
        // This guard stops a second companion from being created while one is still held.
        if (this._companion)
        {
            return;
        }

        this._companion = ResourcesManager.InstantiatePoolable(this.CompanionPrefab, null, false, false, false, "Default");
        this._companion.SpawnAtOwner(this._player);
        this._companion.OnBecomePoolable += new PoolableObject.BecomePoolableHandler(OnCompanionBecamePoolable);
    }

    #endregion

    #region Private callbacks

    void OnPlayerEnterRoom(Room room)
    {
        this.OnSpawned();
    }

    void OnSpawned()
    {
        if (this._companion)
        {
            this._companion.SpawnAtOwner(this._player);
        }
        else
        {
            this.SpawnCompanion();
        }
    }

    void OnCompanionBecamePoolable(PoolableObject poolable)
    {
        _companion.OnBecomePoolable -= new PoolableObject.BecomePoolableHandler(OnCompanionBecamePoolable);
        _companion = null;
    }

    #endregion

    #region IPoolableComponent methods

    public void BecomePoolableAndDisable()
    {
        // The player is fetched here because Awake does not cache it.
        if (!this._player)
        {
            this._player = GetComponent<Player>();
        }
        this._player.OnEnterRoom -= new Player.EnterRoomHandler(OnPlayerEnterRoom);
        this._player.OnSpawned -= new Player.SpawnHandler(OnSpawned);

        if (this._companion)
        {
            this._companion.BecomePoolableAndDisableComponents();
        }
    }

    public void BecomeActiveFromPool()
    {
        if (!this._player)
        {
            this._player = GetComponent<Player>();
        }
        this._player.OnEnterRoom += new Player.EnterRoomHandler(OnPlayerEnterRoom);
        this._player.OnSpawned += new Player.SpawnHandler(OnSpawned);
    }

    #endregion

    private CompanionBase _companion;
    private Player _player;
}
