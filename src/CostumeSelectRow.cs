/*
 * Shows one costume of a hero as a selectable row. Init stores the hero and costume index,
 * rebuilds the preview from the given display and then shows either the select button or a locked
 * notice naming the unlock level. The unlock state is recomputed from the save data and the hero's
 * rewards on every read. Init must run before any click or property read, since hero and
 * costumeIndex start unset.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CostumeSelectRow : MonoBehaviour {
	public Action<CostumeSelectRow> OnCostumeSelected;

	[SerializeField, Header("References")]
	private Transform _costumeContainer;
	[SerializeField]
	private LootyButton _selectButton;
	[SerializeField]
	private CanvasGroup _lockedTextGroup;
	[SerializeField]
	private LootyText _lockedText;

	public Player hero { get; private set; }
	public int costumeIndex { get; private set; }
	private int heroLevel { get { return SaveManager.Instance.GetHeroLevel(hero); } }

	private bool isCostumeUnlocked {
		get {
			return heroLevel >= costumeUnlockLevel;
		}
	}

	/// <summary>
	/// Index 0 is unlocked from level 1; otherwise the property scans levels 1 to max and returns
	/// the level where the count of Costume rewards reaches the index, so with Costume rewards at
	/// levels 5 and 12, index 2 gives 12. With too few rewards it warns and returns the max level.
	/// </summary>
	private int costumeUnlockLevel {
		get {
			if(costumeIndex == 0) {
				return 1;
			}
			int maxLevel = PlayerManager.Instance.GetMaxLevel(hero);
			int costumeCount = 0;
			for(int level = 1; level <= maxLevel; level++) {
				if(hero.GetLevelUpReward(level) == LevelUpRewardType.Costume) {
					costumeCount++;
					if(costumeCount >= costumeIndex) {
						return level;
					}
				}
			}
			Debug.LogWarning("Could not find unlock level for costum index " + costumeIndex + " for hero " + hero);
			return maxLevel;
		}
	}

	public void Init(Transform displayToSpawn, Player hero, int costumeIndex) {
		this.costumeIndex = costumeIndex;
		this.hero = hero;

		// Clearing first keeps a repeated Init from stacking previews.
		MitabexHelper.DestroyChildren(_costumeContainer);
		TransformUIContainer container = InterfaceManager.Instance.GetNewTransformUIContainer().AttachTo<TransformUIContainer>(_costumeContainer, true, true, false);
		Transform spawn = displayToSpawn.Instantiate<Transform>(null, false, false, false);
		// Applied recursively, so every child of the copy is put on the UI layer, not only its
		// root.
		spawn.SetLayerRecursively(LayerMask.NameToLayer("UI"));
		container.AttachChild(spawn, TransformUIScale.Normal, true, 0f);

		if(isCostumeUnlocked) {
			_selectButton.disabledAndHidden = false;
			MitabexHelper.SetVisibleAndInteractable(_lockedTextGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}
		else {
			_selectButton.disabledAndHidden = true;
			_lockedText.ReplaceNumber100 = "" + costumeUnlockLevel;
			MitabexHelper.SetVisibleAndInteractable(_lockedTextGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}
	}

	public void SelectButtonClicked() {
		// Listeners get the row itself and read hero and costumeIndex from it.
		OnCostumeSelected(this);
	}
}
