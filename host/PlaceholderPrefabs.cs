using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blank placeholder prefabs that the shipped ResourceList names: GameObjects carrying the game's
/// own components, with no art. They sit under the host's inactive prefab root, as assets do.
/// </summary>
public static class PlaceholderPrefabs
{
	public static readonly string[] StartingHeroes = { "knight" };
	public const string RandomHeroId = "random";
	public const string CoinId = "coin";

	public static EnvironmentTheme Dungeon { get; private set; }
	public static GridObject Boss { get; private set; }

	static Transform root;

	public static void Register(Transform prefabRoot)
	{
		root = prefabRoot;
		Hero("Prefabs/Heroes/Knight", "Knight", "knight");
		Hero("Prefabs/Heroes/Archer", "Archer", "archer");
		GridObject slime = Make<GridObject>("Prefabs/Monsters/Slime", "Slime", "slime", GridObjectType.Monster, typeof(Health), typeof(Movement), typeof(Attack), typeof(ChanceToSpawn), typeof(BoxCollider));
		slime.GetComponent<ChanceToSpawn>().alwaysAllowedToSpawn = true;
		Boss = Make<GridObject>("Prefabs/Monsters/Boss", "Boss", "boss", GridObjectType.Boss, typeof(Health), typeof(Movement), typeof(Attack), typeof(BoxCollider));
		Make<GridObject>("Prefabs/Monsters/Dummy", "Dummy", "dummy", GridObjectType.Monster, typeof(Health), typeof(Movement), typeof(BoxCollider)).canSpawn = false;
		Make<GridObject>("Prefabs/Treasure/Coin", "Coin", CoinId, GridObjectType.Treasure, typeof(Pickup), typeof(BoxCollider));
		GridObject chest = Make<GridObject>("Prefabs/Treasure/Chest", "Chest", "chest", GridObjectType.Treasure, typeof(Animator), typeof(Chest));
		Make<GridObject>("Prefabs/Decoration/Rock", "Rock", "rock", GridObjectType.Decoration, typeof(MovementBlocker)).GetComponent<MovementBlocker>().isDynamic = false;
		Make<GridObject>("Prefabs/EffectTiles/SlimeTile", "Slime Tile", "slime_tile", GridObjectType.EffectTile, typeof(BoxCollider), typeof(Rigidbody), typeof(EffectTile));
		Make<GridObject>("Prefabs/Traps/ArrowTrap", "Arrow Trap", "arrow_trap", GridObjectType.Trap, typeof(Attack), typeof(AttackTimer));
		Make<GridObject>("Prefabs/Props/VendingMachine", "Vending Machine", "vending_machine", GridObjectType.VendingMachine, typeof(Animator), typeof(VendingMachine));
		GridObject floor = Make<GridObject>("Prefabs/Environment/FloorTile", "Floor Tile", "floor", GridObjectType.Structure);
		GridObject wall = Make<GridObject>("Prefabs/Environment/Wall", "Wall", "wall", GridObjectType.Structure);
		GridObject door = Make<GridObject>("Prefabs/Environment/Door", "Door", "door", GridObjectType.Structure, typeof(RoomDoor));

		Dungeon = new EnvironmentTheme();
		Dungeon.name = "Dungeon";
		Dungeon.id = "dungeon";
		Dungeon.themeName = "Dungeon";
		Dungeon.floorTiles = List("Lists/Floor Tiles", "Floor Tiles", floor.gameObject);
		Dungeon.wallTiles = List("Lists/Wall Tiles", "Wall Tiles", wall.gameObject);
		Dungeon.door = door.GetComponent<RoomDoor>();
		List("Lists/Treasure Chests", "Treasure Chests", chest.gameObject);
		Resources.Register("Environments/Dungeon", Dungeon);
	}

	static void Hero(string path, string name, string id)
	{
		Make<Player>(path, name, id, GridObjectType.Player, typeof(BoxCollider));
	}

	static T Make<T>(string path, string name, string id, GridObjectType type, params Type[] components) where T : GridObject
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(root, false);
		T gridObject = go.AddComponent<T>();
		foreach (Type component in components)
		{
			if (go.GetComponent(component) == null)
			{
				go.AddComponent(component);
			}
		}
		GameHost.Set(gridObject, "_id", id);
		gridObject.type = type;
		gridObject.canSpawn = true;
		foreach (Component part in go.GetComponents<Component>())
		{
			GameHost.Wire(part, 2);
		}
		Resources.Register(path, go);
		return gridObject;
	}

	static GameObjectList List(string path, string name, GameObject item)
	{
		GameObjectList list = new GameObjectList();
		list.name = name;
		GameObjectSpawnChance entry = new GameObjectSpawnChance();
		entry.gameObject = item;
		entry.chance = 1f;
		GameHost.Set(list, "gameObjectPrefabs", new List<GameObjectSpawnChance> { entry });
		Resources.Register(path, list);
		return list;
	}
}
