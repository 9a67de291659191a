using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Heroes, their unlocks and levels, and their companions.
public class HeroJobsTests : GameTest
{
	// The arrow key held for a frame scrolls the line of heroes by one.
	static void Scroll(float direction)
	{
		Input.SetAxis("Horizontal", direction);
		Frames(1);
		Input.SetAxis("Horizontal", 0f);
		Frames(20);
	}

	[Fact]
	public void CharacterSelectScrollsShowsCostumesSelectsAndTheSpecialHeroPurchaseAnswersUnpaid()
	{
		BootAfterTutorial();
		Press("Heroes Button");
		WaitForScreen(InterfaceScreenType.CharacterSelect);
		CharacterSelectInterfaceScreen screen = Current<CharacterSelectInterfaceScreen>();
		Assert.Equal("random", screen.SelectedPlayer.id);

		// Left of the random hero: the knight, then the pirate sold in a package.
		Scroll(-1f);
		Assert.Equal("knight", screen.SelectedPlayer.id);
		Scroll(-1f);
		Assert.Equal("pirate", screen.SelectedPlayer.id);
		Press("buttonGroup/selectCharacterButton");
		Frames(5);
		Assert.Equal(1f, GameHost.Get<CanvasGroup>(screen, "specialGroup").alpha);
		Assert.Equal("Pirate + Gold", GameHost.Get<LootyText>(screen, "specialTitle").TextMesh.text);
		Press("specialGroup/specialButton");
		Frames(5);
		Assert.Contains("Purchase pirate_package unpaid", Yodo1Manager.requests);
		Assert.False(SaveManager.Instance.IsHeroUnlocked("pirate"));
		Assert.Equal(InterfaceScreenType.CharacterSelect, Screen);
		Press("specialGroup/Close Button");
		Frames(25);

		// The knight's costumes: the base one, and one that his level 2 brings.
		Scroll(1f);
		Assert.Equal("knight", screen.SelectedPlayer.id);
		Press("buttonGroup/selectCharacterCostumeButton");
		Frames(5);
		CostumeSelectRow[] rows = GameHost.Get<Transform>(screen, "costumesRowContainer").GetComponentsInChildren<CostumeSelectRow>();
		Assert.Equal(2, rows.Length);
		Assert.False(GameHost.Get<LootyButton>(rows[0], "_selectButton").disabledAndHidden);
		Assert.True(GameHost.Get<LootyButton>(rows[1], "_selectButton").disabledAndHidden);
		Assert.Equal("Unlocks at level 2", GameHost.Get<LootyText>(rows[1], "_lockedText").TextMesh.text);
		Press("_selectButton", rows[0]);
		Frames(25);
		Assert.Equal(0f, GameHost.Get<CanvasGroup>(screen, "costumeOverlayGroup").alpha);
		// Shown on the cutout's middle tile, he turns to each side in turn.
		Assert.Equal(new IntVector2(2, 3), screen.SelectedPlayer.gridPos);
		Assert.True(GameHost.RunUntil(() => screen.SelectedPlayer.facingDirection == IntVector2.right, 90));

		Press("buttonGroup/selectCharacterButton");
		Frames(30);
		Assert.Equal(InterfaceScreenType.StartOfRun, Screen);
		Assert.Equal("knight", SaveManager.Instance.CurrentCharacterID);
		AssertNoExceptions();
	}

	[Fact]
	public void ThePrizeMachineRefusesWithoutEnoughCoinsAndOtherwiseGivesARandomHero()
	{
		BootAfterTutorial();
		Press("Prize Machine Button");
		WaitForScreen(InterfaceScreenType.PrizeMachine);
		Assert.Equal(300, SaveManager.Instance.Coins);
		Assert.False(GameHost.Get<LootyButton>(InterfaceManager.Instance.CurrentScreen, "useMachineButton").interactable);

		// Back later with 1300 coins: a pull from the start screen takes 500.
		Input.Press(KeyCode.Escape);
		WaitForScreen(InterfaceScreenType.StartOfRun);
		SaveManager.Instance.AddCoins(1000, CoinSourceReason.Quest);
		CharacterUnlockedInterfaceScreen unlocked = Pull(1);
		Assert.Equal(800, SaveManager.Instance.Coins);
		Assert.Contains("Event EventGachaCost start", Yodo1Manager.analytics);
		Assert.Equal("character_unlocked_title", GameHost.Get<LootyText>(unlocked, "title").LocalizationID);
		Assert.Equal("Archer", GameHost.Get<LootyText>(unlocked, "heroName").TextMesh.text);
		Assert.True(SaveManager.Instance.IsHeroUnlocked("archer"));
		Assert.Equal("archer", SaveManager.Instance.CurrentCharacterID);
		AssertNoExceptions();
	}

