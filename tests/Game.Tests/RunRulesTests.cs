using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules a run rests on: spawn chances, path finding through a room, health, blows and arrows, turning traps,
// powers, one effect tile a cell, and movers on the grid.
public class RunRulesTests : GameTest
{
	/// <summary>A blank object of the game's components, asleep (as a prefab) until it is woken with all of them on.</summary>
	static GameObject Build(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type component in components)
		{
			go.AddComponent(component);
		}
		return go;
	}

	[Fact]
	public void SpawnChancesFollowTheRoomNumberCurveUnlessAlwaysAllowed()
	{
		ChanceToSpawn chance = new GameObject("Monster").AddComponent<ChanceToSpawn>();
		chance.ChancePerRoomNumber = new RangedCurve(0, 1);

		Assert.Equal(0f, chance.GetChanceToSpawnAtRoomNumber(0));
		Assert.Equal(0.5f, chance.GetChanceToSpawnAtRoomNumber(30), 3);
		Assert.Equal(1f, chance.GetChanceToSpawnAtRoomNumber(60));
		// Past the curve's last room the chance stays at its end value.
		Assert.Equal(1f, chance.GetChanceToSpawnAtRoomNumber(90));
		chance.alwaysAllowedToSpawn = true;
		Assert.Equal(1f, chance.GetChanceToSpawnAtRoomNumber(0));
	}

	[Fact]
	public void PathsGoAroundRocksAndAWalledOffWayIsCleared()
	{
		BootAfterTutorial();
		Room room = Hero.room;

		// The starting room's rocks stand at (0,4) and (4,4).
		PathResult around = room.GetPathToGridPos(new IntVector2(0, 3), new IntVector2(0, 5), null);
		Assert.Equal(PathResultType.ReachedGoal, around.resultType);
		Assert.Equal(4, around.positions.Count);
		// A path past a rock costs its steps, not the rock's tile.
		Assert.Equal(2, room.GetPathToGridPos(new IntVector2(1, 3), new IntVector2(1, 5), null).pathCost);
		Assert.DoesNotContain(new IntVector2(0, 4), around.positions);
		Assert.Equal(PathResultType.StartIsGoal, room.GetPathToGridPos(new IntVector2(1, 1), new IntVector2(1, 1), null).resultType);
		Assert.Equal(PathResultType.OutOfBounds, room.GetPathToGridPos(new IntVector2(1, 1), new IntVector2(5, 1), null).resultType);

		// A wall of rocks across row 5 cuts off the door; clearing the path takes one rock away.
		GridObject rock = room.gridObjects.First(x => x.id == "rock");
		for (int x = 0; x < 5; x++)
		{
			room.AddGridObject(rock, new IntVector2(x, 5), true);
		}
		IntVector2 door = room.door.gridObject.gridPos;
		PathResult walled = room.GetPathToGridPos(new IntVector2(2, 3), door, null);
		Assert.False(walled.IsSuccessful());
		Assert.Equal(5, walled.lastBlocker.gridPos.y);
		LevelDirector.Instance.EnsurePathIsClear(room, new IntVector2(2, 3), door);
		Assert.True(room.GetPathToGridPos(new IntVector2(2, 3), door, null).IsSuccessful());
		Assert.Equal(4, room.gridObjects.Count(x => x.id == "rock" && x.gridPos.y == 5));
		AssertNoExceptions();
	}

	[Fact]
	public void HealthBlocksFromTheShieldedSideKnocksBackAndSparesTheInvincibleAndTheWaiting()
	{
		BootAfterTutorial();
		Health hero = Hero.health;
		Room next = Resources.FindObjectsOfTypeAll<Room>().Single(x => x.roomNumber == 1);
		GridObject slime = next.gridObjects.First(x => x.type == GridObjectType.Monster);
		Attack blow = slime.attack;

		// A shield in front blocks blows that come at the hero's face, not those from behind.
		hero.InvincibleFromFront = true;
		Assert.True(hero.TryBlockAttackFromDirection(blow.gridObject, -Hero.facingDirection));
		Assert.False(hero.TryBlockAttackFromDirection(blow.gridObject, Hero.facingDirection));

		// A slime in a room still waiting for the hero takes no damage.
		slime.health.DamageHealth(Hero.attack, 1, false);
		Assert.False(slime.health.dead);

		// A blow from the side that he survives knocks him a tile away and leaves him invincible
		// for a moment, except to a fall.
		hero.canDie = false;
		slime.gridPos = Hero.gridPos + IntVector2.left;
		hero.DamageHealth(blow, 1, true);
		Frames(5);
		Assert.Equal(slime.gridPos + IntVector2.right * 2, Hero.gridPos);
		Assert.Equal(1, hero.hearts);
		hero.canDie = true;
		hero.DamageHealth(blow, 1, false);
		Assert.False(hero.dead);
		hero.DamageHealth(blow, 1, false, true);
		Assert.True(hero.dead);
		Assert.Equal(0, hero.hearts);
	}

	[Fact]
	public void ASlimeLeavesOneStickyTileACellAndMovesOnWhereTheRoomRefusesASecond()
	{
		BootAfterTutorial();
		Room room = Hero.room;
		GridObject slime = room.AddGridObject(Prefab("Prefabs/Monsters/Slime"), new IntVector2(1, 2), true);
		// Moved by the test alone, not by its hunt.
		slime.GetComponent<Chaser>().StopAllCoroutines();
		IntVector2 cell = slime.gridPos;
		IntVector2 beside = cell + IntVector2.right;

		// Off its cell, back, and off again: a sticky tile already lies there, so the second is refused.
		foreach (IntVector2 to in new[] { beside, cell, beside })
		{
			slime.movement.MoveTo(to);
			Frames(20);
		}
		Assert.Equal(beside, slime.gridPos);
		Assert.Single(room.gridObjects, x => x.id == "slime_tile" && x.gridPos == cell);

		// A tile made to die at once dies as it comes from the pool, and goes back to it.
		Prefab("Prefabs/EffectTiles/SlimeTile").GetComponent<EffectTile>().diesImmediately = true;
		GridObject brief = room.AddGridObject(Prefab("Prefabs/EffectTiles/SlimeTile"), new IntVector2(3, 3), true);
		Frames(15);
		Assert.DoesNotContain(brief, room.gridObjects);
		AssertNoExceptions();
	}

	/// <summary>A bare grid object of the game's own components, placed in the room at that tile.</summary>
	static T Place<T>(Room room, IntVector2 at, params System.Type[] besides) where T : Component
	{
		T part = new GameObject(typeof(T).Name, besides.Concat(new[] { typeof(T) }).ToArray()).GetComponent<T>();
		room.AddGridObject(part.GetComponent<GridObject>(), at);
		return part;
	}

	[Fact]
	public void BlockedMoversStayOrRetryAMoveMidStepEndsOnceAndHidingIsHeard()
	{
		BootAfterTutorial();
		Room room = Hero.room;
		GridObject rock = Prefab("Prefabs/Decoration/Rock");
		foreach (IntVector2 at in new[] { new IntVector2(0, 2), new IntVector2(2, 2), new IntVector2(0, 3), new IntVector2(2, 3) })
		{
			room.AddGridObject(rock, at, true);
		}

		RollingBoxMovement box = Place<RollingBoxMovement>(room, new IntVector2(1, 2));
		SimplePatrolMovement patroller = Place<SimplePatrolMovement>(room, new IntVector2(1, 3));
		// Placing them started their cooldowns.
		Frames(10);

		// A rolling box between two rocks turns back once and stays.
		Assert.Equal(MovementResult.Turned, box.TryMoveTo(new IntVector2(2, 2)));
		Assert.Equal(new IntVector2(1, 2), box.GetComponent<GridObject>().gridPos);

		// A patroller stuck both ways tries again half a second later, and goes once the way is clear.
		patroller.TryMoveTo(new IntVector2(2, 3));
		room.GetGridObjectsAtPos(new IntVector2(2, 3)).Single().BecomePoolableAndDisableComponents();
		Frames(30);
		Assert.Equal(new IntVector2(2, 3), patroller.GetComponent<GridObject>().gridPos);

		// A wanderer with no movement of its own stays put.
		Place<Wander>(room, new IntVector2(3, 2), typeof(GridObject)).BecomeActiveFromPool();
		Frames(10);

		// A blow that knocks the hero aside mid-step takes over the step: one move ends.
		int ends = 0;
		Hero.movement.onMovementEnd += (movement, from, to) => ends++;
		Hero.movement.MoveTo(Hero.gridPos + IntVector2.up);
		Frames(1);
		Hero.movement.TryMoveTo(Hero.gridPos + IntVector2.right, false, false);
		Frames(15);
		Assert.Equal(1, ends);
		Assert.Equal(new IntVector2(3, 0), Hero.gridPos);

		// Those hunting the hero hear him hide and show again.
		List<bool> heard = new List<bool>();
		Hero.OnSetDetectable += heard.Add;
		Hero.SetStealthed(true);
		Hero.SetStealthed(false);
		Assert.Equal(new[] { false, true }, heard);
		AssertNoExceptions();
	}

	[Fact]
	public void AShieldSparesOnlyItsBearerFromABlowAndAnArrowBreaksOnceOnABlockerItCannotHurt()
	{
		BootAfterTutorial();
		Play();
		Player hero = Hero;
		Room room = hero.room;

		// The shielded hero faces a slime whose blow falls on his tile, where a dummy stands too: the shield
		// stops the blow for him alone.
		Tap();
		GridObject slime = room.AddGridObject(Prefab("Prefabs/Monsters/Slime"), hero.gridPos + hero.facingDirection, true);
		slime.GetComponent<Chaser>().StopAllCoroutines();
		GridObject dummy = room.AddGridObject(Prefab("Prefabs/Monsters/Dummy"), hero.gridPos, true);
		hero.health.InvincibleFromFront = true;
		slime.attack.DoDamageFromAnimation();
		Assert.Equal(2, hero.health.hearts);
		Assert.True(dummy.health.dead);

		// An arrow that strikes a pillar it cannot hurt breaks on it, once.
		GameObject pillar = Build("Pillar", typeof(BoxCollider), typeof(BlockerHealth));
		pillar.SetActive(true);
		GridObject trap = room.AddGridObject(Prefab("Prefabs/Traps/ArrowTrap"), new IntVector2(0, 1), true);
		trap.attack.LaunchProjectiles();
		Frames(1);
		Projectile arrow = UnityEngine.Object.FindObjectsOfType<Projectile>().Single();
		int pooled = 0;
		arrow.OnBecomePoolable += x => pooled++;
		TriggerEnter(arrow, pillar.GetComponent<Collider>());
		Assert.Equal(1, pooled);
		AssertNoExceptions();
	}

	[Fact]
	public void AHitLeavesTheHeroInvincibleForItsTimeAndASecondHitMidFlashStartsItAfreshAndRestoresHisLook()
	{
		BootAfterTutorial();
		Play();
		Health health = Hero.health;
		MeshRenderer body = Hero.gameObject.AddComponent<MeshRenderer>();
		body.material = new Material((Shader)null);
		Material own = body.material;

		// A blow he survives leaves him flashing, invincible for his 0.25 s (in flashes of 0.12 s), no longer.
		health.DamageHealth(null, 1, false);
		Assert.True(health.isInvincible);
		Assert.True(GameHost.RunUntil(() => !health.isInvincible, 15));
		Assert.Same(own, body.material);

		// Healed, he is hit again, and mid-flash a fall (which ignores invincibility) hurts him too (kept from dying
		// here): its invincibility outlasts the first one's, and after it he looks himself.
		health.ReceiveHealth(1);
		health.canDie = false;
		health.DamageHealth(null, 1, false);
		Frames(9);
		health.DamageHealth(null, 1, false, true);
		Frames(8);
		Assert.True(health.isInvincible);
		Assert.True(GameHost.RunUntil(() => !health.isInvincible, 10));
		Assert.Same(own, body.material);
		AssertNoExceptions();
	}

	[Fact]
	public void ATrapTurnsAQuarterInItsTurnDurationAfterAnAttack()
	{
		GameObject trap = Build("Turning Trap", typeof(GridObject), typeof(Attack), typeof(AttackRotator));
		trap.GetComponent<AttackRotator>().turnType = AttackRotator.TurnType.Right;
		trap.SetActive(true);

		// Its attack done, it turns a quarter to the right in its half-second turn (16 frames).
		trap.GetComponent<Attack>().AttackFinished();
		Frames(17);
		Assert.Equal(90f, trap.transform.rotation.eulerAngles.y, 2);
		AssertNoExceptions();
	}

	[Fact]
	public void TwoCharmsOnAHunterEndWithItsOwnTeamAndALightMagesLaunchersFollowItsFullHealth()
	{
		BootAfterTutorial();
		Room room = Hero.room;

		// A slime charmed for a second, and for two more half a second later, hunts monsters, then the hero again.
		GridObject slime = room.AddGridObject(Prefab("Prefabs/Monsters/Slime"), new IntVector2(1, 2), true);
		Chaser hunter = slime.GetComponent<Chaser>();
		hunter.StopAllCoroutines();
		CharmSpell.Cast(hunter, Hero, new CharmSettings { Duration = 1f });
		Frames(15);
		CharmSpell.Cast(hunter, Hero, new CharmSettings { Duration = 2f });
		Assert.Equal(Team.MONSTER, hunter.TargetTeam);
		Frames(75);
		Assert.Equal(Team.PLAYER, hunter.TargetTeam);

		// A light mage of two hearts shown on the character select's cutout, at full health, shoots buffed; hurt,
		// he shoots as normal.
		Press("Heroes Button");
		WaitForScreen(InterfaceScreenType.CharacterSelect);
		GameObject template = Build("Light Mage", typeof(GridObject), typeof(Health), typeof(Attack), typeof(BoxCollider), typeof(LightMagePassivePower));
		template.GetComponent<GridObject>().type = GridObjectType.Player;
		GameHost.Set(template.GetComponent<GridObject>(), "_id", "light_mage");
		GameHost.Set(template.GetComponent<Health>(), "_maxHearts", new TieredInt(2));
		LightMagePassivePower power = template.GetComponent<LightMagePassivePower>();
		foreach (string name in new[] { "NormalLauncher", "BuffedLauncher" })
		{
			GameObject launcher = new GameObject(name, typeof(ProjectileLauncher));
			launcher.transform.SetParent(template.transform, false);
			GameHost.Set(power, name, launcher.GetComponent<ProjectileLauncher>());
		}
		GridObject mage = Resources.FindObjectsOfTypeAll<DungeonCutout>().Single().AddGridObject(template.GetComponent<GridObject>(), new IntVector2(1, 3), true);
		power = mage.GetComponent<LightMagePassivePower>();
		Assert.True(power.BuffedLauncher.enabled);
		Assert.False(power.NormalLauncher.enabled);
		mage.health.DamageHealth(null, 1, false);
		Assert.False(power.BuffedLauncher.enabled);
		Assert.True(power.NormalLauncher.enabled);
		AssertNoExceptions();
	}
}
