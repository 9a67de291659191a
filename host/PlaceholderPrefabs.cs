using System;
using System.Collections.Generic;
using System.Linq;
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
	public static Player RandomHero { get; private set; }

	static Transform root;

	public static void Register(Transform prefabRoot)
	{
		root = prefabRoot;
		Player knight = Hero("Prefabs/Heroes/Knight", "Knight", "knight");
		Player archer = Hero("Prefabs/Heroes/Archer", "Archer", "archer");
		// Monsters hunt the hero and are worth their kind's score; the boss takes three blows.
		GridObject slime = Make<GridObject>("Prefabs/Monsters/Slime", "Slime Enemy", "slime", GridObjectType.Monster, typeof(Health), typeof(Movement), typeof(Attack), typeof(Chaser), typeof(ChanceToSpawn), typeof(BoxCollider), typeof(SpawnOnEvent));
		slime.GetComponent<ChanceToSpawn>().alwaysAllowedToSpawn = true;
		slime.ExperienceType = ExperienceRewardType.EasyMonster;
		Boss = Make<GridObject>("Prefabs/Monsters/Boss", "Boss", "boss", GridObjectType.Boss, typeof(Health), typeof(Movement), typeof(Attack), typeof(Chaser), typeof(BoxCollider));
		Boss.ExperienceType = ExperienceRewardType.EasyBoss;
		Hearts(Boss, 3);
		Make<GridObject>("Prefabs/Monsters/Dummy", "Dummy", "dummy", GridObjectType.Monster, typeof(Health), typeof(Movement), typeof(BoxCollider)).canSpawn = false;
		// A coin (as a slime's tile below) feels the hero step in: its collider is a trigger.
		Make<GridObject>("Prefabs/Treasure/Coin", "Coin", CoinId, GridObjectType.Treasure, typeof(Pickup), typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;
		GridObject chest = Make<GridObject>("Prefabs/Treasure/Chest", "Chest", "chest", GridObjectType.Treasure, typeof(Animator), typeof(Chest));
		Make<GridObject>("Prefabs/Decoration/Rock", "Rock", "rock", GridObjectType.Decoration, typeof(MovementBlocker)).GetComponent<MovementBlocker>().isDynamic = false;
		GridObject slimeTile = Make<GridObject>("Prefabs/EffectTiles/SlimeTile", "Slime Tile", "slime_tile", GridObjectType.EffectTile, typeof(BoxCollider), typeof(Rigidbody), typeof(EffectTile));
		GridObject arrowTrap = Make<GridObject>("Prefabs/Traps/ArrowTrap", "Arrow Trap", "arrow_trap", GridObjectType.Trap, typeof(Animator), typeof(Attack), typeof(AttackTimer), typeof(ChanceToSpawn));
		Make<GridObject>("Prefabs/Props/VendingMachine", "Vending Machine", "vending_machine", GridObjectType.VendingMachine, typeof(Animator), typeof(VendingMachine));
		// The starting room's daily chest and mailbox, opened by bumping into them.
		Make<GridObject>("Prefabs/Props/DailyChest", "Daily Chest", "daily_chest", GridObjectType.Decoration, typeof(Animator), typeof(InteractableMovementBlocker), typeof(DailyChest));
		Make<GridObject>("Prefabs/Props/MailBox", "Mail Box", "mail_box", GridObjectType.Decoration, typeof(Animator), typeof(InteractableMovementBlocker), typeof(MailBox));
		GridObject floor = Make<GridObject>("Prefabs/Environment/FloorTile", "Floor Tile", "floor", GridObjectType.Structure);
		GridObject wall = Make<GridObject>("Prefabs/Environment/Wall", "Wall", "wall", GridObjectType.Structure);
		GridObject door = Make<GridObject>("Prefabs/Environment/Door", "Door", "door", GridObjectType.Structure, typeof(RoomDoor));
		// More heroes: one sold in a package, a secret one freed from its cage, one unlocked by
		// defeating slimes, and two with a companion (a duck that pecks monsters, a parrot that fetches coins).
		RandomHero = Make<Player>("Prefabs/Heroes/Random", "Random", RandomHeroId, GridObjectType.Player, typeof(BoxCollider));
		RandomHero.localizationID = "player_random";
		Hero("Prefabs/Heroes/Pirate", "Pirate", "pirate").availableInVendingMachine = false;
		GridObject cage = Make<GridObject>("Prefabs/Decoration/SecretCage", "Secret Cage", "secret_cage", GridObjectType.Decoration, typeof(Health), typeof(BoxCollider));
		cage.deathQuestType = QuestEventType.DestroyBox;
		Make<GridObject>("Prefabs/Decoration/Crate", "Crate", "crate", GridObjectType.Decoration, typeof(SecretCharacterBlockerSwapout));
		Player ninja = Hero("Prefabs/Heroes/Ninja", "Ninja", "ninja", typeof(SecretHeroBlocker), typeof(CustomHeroUnlock));
		ninja.availableInVendingMachine = ninja.availableForPurchase = false;
		ninja.isSecretUnlockable = true;
		ninja.GetComponent<SecretHeroBlocker>().blocker = cage;
		Unlock(ninja, QuestEventType.DestroyBox, cage, 1);
		Player slimeLord = Hero("Prefabs/Heroes/SlimeLord", "Slime Lord", "slime_lord", typeof(CustomHeroUnlock));
		slimeLord.availableInVendingMachine = slimeLord.availableForPurchase = false;
		Unlock(slimeLord, QuestEventType.DefeatMonster, slime, 3);
		Companion(Hero("Prefabs/Heroes/Farmer", "Farmer", "farmer", typeof(CompanionAbility)), Make<DuckCompanion>("Prefabs/Companions/Duck", "Duck", "duck", GridObjectType.AmbientProp, typeof(Animator)));
		Companion(Hero("Prefabs/Heroes/Captain", "Captain", "captain", typeof(CompanionAbility)), Make<ParrotCompanion>("Prefabs/Companions/Parrot", "Parrot", "parrot", GridObjectType.AmbientProp, typeof(Animator)));

		Dungeon = new EnvironmentTheme();
		Dungeon.name = "Dungeon";
		Dungeon.id = "dungeon";
		Dungeon.themeName = "Dungeon";
		Dungeon.floorTiles = List("Lists/Floor Tiles", "Floor Tiles", floor.gameObject);
		Dungeon.wallTiles = List("Lists/Wall Tiles", "Wall Tiles", wall.gameObject);
		Dungeon.door = door.GetComponent<RoomDoor>();
		List("Lists/Treasure Chests", "Treasure Chests", chest.gameObject);
		Resources.Register("Environments/Dungeon", Dungeon);

		// In a run, a hero's or a monster's blow lands on the tile ahead of it; a pressure pad, and a
		// lever tile whose signal opens a wireless door.
		foreach (GridObject fighter in root.GetComponentsInChildren<Player>(true).Concat(new[] { slime, Boss }))
		{
			HitBox<AttackTrigger>(fighter.transform, "Attack Trigger").transform.localPosition = Vector3.forward;
		}
		ShieldPower shield = knight.gameObject.AddComponent<ShieldPower>();
		shield.Health = shield.GetComponent<Health>();
		shield.BlockMeleeFront = true;
		// A slime leaves a sticky tile where it moves; a hero who shakes one off has stepped in mucus.
		slimeTile.GetComponent<EffectTile>().type = EffectTileType.Sticky;
		slimeTile.GetComponent<BoxCollider>().isTrigger = true;
		slimeTile.deathQuestType = QuestEventType.StepMucus;
		slime.GetComponent<SpawnOnEvent>().objectToSpawn = slimeTile;
		// An arrow's collider (the one a projectile requires, with its Rigidbody) is a trigger.
		Projectile arrow = Make<Projectile>("Prefabs/Projectiles/Arrow", "Arrow", "arrow", GridObjectType.Projectile, typeof(Attack));
		arrow.GetComponent<Collider>().isTrigger = true;
		// The arrow trap and the archer shoot arrows from the tile ahead.
		foreach (GridObject shooter in new[] { arrowTrap, archer })
		{
			GameObject muzzle = new GameObject("Launcher");
			muzzle.transform.SetParent(shooter.transform, false);
			muzzle.transform.localPosition = Vector3.forward;
			GameHost.Set(muzzle.AddComponent<ProjectileLauncher>(), "_projectilePrefab", new TieredProjectile(arrow));
		}
		// A pit trap: its trigger child, the size of the tile's middle, feels the hero step in.
		GridObject pit = Make<GridObject>("Prefabs/Traps/Pitfall", "Pitfall", "pitfall", GridObjectType.Trap, typeof(Animator), typeof(PitfallAttack), typeof(ChanceToSpawn));
		HitBox<PitfallTrigger>(pit.transform, "Pitfall Trigger", typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;
		Make<GridObject>("Prefabs/Props/PressurePad", "Pressure Pad", "pressure_pad", GridObjectType.Decoration, typeof(PlayerPressurePad));
		Make<GridObject>("Prefabs/Props/Lever", "Lever", "lever", GridObjectType.Decoration, typeof(WirelessSignalBroadcaster)).GetComponent<WirelessSignalBroadcaster>().listenToQuestEvent = QuestEventType.MoveForward;
		RuntimeAnimatorController opens = new RuntimeAnimatorController();
		opens.parameters = new[] { new AnimatorControllerParameter { name = "activate", type = AnimatorControllerParameterType.Trigger } };
		Make<GridObject>("Prefabs/Props/WirelessDoor", "Wireless Door", "wireless_door", GridObjectType.Decoration, typeof(Animator), typeof(WirelessSignalReceiver), typeof(MovementBlocker)).GetComponent<Animator>().runtimeAnimatorController = opens;
		// Traps are placed in any room.
		arrowTrap.GetComponent<ChanceToSpawn>().alwaysAllowedToSpawn = pit.GetComponent<ChanceToSpawn>().alwaysAllowedToSpawn = true;

		// Each tutorial room's hint, shown as its hero enters the room's first row (a trigger the room's width)
		// beside a theater room where its hero stands, and closed by the first step of the room's quest.
		TheaterRoom knightTheater = Theater("Knight Theater", knight);
		Hint("Walk", QuestEventType.MoveForward, knightTheater);
		Hint("Shield", QuestEventType.SpecialRoleResistAttack, knightTheater);
		Hint("Fight", QuestEventType.DefeatMonster, knightTheater);
		Hint("Shoot", QuestEventType.DefeatMonster, Theater("Archer Theater", archer));
	}

	// A hero with two costumes (its idle displays, the base one first); the second comes as the level 2 reward.
	static Player Hero(string path, string name, string id, params Type[] components)
	{
		GameObject costumes = new GameObject(name + " Costumes");
		costumes.transform.SetParent(root, false);
		Transform[] idles = { new GameObject("Idle").transform, new GameObject("Idle Costume").transform };
		Array.ForEach(idles, x => x.SetParent(costumes.transform, false));
		Player hero = Make<Player>(path, name, id, GridObjectType.Player, new[] { typeof(BoxCollider) }.Concat(components).ToArray());
		new GameObject("Mesh", typeof(MeshAnimator)).transform.SetParent(hero.transform, false);
		hero.localizationID = "player_" + id;
		GameHost.Set(hero, "_levelRewards", new[] { LevelUpRewardType.Costume, LevelUpRewardType.Health });
		GameHost.Set(hero, "_costumeIdleDisplays", idles);
		// A hero's hearts rise with its tier (the level 3 reward). The pool keeps the fallen hero
		// (and the copies its screens show) when it clears an overload.
		Hearts(hero, 2, 3);
		hero.maxPoolAmount = 3;
		return hero;
	}

	// A child that feels what enters the middle of its tile (a blow's target, a hero stepping into a pit), after the components it needs.
	static T HitBox<T>(Transform parent, string name, params Type[] needs) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		foreach (Type component in needs)
		{
			go.AddComponent(component);
		}
		T hitBox = go.AddComponent<T>();
		GameHost.Set(hitBox, "_hitBox", new Bounds(Vector3.zero, Vector3.one * 0.5f));
		return hitBox;
	}

	static void Hearts(GridObject gridObject, params int[] perTier)
	{
		TieredInt hearts = new TieredInt(perTier[0]);
		GameHost.Set(hearts, "_values", perTier.ToList());
		GameHost.Set(gridObject.GetComponent<Health>(), "_maxHearts", hearts);
	}

	// A theater room (a prefab away from the rooms of a run) where the hero stands while a hint shows.
	static TheaterRoom Theater(string name, Player hero)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(root, false);
		go.transform.position = Vector3.left * 100f;
		TheaterRoom theater = go.AddComponent<TheaterRoom>();
		theater.PlayerPrefab = hero;
		theater.PlayerStartPos = new IntVector2(2, 0);
		theater.Duration = 1f;
		theater.Actions = new TheaterAction[0];
		return theater;
	}

	static void Hint(string name, QuestEventType closedBy, TheaterRoom theater)
	{
		GridObject hint = Make<GridObject>("Prefabs/Tutorial/" + name + "Hint", name + " Hint", name.ToLower() + "_hint", GridObjectType.Decoration, typeof(BoxCollider));
		BoxCollider area = hint.GetComponent<BoxCollider>();
		area.isTrigger = true;
		area.size = new Vector3(5f, 1f, 1f);
		// Added after the placeholder is wired, so that its theater room is the prefab's.
		TutorialUITrigger trigger = hint.gameObject.AddComponent<TutorialUITrigger>();
		trigger.TutorialTextID = "tutorial_" + name.ToLower();
		trigger.DisableAfterQuestEvent = closedBy;
		trigger.TheaterRoomToSpawn = theater;
	}

	static void Unlock(Player hero, QuestEventType type, GridObject target, int times)
	{
		CustomHeroUnlock unlock = hero.GetComponent<CustomHeroUnlock>();
		unlock.questEventType = type;
		unlock.questGridObject = target;
		GameHost.Set(unlock, "totalTimesNeeded", times);
	}

	static void Companion(Player hero, CompanionBase companion)
	{
		hero.GetComponent<CompanionAbility>().CompanionPrefab = companion;
		GameHost.Set(companion, "_flySpeed", 8f);
		GameHost.Set(companion, "_lerpSpeed", 5f);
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