	// With enough coins, goes to the prize machine and pulls it (seeded to give the hero at that place in the draw) and waits for the hero shown.
	static CharacterUnlockedInterfaceScreen Pull(int draw)
	{
		if (!SaveManager.Instance.CanAffordToUnlockCharacter)
		{
			SaveManager.Instance.AddCoins(SaveManager.Instance.CostToUnlockNewCharacter - SaveManager.Instance.Coins, CoinSourceReason.Quest);
		}
		// From the start screen, or again from the hero just pulled, once its button is in.
		string button = Screen == InterfaceScreenType.CharacterUnlocked ? "normalButtonsGroup/prizeMachineButton" : "Prize Machine Button";
		Assert.True(GameHost.RunUntil(() => Pressable(button), 90));
		Press(button);
		WaitForScreen(InterfaceScreenType.PrizeMachine);
		PrizeMachineInterfaceScreen machine = Current<PrizeMachineInterfaceScreen>();
		Assert.True(GameHost.Get<LootyButton>(machine, "useMachineButton").interactable);
		int seed = 0;
		int heroes = ResourcesManager.GetAllPlayers().Count(x => x.availableInVendingMachine || SaveManager.Instance.IsHeroUnlocked(x));
		do
		{
			Random.InitState(++seed);
		}
		while (Random.Range(0, heroes) != draw);
		Random.InitState(seed);
		Press("useMachineButton");
		WaitForScreen(InterfaceScreenType.CharacterUnlocked);
		return Current<CharacterUnlockedInterfaceScreen>();
	}

	[Fact]
	public void ADuplicateHeroGivesExperienceAndItsLevelUpBringsTheLevelReward()
	{
		BootAfterTutorial();
		Player knight = HeroById("knight");
		CharacterUnlockedInterfaceScreen unlocked = Pull(0);
		Assert.Equal("character_level_max", GameHost.Get<LootyText>(unlocked, "title").LocalizationID);
		Assert.Equal(2, SaveManager.Instance.GetHeroLevel(knight));
		Assert.Equal(0, SaveManager.Instance.GetHeroExperience(knight));
		Assert.Equal(1f, GameHost.Get<CanvasGroup>(unlocked, "levelUpButtonsGroup").alpha);

		// The player watches the bar fill up to the new level, then goes on.
		Frames(30);
		Assert.Equal("2", GameHost.Get<LootyText>(unlocked, "_levelText").TextMesh.text);
		Press("levelUpButtonsGroup/Level Up Button");
		WaitForScreen(InterfaceScreenType.LevelUp);
		LevelUpInterfaceScreen levelUp = Current<LevelUpInterfaceScreen>();
		Assert.Equal("2", GameHost.Get<LootyText>(levelUp, "_levelText").TextMesh.text);
		Assert.Equal("costume_unlocked", GameHost.Get<LootyText>(levelUp, "_upgradeText").LocalizationID);
		Assert.Equal(1, SaveManager.Instance.GetHeroCostumeIndex(knight));
		Assert.Equal(1, GameHost.Get<Player>(levelUp, "hero").GetComponentInChildren<MeshAnimator>().SkinIndex);
		Assert.Equal("knight", SaveManager.Instance.CurrentCharacterID);
		AssertNoExceptions();

		// The next time the game opens, the save still has them.
		Reboot();
		knight = HeroById("knight");
		Assert.Equal(2, SaveManager.Instance.GetHeroLevel(knight));
		Assert.Equal(1, SaveManager.Instance.GetHeroCostumeIndex(knight));
		Assert.Equal("knight", SaveManager.Instance.CurrentCharacterID);

		// More of him bring level 3, whose reward is health: the hero shown has a heart more.
		do
		{
			unlocked = Pull(0);
		}
		while (SaveManager.Instance.GetHeroLevel(knight) < 3);
		Press("levelUpButtonsGroup/Level Up Button");
		WaitForScreen(InterfaceScreenType.LevelUp);
		levelUp = Current<LevelUpInterfaceScreen>();
		Assert.Equal("improved", GameHost.Get<LootyText>(levelUp, "_upgradeText").LocalizationID);
		Assert.Equal(3, GameHost.Get<Player>(levelUp, "hero").health.MaxHearts);
		AssertNoExceptions();
	}

	// From the hero just pulled, on to the heroes and back to the start with him, and plays: the hero stands in the
	// first room, free to move (the parrot not yet off).
	static Player PlayFromStart()
	{
		Press("normalButtonsGroup/heroSelectButton");
		WaitForScreen(InterfaceScreenType.CharacterSelect);
		Press("buttonGroup/selectCharacterButton");
		Play(false);
		return Hero;
	}

