/*
 * Shows a hero the player has just received, either as a brand-new unlock or as a duplicate that
 * is turned into experience for that hero. PrepareToDisplayPlayer has to run before Enter. It
 * spawns the hero model into heroPrefabContainer, stores it in the hero field together with the
 * heroIsNew flag, and fills in the name and the optional description. Enter then plays the sounds
 * and picks one of three button groups, depending on whether gameplay is running. For a new hero
 * it selects that hero; for a duplicate it adds the experience and animates the two progress bars.
 * AfterExitTransitionCompleted returns the hero to its pool, and HandleEscape routes back
 * according to whichever button group is visible.
 */
using System;
using UnityEngine;
using System.Linq;

public class CharacterUnlockedInterfaceScreen : InterfaceScreen
{
	[Header("Character Unlock Screen")]
	[SerializeField] private CanvasGroup titleGroup;
	[SerializeField] private LootyText title;
	[SerializeField] private LootyText heroName;
	[SerializeField] private LootyText description;
	[SerializeField] private CanvasGroup descriptionGroup;
	[SerializeField] private Transform heroPrefabContainer;
	[SerializeField] private ParticleSystem[] unlockParticles;
	[SerializeField] private CanvasGroup prizeMachineButton;
	[SerializeField] private RectTransform buttonsContainer;
	[SerializeField] private RectTransform titleContainer;
	[SerializeField] private RectTransform heroContainer;
	[SerializeField] private LootyButton heroSelectButton;
	[Header("Experience Bar")]
	[SerializeField] private CanvasGroup _experienceGroup;
	[SerializeField] private LootyText _levelText;
	[SerializeField] private ProgressBar _oldExperienceBar;
	[SerializeField] private ProgressBar _newExperienceBar;
	[SerializeField] private Transform experienceSpawn;
	[SerializeField] private Transform _experienceDestinationA;
	[SerializeField] private Transform _experienceDestinationB;
	[Header("Actions")]
	[SerializeField] private CanvasGroup normalButtonsGroup;
	[SerializeField] private CanvasGroup levelUpButtonsGroup;
	[SerializeField] private CanvasGroup gameButtonsGroup;

	private Player hero;
	private bool heroIsNew;

