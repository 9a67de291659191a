/// <summary>
/// Contracts for pooled objects and pooled components, companions, tiered components and audio
/// loaders; both pool contracts pair a disable-into-pool call with a reactivate call.
/// </summary>
public interface IPoolable
{
    string id { get; }
    bool poolable { get; }
    void BecomePoolableAndDisableComponents();
    void BecomeActiveFromPool();
}

public interface IPoolableComponent
{
    void BecomePoolableAndDisable();
    void BecomeActiveFromPool();
}

public interface ICompanion
{
    void SpawnAtOwner(Player player);
    void RemoveOwner();
}

public interface ITieredComponent
{
    void SetStats(TieredStats stats);
    int GetTier();
}

public interface IUsesAudioResource
{
    bool LoadData();
}
