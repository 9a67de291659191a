/// <summary>
/// Classifies grid object types for spawning. Undecided, player, projectile and effect-tile types
/// are not spawnable. Only bosses and traps allow custom spawnables, and only decorations allow
/// list-or-custom spawning.
/// </summary>
public static class GridObjectTypeExtensions {
    public static bool IsSpawnable(this GridObjectType type) {
        return type != GridObjectType.Undecided && type != GridObjectType.Player && type != GridObjectType.Projectile && type != GridObjectType.EffectTile;
    }

    public static bool CanSpawnCustomSpawnable(this GridObjectType type) {
        return type == GridObjectType.Boss || type == GridObjectType.Trap;
    }

    public static bool CanSpawnListOrCustom(this GridObjectType type) {
        return type == GridObjectType.Decoration;
    }
}
