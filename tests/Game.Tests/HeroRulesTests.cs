using System.Collections.Generic;
using System.Linq;
using Xunit;

// The rules heroes rest on: experience and levels, and the prize machine's draw.
public class HeroRulesTests : GameTest
{
	[Fact]
	public void ExperienceGrowsWithTheLevelCarriesOverOneLevelAtATimeAndStopsAtTheMax()
	{
		Boot();
		PlayerManager players = PlayerManager.Instance;
		SaveManager save = SaveManager.Instance;
		// The level-up cost is 500 times the level squared: 500, 2000, 4500.
		Assert.Equal(new[] { 500, 2000, 4500 }, new[] { 1, 2, 3 }.Select(players.GetExperienceToLevelUp));
		Assert.Equal(new[] { 500, 667, 900 }, new[] { 1, 2, 3 }.Select(players.GetExperienceToAddFromDuplicate));

		Player archer = HeroById("archer");
		Assert.Equal(HeroAddExperienceResult.ExperienceAdded, save.AddExperienceToHero(archer, 300));
		Assert.Equal(1, save.GetHeroLevel(archer));
		Assert.Equal(300, save.GetHeroExperience(archer));
		Assert.Equal(1, players.GetTier(archer));

		// 200 more reach level 2; the rest is kept, even past what level 3 needs, and the next gain levels up again.
		Assert.Equal(HeroAddExperienceResult.LeveledUp, save.AddExperienceToHero(archer, 2500));
		Assert.Equal(2, save.GetHeroLevel(archer));
		// The total is 300 + 2500 - 500, so only level 1's cost is taken, even though 2300 already
		// covers level 2's 2000.
		Assert.Equal(2300, save.GetHeroExperience(archer));
		// A single point is enough because the 2300 kept from before already covers level 2's
		// cost.
		Assert.Equal(HeroAddExperienceResult.LeveledUp, save.AddExperienceToHero(archer, 1));
		Assert.Equal(3, save.GetHeroLevel(archer));
		Assert.Equal(2, players.GetTier(archer));
		// At level 3, more experience is refused and the level stays.
		Assert.Equal(HeroAddExperienceResult.HeroAlreadyMaxLevel, save.AddExperienceToHero(archer, 5000));
		Assert.Equal(3, save.GetHeroLevel(archer));
		Assert.Equal(LevelUpRewardType.Costume, archer.GetLevelUpReward(2));
		Assert.Equal(LevelUpRewardType.Unknown, archer.GetLevelUpReward(1));
		AssertNoExceptions();
	}

	[Fact]
	public void TheDrawCostsCoinsIsRefusedWithoutThemAndOnlyGivesHeroesOfTheMachineOrAlreadyOwned()
	{
		Boot();
		TutorialManager.FinishTutorial();
		SaveManager save = SaveManager.Instance;
		// A new save starts with 300 coins, which is short of the draw's cost.
		Assert.Equal(300, save.Coins);
		PlayerUnlockResult refused = save.UnlockNewRandomCharacter();
		Assert.Equal(PlayerUnlockResultType.CannotAfford, refused.type);
		Assert.Null(refused.player);
		Assert.Equal(300, save.Coins);

		List<PlayerUnlockResult> draws = new List<PlayerUnlockResult>();
		save.onPlayerUnlocked += draws.Add;
		for (int i = 0; i < 20; i++)
		{
			// Each pass adds exactly the cost, so every paid draw brings the balance back to 300.
			save.AddCoins(save.CostToUnlockNewCharacter, CoinSourceReason.Quest);
			save.UnlockNewRandomCharacter();
		}
		Assert.Equal(300, save.Coins);
		Assert.Equal(20, draws.Count);
		Assert.All(draws, x => Assert.Contains(x.player.id, new[] { "knight", "archer", "farmer", "captain" }));
		// A hero comes as new at most once, and later draws of it count as old.
		Assert.All(draws.Where(x => x.type == PlayerUnlockResultType.NewCharacterUnlocked), x => Assert.Single(draws, y => y.player == x.player && y.type == x.type));
		// The knight is owned from the start, so it never comes as new.
		Assert.All(draws.Where(x => x.player.id == "knight"), x => Assert.Equal(PlayerUnlockResultType.OldCharacterUnlocked, x.type));
		Assert.False(save.IsHeroUnlocked("pirate") || save.IsHeroUnlocked("ninja") || save.IsHeroUnlocked("slime_lord"));

		// Free draws (the daily chest's) take nothing; an unknown hero is refused.
		Assert.NotNull(save.UnlockNewRandomCharacter(false).player);
		Assert.Equal(300, save.Coins);
		// An unknown id is reported as CannotAfford rather than with a type of its own.
		Assert.Equal(PlayerUnlockResultType.CannotAfford, save.UnlockSpecificCharacter("nobody").type);
		AssertNoExceptions();
	}
}