	[Fact]
	public void TheParrotFetchesCoinsForItsHeroAndTheDuckPecksAMonster()
	{
		BootAfterTutorial();
		Pull(3);
		Player captain = PlayFromStart();
		Assert.Equal("captain", captain.id);
		Assert.NotNull(Object.FindObjectOfType<ParrotCompanion>());
		int coins = SaveManager.Instance.Coins;
		IntVector2 stands = captain.gridPos;
		captain.room.AddGridObject(Prefab("Prefabs/Treasure/Coin"), new IntVector2(0, 5), true);
		List<Pickup> pickups = captain.room.GetPickups();
		Assert.True(GameHost.RunUntil(() => pickups.All(x => x.PickedUp), 240));
		Assert.Equal(coins + pickups.Count, SaveManager.Instance.Coins);
		Assert.Equal(stands, captain.gridPos);

		// The next day the player pulls the farmer, whose duck pecks the monster in his room once, then flies off. Called
		// back to him before it is gone (as his entering the next room calls it), it pecks a monster once more, and
		// flies off again.
		Reboot();
		Pull(2);
		Player farmer = PlayFromStart();
		Assert.Equal("farmer", farmer.id);
		DuckCompanion duck = Object.FindObjectOfType<DuckCompanion>();
		GridObject slime = farmer.room.AddGridObject(Prefab("Prefabs/Monsters/Slime"), new IntVector2(0, 5), true);
		int hearts = slime.health.hearts;
		Assert.True(GameHost.RunUntil(() => slime.health.hearts < hearts, 150));
		Assert.True(GameHost.RunUntil(() => GameHost.Get<Animator>(duck, "animator").GetBool("exit"), 45));
		duck.SpawnAtOwner(farmer);
		GridObject next = farmer.room.AddGridObject(Prefab("Prefabs/Monsters/Slime"), new IntVector2(4, 5), true);
		Assert.True(GameHost.RunUntil(() => next.health.hearts < hearts, 150));
		Assert.True(GameHost.RunUntil(() => duck.poolable, 90));
		AssertNoExceptions();
	}

	[Fact]
	public void SlainSlimesAndAFreedCageUnlockTheirHeroesAtTheRunsEnd()
	{
		BootAfterTutorial();
		// A crate in the run's rooms may hide the secret hero's cage instead (here it always does); the player takes
		// the knight from the heroes into a new run.
		PlayerManager.Instance.secretBlockerSpawnChance = 1f;
		Press("Heroes Button");
		WaitForScreen(InterfaceScreenType.CharacterSelect);
		Random.InitState(6);
		Press("buttonGroup/selectCharacterButton");
		Play(false);
		Player knight = Hero;
		// On through the first room (the game's E key), to the cage in the place of the next room's crate; the knight
		// breaks the cage and slays three slimes.
		Input.Press(KeyCode.E);
		Assert.True(GameHost.RunUntil(() => knight.room != null && knight.room.roomNumber == 1 && !knight.TransitioningRooms && !CameraManager.instance.IsTransitioningToRoom, 150));
		Assert.True(PlayerManager.Instance.SecretHeroBlockerSpawnedThisRun);
		Assert.DoesNotContain(knight.room.gridObjects, x => x.id == "crate");
		GridObject cage = knight.room.gridObjects.Single(x => x.id == "secret_cage");
		Assert.Equal(new IntVector2(0, 4), cage.gridPos);
		cage.health.DamageHealth(knight.attack, cage.health.hearts, false);
		for (int i = 0; i < 3; i++)
		{
			GridObject slime = knight.room.AddGridObject(Prefab("Prefabs/Monsters/Slime"), new IntVector2(i, 5), true);
			slime.health.DamageHealth(knight.attack, slime.health.hearts, false);
		}
		Frames(5);
		Assert.Equal(3, SaveManager.Instance.Stats.GetStatAmount(QuestEventType.DefeatMonster, "slime"));
		Assert.Equal(3, SaveManager.Instance.Stats.GetStatAmount(QuestEventType.DefeatSlime));
		Assert.Contains("Progression Start:Dungeon:Knight 1", GameAnalyticsSDK.GameAnalytics.events);
		Assert.Equal(new[] { "ninja", "slime_lord" }, InterfaceManager.Instance.PlayersToUnlockAtEndOfRun.OrderBy(x => x));
		Assert.False(SaveManager.Instance.IsHeroUnlocked("slime_lord"));

		// The run ends: after the score (a highscore, any quests), the game over unlocks one of them and shows it.
		PlayerManager.Instance.Kill();
		NextFromScore();
		Assert.True(PassTo(InterfaceScreenType.CharacterUnlocked, 450));
		string hero = SaveManager.Instance.CurrentCharacterID;
		Assert.Contains(hero, new[] { "ninja", "slime_lord" });
		Assert.True(SaveManager.Instance.IsHeroUnlocked(hero));
		Assert.DoesNotContain(hero, InterfaceManager.Instance.PlayersToUnlockAtEndOfRun);
		AssertNoExceptions();
	}
}
