/*
 * A singleton holding the game's interface sounds, grouped by screen under inspector headers.
 * LoadData joins the LoadData of each listed sound with &&, so it stops at the first sound that
 * fails and leaves the later ones unloaded. It returns true only when every listed load succeeds.
 */
using UnityEngine;

public class InterfaceSoundsList : Singleton<InterfaceSoundsList>, IUsesAudioResource
{
	//generic
	[Header("Generic Sounds")]
	public InterfaceSound buttonPressed;
	public InterfaceSound screenTransitionIntro;
	public InterfaceSound screenTransitionOutro;

	//gameplay
	[Header("Gameplay")]
	public InterfaceSound logoMovementOnScreen;
	public InterfaceSound getACoin;
	public InterfaceSound loseAHeart;
	public InterfaceSound needToKillMonstersHinter;
	public InterfaceSound enemyAlerted;
	public InterfaceSound roomTransition;
	public InterfaceSound deathJingle;

	//hiscores
	[Header("Highscores")]
	public InterfaceSound newHeroHighscore;

	//continue screen
	[Header("Continue screen")]
	public InterfaceSound skipContinue;
	public InterfaceSound revivedAfterContinue;
	public InterfaceSound continueBarTickingDown;

	//character select
	[Header("Hero select screen")]
	public InterfaceSound heroSelected;
	public InterfaceSound heroScroll;
	public InterfaceSound playAsRandomHero;
	/// <summary>
	/// This sound is left out of the LoadData chain below, so its clips are not preloaded there.
	/// </summary>
	public InterfaceSound heroSelectBackgroundAmbience;

	//hero unlocking screen
	[Header("Hero unlock screen")]
	public InterfaceSound heroBoxExplode;
	public InterfaceSound oldHeroUnlocked;
	public InterfaceSound newHeroUnlocked;

	//Quests
	[Header("Quests")]
	public InterfaceSound questProgress;
	public InterfaceSound questComplete;

	//specific
	[Header("Specific Sounds")]
	public InterfaceSound replayRun;
	public InterfaceSound payCoins;
	public InterfaceSound getALotOfCoins;
	public InterfaceSound getALotOfCoinsShort; //this is a short version of getACoin sound clip, not a clip longer than getACoin.
	public InterfaceSound gameOverOptionSlideIn;

	[Header("Experience")]
	public InterfaceSound getLevelUp;
	public InterfaceSound getXP;

	[Header("Upgrade")]
	public InterfaceSound chestFly;
	public InterfaceSound openChest;
	public InterfaceSound levelUpUnlockHero;

	/// <summary>
	/// A new InterfaceSound field is preloaded only if it is added to this chain by hand. The chain
	/// order differs from the field order. Because &amp;&amp; short-circuits, a failure early in
	/// the chain blocks everything after it: if getACoin, the fifth sound, fails, the 27 sounds
	/// after it are not loaded.
	/// </summary>
	public bool LoadData()
	{
		return
			buttonPressed.LoadData()
				&& screenTransitionIntro.LoadData()
				&& screenTransitionOutro.LoadData()
				&& logoMovementOnScreen.LoadData()
				&& getACoin.LoadData()
				&& loseAHeart.LoadData()
				&& needToKillMonstersHinter.LoadData()
				&& enemyAlerted.LoadData()
				&& roomTransition.LoadData()
				&& newHeroHighscore.LoadData()
				&& skipContinue.LoadData()
				&& revivedAfterContinue.LoadData()
				&& continueBarTickingDown.LoadData()
				&& heroSelected.LoadData()
				&& heroScroll.LoadData()
				&& playAsRandomHero.LoadData()
				&& heroBoxExplode.LoadData()
				&& oldHeroUnlocked.LoadData()
				&& newHeroUnlocked.LoadData()
				&& questProgress.LoadData()
				&& questComplete.LoadData()
				&& replayRun.LoadData()
				&& payCoins.LoadData()
				&& getALotOfCoins.LoadData()
				&& getALotOfCoinsShort.LoadData()
				&& gameOverOptionSlideIn.LoadData()
				&& deathJingle.LoadData()
				&& getLevelUp.LoadData()
				&& getXP.LoadData()
				&& chestFly.LoadData()
				&& openChest.LoadData()
				&& levelUpUnlockHero.LoadData();
	}
}
