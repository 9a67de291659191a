using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunJobsTests : GameTest
{
	/// <summary>Swipes along the room's own path to the tile.</summary>
	static void WalkTo(IntVector2 goal)
	{
		foreach (IntVector2 step in Hero.room.GetPathToGridPos(Hero.gridPos, goal, null).positions)
		{
			// A swipe the hero is still turning for is swiped again.
			for (int i = 0; i < 2 && Hero.gridPos != step; i++)
			{
				Swipe(step - Hero.gridPos);
			}
			Assert.Equal(step, Hero.gridPos);
		}
	}

	/// <summary>Walks out through the current room's door, and waits for the camera to reach the next room.</summary>
	void LeaveRoom()
	{
		Room room = Hero.room;
		WalkTo(room.door.gridObject.gridPos);
		Swipe(IntVector2.up);
		Assert.True(GameHost.RunUntil(() => Hero.room != room && InterfaceManager.Instance.PlayerCanMove, 150));
		// In through the next room's entrance.
		Swipe(IntVector2.up);
		Assert.Equal(Hero.room.entrance, Hero.gridPos);
	}

	/// <summary>The attack animation plays: its event lands the blow on the tile ahead, its state's exit ends the attack.</summary>
	static void LandBlow(GridObject attacker)
	{
		Assert.True(attacker.animator.GetBool("attack"));
		attacker.animator.ResetTrigger("attack");
		attacker.attack.DoDamageFromAnimation();
		attacker.attack.AttackFinished();
		Frames(12);
	}

	[Fact]
	public void StartingARunBuildsTheFirstRoomsFromFragmentsAndSpawnsTheHero()
	{
		BootAfterTutorial();

		Room first = Hero.room;
		Assert.Equal(InterfaceScreenType.StartOfRun, Screen);
		Assert.Equal(RoomFragmentType.StartingRoom, first.fragments.Single().type);
		Assert.Equal(new[] { new IntVector2(0, 4), new IntVector2(4, 4) }, first.gridObjects.Where(x => x.id == "rock").Select(x => x.gridPos));
		Assert.Equal(first.spawnPos, Hero.gridPos);
		Assert.False(first.door.locked);
		Room next = Resources.FindObjectsOfTypeAll<Room>().Single(x => x.roomNumber == 1);
		Assert.Contains(next.gridObjects, x => x.type == GridObjectType.Monster);
		Assert.Contains(next.gridObjects, x => x.id == "coin");
		Assert.True(next.door.locked);

		Play();
		Assert.Equal(InterfaceScreenType.Gameplay, Screen);
		AssertNoExceptions();
	}

	[Fact]
	public void TheHeroMovesByTouchAndKeysAroundBlockersOntoPadsAndLevers()
	{
		BootAfterTutorial(6);
		Play();
		Room room = Hero.room;

		// A finger lost without ending (the system took it) leaves the next tap free to turn the hero.
		Input.SetTouches(new Touch { fingerId = 2, position = new Vector2(300, 500), phase = TouchPhase.Began });
		Frames(2);
		Tap();
		Assert.Equal(IntVector2.up, Hero.facingDirection);
		Tap();
		Assert.Equal(new IntVector2(2, 1), Hero.gridPos);
		Swipe(IntVector2.right);
		Assert.Equal(new IntVector2(3, 1), Hero.gridPos);
		// In the editor the keys steer.
		Application.isEditor = true;
		Input.PressButton("Up");
		Input.SetAxis("Vertical", 1);
		Frames(12);
		Input.SetAxis("Vertical", 0);
		Frames(12);
		Application.isEditor = false;
		Assert.Equal(new IntVector2(3, 2), Hero.gridPos);

		// A pad feels the hero; a rock stops him.
		GridObject pad = room.AddGridObject(Prefab("Prefabs/Props/PressurePad"), new IntVector2(4, 2), true);
		Swipe(IntVector2.right);
		Assert.True(pad.GetComponent<PlayerPressurePad>().OccupiedByPlayer);
		Swipe(IntVector2.up);
		Assert.Equal(new IntVector2(4, 3), Hero.gridPos);
		Assert.False(pad.GetComponent<PlayerPressurePad>().OccupiedByPlayer);
		Swipe(IntVector2.up);
		Swipe(IntVector2.up);
		Assert.Equal(new IntVector2(4, 3), Hero.gridPos);

		// In the next room, the lever under his step signals the room's wireless door to open.
		LeaveRoom();
		GridObject lever = Hero.room.gridObjects.Single(x => x.id == "lever");
		GridObject door = Hero.room.gridObjects.Single(x => x.id == "wireless_door");
		WalkTo(lever.gridPos + IntVector2.down);
		Assert.False(door.animator.GetBool("activate"));
		Swipe(IntVector2.up);
		Assert.Equal(lever.gridPos, Hero.gridPos);
		Assert.True(door.animator.GetBool("activate"));
		AssertNoExceptions();
	}

	[Fact]
	public void TheHeroShieldsGetsStuckSlaysMonstersWithBlowsAndArrowsAndFallsWhenTheFloorCollapses()
	{
		BootAfterTutorial();
		Play();
		Player hero = Hero;

		// Holding the finger down readies the knight's shield power; lifting it uses it up.
		Vector2 at = new Vector2(300, 500);
		Input.SetTouches(Finger(at, TouchPhase.Began));
		Frames(1);
		for (int i = 0; i < 6; i++)
		{
			Input.SetTouches(Finger(at, TouchPhase.Stationary));
			Frames(1);
		}
		Assert.True(hero.health.InvincibleFromFront);
		Input.SetTouches(Finger(at, TouchPhase.Ended));
		Frames(12);
		Assert.False(hero.health.InvincibleFromFront);

		LeaveRoom();
		Room room = hero.room;
		int slain = SaveManager.Instance.Stats.GetStatAmount(QuestEventType.DefeatMonster);

		// The slime nearby hunts the hero down, and its blow takes one of his two hearts.
		GridObject slime = room.gridObjects.Where(x => x.type == GridObjectType.Monster).OrderBy(x => IntVector2.GridDistance(x.gridPos, hero.gridPos)).First();
		Assert.True(GameHost.RunUntil(() => slime.animator.GetBool("attack"), 90));
		LandBlow(slime);
		Assert.Equal(1, hero.health.hearts);

		// A blow back at the slime beside him slays it.
		Swipe(slime.gridPos - hero.gridPos);
		LandBlow(hero);
		Assert.True(slime.health.dead);
		Frames(30);
		Assert.DoesNotContain(slime, room.gridObjects);
		Assert.Equal(slain + 1, SaveManager.Instance.Stats.GetStatAmount(QuestEventType.DefeatMonster));

		// Where the slime crept it left sticky tiles: one holds the hero that steps in, and the next swipe
		// only shakes it off (he stepped in mucus).
		GridObject sticky = room.gridObjects.Single(x => x.id == "slime_tile" && x.gridPos == new IntVector2(2, 1));
		WalkTo(sticky.gridPos);
		TriggerEnter(sticky.GetComponent<EffectTile>(), hero.GetComponent<Collider>());
		Assert.Same(sticky.GetComponent<EffectTile>(), hero.movement.stuckInTile);
		Swipe(IntVector2.left);
		Assert.Equal(sticky.gridPos, hero.gridPos);
		Assert.Null(hero.movement.stuckInTile);
		Assert.True(PlayerManager.Instance.StepMucus);

		// The room's own arrow trap has started its attack on its timer (the animation's event shoots). An arrow
		// trap's shot flies up the column into the other slime; with the last monster gone the door opens.
		Assert.True(room.gridObjects.Single(x => x.id == "arrow_trap").animator.GetBool("attack"));
		GridObject other = room.gridObjects.Single(x => x.type == GridObjectType.Monster);
		GridObject trap = room.AddGridObject(Prefab("Prefabs/Traps/ArrowTrap"), other.gridPos + IntVector2.down * 2, true);
		trap.attack.LaunchProjectiles();
		Frames(3);
		Projectile arrow = Object.FindObjectsOfType<Projectile>().Single();
		Assert.InRange(arrow.transform.position.z, trap.transform.position.z + 1.2f, other.transform.position.z);
		TriggerEnter(arrow, other.GetComponent<Collider>());
		Assert.True(other.health.dead);
		Assert.False(room.door.locked);

		// A pit gives way under the hero who steps in; its fall turns it perilous, and it hurts him
		// for its damage (kept from dying here, his last heart then comes back).
		GridObject pit = room.AddGridObject(Prefab("Prefabs/Traps/Pitfall"), hero.gridPos + IntVector2.up, true);
		Swipe(IntVector2.up);
		TriggerEnter(pit.GetComponentInChildren<PitfallTrigger>(), hero.GetComponent<Collider>());
		Assert.True(pit.animator.GetBool("fall"));
		List<int> changes = new List<int>();
		hero.health.OnHealthChanged += (health, by, amount) => changes.Add(amount);
		hero.health.canDie = false;
		pit.GetComponent<PitfallAttack>().PitfallBecomePerilous();
		Assert.Equal(new[] { -pit.attack.damage, 1 }, changes);
		hero.health.canDie = true;

		// The floor collapses row by row behind the hero; standing still, he falls.
		Assert.True(GameHost.RunUntil(() => hero.health.dead, 300));
		Assert.Equal(0, hero.health.hearts);
		AssertNoExceptions();
	}

	[Fact]
	public void LeavingAClearedRoomMovesTheCameraOnAndCountsTheDoor()
	{
		BootAfterTutorial();
		Play();
		Room first = Hero.room;
		Assert.False(first.door.locked);

		LeaveRoom();
		Room second = Hero.room;
		Assert.Equal(1, second.roomNumber);
		Assert.Equal(1, PlayerManager.Instance.RoomsCompleted);
		Assert.Equal("1", GameHost.Get<TMPro.TextMeshProUGUI>(Object.FindObjectOfType<GameplayInterface>(), "doorsText").text);
		Assert.Equal(second.transform.position.x + 2, CameraManager.instance.transform.position.x, 1);
		Assert.True(second.door.locked);

		// Stepping out through the locked door points out the monsters still standing: with one fewer, one marker fewer.
		LockedDoorHinter hinter = new GameObject("Hinter", typeof(Animator), typeof(LockedDoorHinter)).GetComponent<LockedDoorHinter>();
		hinter.transform.SetParent(second.door.transform, false);
		hinter.MonsterMarkerPrefab = new GameObject("Marker", typeof(Animator), typeof(FollowGameObject));
		List<GridObject> monsters = second.gridObjects.Where(x => x.type == GridObjectType.Monster).ToList();
		IntVector2 exit = second.door.gridObject.gridPos + IntVector2.up;
		Assert.False(second.CanMoveToPos(exit, Hero));
		monsters[0].BecomePoolableAndDisableComponents();
		Assert.False(second.CanMoveToPos(exit, Hero));
		Frames(1);
		Assert.Equal(monsters.Skip(1).Select(x => x.transform), Object.FindObjectsOfType<FollowGameObject>().Select(x => x.target).Where(x => monsters.Any(m => m.transform == x)));
		// The room after it is built, and the one left behind is cleared away.
		Assert.Contains(Resources.FindObjectsOfTypeAll<Room>(), x => x.roomNumber == 2);
		Frames(150);
		Assert.True(first == null);
		AssertNoExceptions();
	}

	[Fact]
	public void CoinsAndChestsPayTheHero()
	{
		BootAfterTutorial(9);
		Play();
		int saved = SaveManager.Instance.Coins;
		GridObject coin = Hero.room.gridObjects.Single(x => x.id == "coin");
		WalkTo(coin.gridPos);
		// The hero's collider meets the coin's trigger.
		TriggerEnter(coin.GetComponent<Pickup>(), Hero.GetComponent<Collider>());
		Assert.Equal(saved + 1, SaveManager.Instance.Coins);
		Assert.Equal(1, SaveManager.Instance.coinsThisRun);

		// The next room's chest opens when the hero bumps into it, and pays out 5 to 10 coins.
		LeaveRoom();
		GridObject chest = Hero.room.gridObjects.Single(x => x.id == "chest");
		WalkTo(chest.gridPos + IntVector2.down);
		Swipe(IntVector2.up);
		Frames(80);
		Assert.InRange(SaveManager.Instance.coinsThisRun, 6, 11);
		Assert.Equal(saved + SaveManager.Instance.coinsThisRun, SaveManager.Instance.Coins);
		Assert.DoesNotContain(chest, Hero.room.gridObjects);
		AssertNoExceptions();
	}
}