	public override void Enter()
	{
		base.Enter();
		
		// Moves the hero model onto the UI layer while the screen is shown. Exit (when instant)
		// and AfterExitTransitionCompleted put it back on the "Inactive Room" layer.
		heroPrefabContainer.SetLayerRecursively(LayerMask.NameToLayer("UI"));

		// Sound.
		Singleton<InterfaceSoundsList>.Instance.heroBoxExplode.Play();
	
		// Outside play mode nothing after the sound runs. The steps below rely on the hero
		// instance, which PrepareToDisplayPlayer only creates in play mode.
		if (!Application.isPlaying)
		{
			return;
		}

		if (!TutorialManager.IsTutorialInProgress)
		{
			// The prize machine button twinkles only when the player can afford another unlock.
			// During the tutorial this block is skipped, so the twinkle keeps whatever state it
			// already had.
			TwinkleButton twinkleButton = prizeMachineButton.GetComponentInChildren<TwinkleButton>();
			if (twinkleButton != null)
			{
				if (Singleton<SaveManager>.Instance.CanAffordToUnlockCharacter)
				{
					twinkleButton.StartTwinkle();
				}
				else
				{
					twinkleButton.StopTwinkle();
				}
			}
		}
		
		// Resets the model's rotation 0.1 s after entry. The hero field must already be set by
		// then, which is why PrepareToDisplayPlayer has to be called first.
		CoAnimator.Callback(() => hero.transform.localRotation = Quaternion.identity, 0.1f);
		
		// Set defaults
		normalButtonsGroup.SetVisibleAndInteractable(false);
		gameButtonsGroup.SetVisibleAndInteractable(false);
		levelUpButtonsGroup.SetVisibleAndInteractable(false);
		titleGroup.SetVisibleAndInteractable(true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		
		// Show normal buttons if we're at 'Game Over'.
		if (Singleton<InterfaceManager>.Instance.currentState == InterfaceState.Running)
		{
			// Probably a level up.
			gameButtonsGroup.SetVisibleAndInteractable(true);
		}
		else
		{
			// When no game is running, the normal buttons are shown. The hero select button shows
			// its notice if any hero is flagged InfoUpdated.
			normalButtonsGroup.SetVisibleAndInteractable(true);
			heroSelectButton.ShowNotice = Singleton<SaveManager>.Instance.IsAnyHeroNeedNotice(CharacterPlayState.InfoUpdated);
		}
		
		// If new, unlock this hero.
		if (heroIsNew)
		{
			title.LocalizationID = "character_unlocked_title";
			Singleton<InterfaceSoundsList>.Instance.newHeroUnlocked.Play();

			// A newly unlocked hero gains no duplicate experience, so the experience bar stays
			// hidden.
			_experienceGroup.SetVisibleAndInteractable(false);

			if (Singleton<InterfaceManager>.Instance.currentState != InterfaceState.Running)
			{
				// The new hero becomes the selected player only when no game is running. During a
				// run the current selection is left as it is.
				Singleton<SaveManager>.Instance.SetSelectedPlayer(hero.id);
			}

			foreach (var particles in unlockParticles)
			{
				particles.Play();
			}
		}
		// Otherwise level up our duplicate pool which nets us more experience.
		else
		{
			title.LocalizationID = "character_level_max";

			Singleton<InterfaceSoundsList>.Instance.oldHeroUnlocked.Play();
			
			_experienceGroup.SetVisibleAndInteractable(true);

			// Level, experience and the threshold are read before AddExperienceToHero changes
			// them, so the bars can animate from the old values to the new ones.
			int oldLevel = Singleton<SaveManager>.Instance.GetHeroLevel(hero);
			int oldExperience = Singleton<SaveManager>.Instance.GetHeroExperience(hero);
			int oldExperienceToGo = Singleton<PlayerManager>.Instance.GetExperienceToLevelUp(oldLevel);

			// The label keeps the old level until the level-up callback below writes the new one.
			_levelText.UnlocalizedTitle = "" + oldLevel;

			const float duration = 0.8f;

			int experienceToAdd = Singleton<PlayerManager>.Instance.GetExperienceToAddFromDuplicate(oldLevel);

			HeroAddExperienceResult result = Singleton<SaveManager>.Instance.AddExperienceToHero(hero, experienceToAdd);
			int newLevel = Singleton<SaveManager>.Instance.GetHeroLevel(hero);
			int newExperience = Singleton<SaveManager>.Instance.GetHeroExperience(hero);
			int newExperienceToGo = Singleton<PlayerManager>.Instance.GetExperienceToLevelUp(newLevel);

			// At max level the old bar is empty and the new bar full, so the bar reads as
			// complete. Otherwise both bars start at the old fraction: for example, 30 of 120
			// gives 0.25. The new bar then grows ahead of the old one.
			if (oldLevel == Singleton<PlayerManager>.Instance.GetMaxLevel(hero))
			{
				_oldExperienceBar.value = 0f;
				_newExperienceBar.value = 1f;
			}
			else
			{
				_oldExperienceBar.value = (float)oldExperience / oldExperienceToGo;
				_newExperienceBar.value = _oldExperienceBar.value;
			}

			// Unless the hero was already at max level, the title is hidden and experience icons
			// fly from experienceSpawn towards the two destinations. They start at duration - 0.2
			// = 0.6 s.
			if (result != HeroAddExperienceResult.HeroAlreadyMaxLevel)
			{
				titleGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
				
				CoAnimator.Callback(() =>
				{
					Singleton<InterfaceManager>.Instance.SpawnAnimation(InterfaceSpawnActionType.Frenzy, InterfaceSpawnIconType.Experience,
						experienceToAdd, experienceSpawn, _experienceDestinationA, _experienceDestinationB);
				}, duration - 0.2f);
			}

			switch (result)
			{
				// The hero stayed within the same level, so the new bar moves straight to the new
				// fraction, for example 90 of 120 = 0.75.
				case HeroAddExperienceResult.ExperienceAdded:
					CoAnimator.Lerp
					(
						() => _newExperienceBar.value,
						x => _newExperienceBar.value = x,
						(float)newExperience / newExperienceToGo,
						0.25f,
						duration,
						Ease.EaseInOutQuad
					);
					break;

				case HeroAddExperienceResult.HeroAlreadyMaxLevel:
					break;

				case HeroAddExperienceResult.LeveledUp:
					// On a level-up the new bar first fills to 1. The returned animation name lets
					// the follow-up callback be attached to this lerp.
					string coAnimatorName = CoAnimator.Lerp
					(
						() => _newExperienceBar.value,
						x => _newExperienceBar.value = x,
						1f,
						0.25f,
						duration,
						Ease.EaseInOutQuad
					);

					// The local copy makes the callback use the hero from this entry, even if the
					// hero field is cleared by AfterExitTransitionCompleted before the lerp ends.
					Player leveledHero = hero;
					Action completedCallback = delegate
					{
						// After the fill completes, the old bar is cleared and the label shows the
						// new level. Below max level, the new bar restarts at 0 and fills to the
						// leftover fraction, for example 40 of 150 ≈ 0.27.
						_oldExperienceBar.value = 0f;
						Singleton<InterfaceSoundsList>.Instance.getLevelUp.Play();
						_levelText.UnlocalizedTitle = "" + newLevel;

						if (newLevel < Singleton<PlayerManager>.Instance.GetMaxLevel(leveledHero))
						{
							_newExperienceBar.value = 0f;

							CoAnimator.Lerp
							(
								() => _newExperienceBar.value,
								x => _newExperienceBar.value = x,
								(float)newExperience / newExperienceToGo,
								0.25f,
								0f,
								Ease.EaseInOutQuad
							);
						}
					};

					CoAnimator.SetCallbackAfter(coAnimatorName, completedCallback, _newExperienceBar);

					// Flagging the hero InfoUpdated is what IsAnyHeroNeedNotice checks when the
					// select button notice is set.
					Singleton<SaveManager>.Instance.SetHeroPlayState(hero, CharacterPlayState.InfoUpdated);

					// A level-up shows only the level-up buttons, overriding the group chosen
					// earlier from the interface state.
					normalButtonsGroup.SetVisibleAndInteractable(false);
					gameButtonsGroup.SetVisibleAndInteractable(false);
					levelUpButtonsGroup.SetVisibleAndInteractable(true);

					if (Singleton<InterfaceManager>.Instance.currentState != InterfaceState.Running)
					{
						Singleton<SaveManager>.Instance.SetSelectedPlayer(hero.id);
					}

					break;

				default:
					Debug.LogError("Unknown HeroAddExperienceResult! " + this);

					break;
			}
		}
	}
	
	public override void Exit(bool instant)
	{
		base.Exit(instant);
		
		// On an instant exit the model leaves the UI layer right away. Otherwise that happens in
		// AfterExitTransitionCompleted once the exit transition has finished.
		if (instant)
		{
			heroPrefabContainer.SetLayerRecursively(LayerMask.NameToLayer("Inactive Room"));
		}
	}
	
	protected override void AfterExitTransitionCompleted()
	{
		// Remove our hero.
		heroPrefabContainer.SetLayerRecursively(LayerMask.NameToLayer("Inactive Room"));

		// Unity's object truth test also treats a destroyed hero as absent. Clearing the field
		// lets the next PrepareToDisplayPlayer start from nothing.
		if (hero)
		{
			hero.BecomePoolableAndDisableComponents();
			hero = null;
		}
    }
	
	/// <summary>
	/// Must be called before Enter. It sets heroIsNew and hero, which Enter reads, and prepares the
	/// name and description texts.
	/// </summary>
	public void PrepareToDisplayPlayer(string playerID, bool newCharacter, bool skipIntro)
	{
		if (!Application.isPlaying)
		{
			return;
		}
		
		if (skipIntro)
		{
			// Skipping the intro shortens the screen's own enter duration and those of its child
			// position and alpha animators.
			overrideEnterDuration = 0.1f;
			GetComponentsInChildren<AnimateInterfacePosition>().ForEach(x => x.overrideEnterDuration = 0.05f);
			GetComponentsInChildren<AnimateInterfaceAlpha>().ForEach(x => x.overrideEnterDuration = 0.05f);
		}
		
		heroIsNew = newCharacter;
		
		// Old children are destroyed so the container holds only the hero being shown.
		heroPrefabContainer.DestroyChildren();

		// The prefab is found by matching its id against every player prefab from
		// ResourcesManager.
		Player heroInstance = ResourcesManager.InstantiatePoolable<Player>(ResourcesManager.GetAllPlayers().Where(x => x.id == playerID).FirstOrDefault(), heroPrefabContainer, true, true, true, "Inactive Room");
		hero = heroInstance;
		hero.isDummy = true;
		
		heroName.LocalizationID = heroInstance.localizationID;
		
		// The description key is built from the hero's localization id, for example "knight" gives
		// "quest_knight_unlocked". It is shown only when that key exists, and its number
		// placeholder is filled from CustomHeroUnlock when the hero has one.
		string id = "quest_" + heroInstance.localizationID + "_unlocked";

		if (Singleton<InterfaceManager>.Instance.DoesLocalizationIDExist(id))
		{
			description.LocalizationID = id;
			
			var customHeroUnlock = heroInstance.GetComponent<CustomHeroUnlock>();
			
			if (customHeroUnlock != null)
			{
				description.ReplaceNumber100 = "" + customHeroUnlock.TotalAmountRequired;
			}
			
			descriptionGroup.SetVisibleAndInteractable(true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}
		else
		{
			descriptionGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}

		Singleton<InterfaceManager>.Instance.CaptureSnapshotOfNewUnlockedHero(hero);
	}
	
	public void ViewHeroInCharacterSelect()
	{
		Singleton<InterfaceManager>.Instance.TransitionToCharacterSelectWithNewCharacter(hero);
		
		// The tutorial analytics event is sent only while the tutorial is running.
		if (TutorialManager.IsTutorialInProgress)
		{
			Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialCharacter);
		}
	}
	
	public void LevelUpTransitionButtonClicked()
	{
		Singleton<InterfaceManager>.Instance.TransitionToLevelUp(hero);
	}
	
	public void Share()
	{
		Singleton<InterfaceManager>.Instance.OpenShareNewHeroOverlay();
	}
	
	public override void HandleEscape()
	{
		// During the tutorial's KnightDied stage, escape always leads to character select.
		// Otherwise the first visible button group (alpha above 0) decides where escape goes.
		if (TutorialManager.IsTutorialInProgress && TutorialManager.CurrentStage == TutorialStage.KnightDied)
		{
			ViewHeroInCharacterSelect();
		}
		else if (normalButtonsGroup.alpha > 0f)
		{
			Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.GameOverActions);
		}
		else if (gameButtonsGroup.alpha > 0f)
		{
			Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.Gameplay);
		}
		else if (levelUpButtonsGroup.alpha > 0f)
		{
			LevelUpTransitionButtonClicked();
		}
	}
}
