/*
 * Screen that celebrates a hero's level-up. SetHero stores a pooled dummy copy of the hero, Enter
 * shows that copy in a UI container along with the new level and its reward, and
 * AfterExitTransitionCompleted returns the copy to the pool. SetHero must run before each Enter,
 * because Enter reads hero throughout and the exit hook sets it to null. The level comes from
 * SaveManager. The reward is the hero's reward type for that level, matched against the serialized
 * reward table.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpInterfaceScreen : InterfaceScreen
{
	[Header("Level Up Screen")]
	[SerializeField] private Transform _heroContainer;
	[SerializeField] private LevelUpRewardInfo[] _rewardInfos;
	[SerializeField] private LootyText _levelText;
	[SerializeField] private LootyText _upgradeText;
	[SerializeField] private Image _upgradeImage;
	[SerializeField] private ParticleSystem confetti;
	[SerializeField] private LootyButton heroSelectButton;
	[SerializeField] private CanvasGroup normalButtonsGroup;
	[SerializeField] private CanvasGroup gameButtonsGroup;
	
	private TransformUIContainer heroTransformContainer;
	private Player hero;
	
	public void SetHero (Player hero)
	{
		// The copy, not the Player passed in, is what Enter displays and what the exit hook
		// returns to the pool.
		this.hero = ResourcesManager.InstantiatePoolable<Player>(hero);
		this.hero.isDummy = true;
	}
	
	public override void Enter ()
	{
		base.Enter();
		confetti.Play();

		Singleton<InterfaceSoundsList>.Instance.newHeroUnlocked.Play();

		if (!Application.isPlaying) return;
		
		
		// Spawn the character on display.
		if (heroTransformContainer != null) {
			// Clears the container and children left from a previous entry before the new hero is
			// attached.
			heroTransformContainer.DestroyChild();
		}
		MitabexHelper.DestroyChildren(_heroContainer);
		
		// This runs at the end of the frame, after AttachChild below has parented the hero.
		CoAnimator.CallbackAtEndOfFrame(() => {
			MitabexHelper.ResetLocal(hero.transform);
		});
		heroTransformContainer = Singleton<InterfaceManager>.Instance.GetNewTransformUIContainer().AttachTo(_heroContainer);
		heroTransformContainer.AttachChild(hero.transform, TransformUIScale.Large);
		
		// Both groups are hidden first and then exactly one is shown. HandleEscape later picks its
		// destination by checking which group has nonzero alpha.
		MitabexHelper.SetVisibleAndInteractable(normalButtonsGroup, false, MitabexHelper.LayoutElementAction.NoAction);
		MitabexHelper.SetVisibleAndInteractable(gameButtonsGroup, false, MitabexHelper.LayoutElementAction.NoAction);
		if (Singleton<InterfaceManager>.Instance.currentState == InterfaceState.Running) {
			MitabexHelper.SetVisibleAndInteractable(gameButtonsGroup, true, MitabexHelper.LayoutElementAction.NoAction);
		}
		else {
			MitabexHelper.SetVisibleAndInteractable(normalButtonsGroup, true, MitabexHelper.LayoutElementAction.NoAction);
			Singleton<SaveManager>.Instance.SetSelectedPlayer(hero.id);
			heroSelectButton.ShowNotice = Singleton<SaveManager>.Instance.IsAnyHeroNeedNotice(CharacterPlayState.InfoUpdated);
		}
		
		
		var level = Singleton<SaveManager>.Instance.GetHeroLevel(hero);
		if (level == 2) {
			Yodo1Manager.Instance.UnlockAchievementStep(AchievementType.StrongerCompanion);
		}
		
		// Grab the reward info
		var rewardInfo = GetRewardInfo(hero);
		// Set the level text, image and reward text.
		_levelText.UnlocalizedTitle = "" + level;
		_upgradeImage.sprite = rewardInfo.Icon;
		
		if (rewardInfo.RewardType == LevelUpRewardType.Costume) {
			_upgradeText.LocalizationID = rewardInfo.GetLocalizationID();
			// Counts the costume rewards from level 1 up to the current level to get the costume
			// index. For example, if levels 2 and 4 grant costumes, reaching level 4 gives index
			// 2.
			var costumeIndex = Enumerable.Range(1, Singleton<SaveManager>.Instance.GetHeroLevel(hero)).Sum(x => hero.GetLevelUpReward(x) == LevelUpRewardType.Costume ? 1 : 0);
			Debug.Log("unlocked costume, setting new costume index to " + costumeIndex);
			Singleton<SaveManager>.Instance.SetHeroCostumeIndex(hero, costumeIndex);
			hero.RefreshMeshAnimators();
		}
		else {
			_upgradeText.LocalizationID = "improved";
			// Rewards other than costumes use the shared "improved" text, with the reward's
			// localized name inserted through ReplaceNumber100.
			_upgradeText.ReplaceNumber100 = Singleton<InterfaceManager>.Instance.GetLocalizedString(rewardInfo.GetLocalizationID());
		}
		if (rewardInfo.RewardType == LevelUpRewardType.Unknown)
		{
			Debug.LogWarning("Unknown level up reward type for " + hero + " at level " + level);
		}
	}
	
	private LevelUpRewardInfo GetRewardInfo (Player hero)
	{
		var rewardType = hero.GetLevelUpReward(Singleton<SaveManager>.Instance.GetHeroLevel(hero));
		// First throws InvalidOperationException when no entry matches, so the table needs an
		// entry for every reward type a hero can return, including Unknown if it can occur.
		return _rewardInfos.First(x => x.RewardType == rewardType);
	}
	
	public void HeroSelectClicked ()
	{
		Singleton<InterfaceManager>.Instance.TransitionToCharacterSelectWithNewCharacter(hero);
	}
	
	protected override void AfterExitTransitionCompleted()
	{
		if (hero != null) {
			hero.BecomePoolableAndDisableComponents();
			hero = null;
		}
	}
	
	public override void HandleEscape()
	{
		if (normalButtonsGroup.alpha > 0f) {
			Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.GameOverActions);
		}
		else if (gameButtonsGroup.alpha > 0f) {
			Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.Gameplay);
		}
	}
}
