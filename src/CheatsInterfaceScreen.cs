/*
 * Provides a debug screen of cheats grouped into tabs. Each tab holds either on/off switches or
 * one-shot data actions. Enter saves and then zeroes the time scale, and Setup builds one tab
 * button per key of allCheats; that dictionary is filled once on first use. Each tab's GameObject
 * is named after its key, so OnTabButtonClicked can look up the cheat names by button.name and
 * rebuild the cheat buttons. The last opened tab is kept in PlayerPrefs. Leaving the screen
 * destroys the buttons and restores the saved time scale.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class CheatsInterfaceScreen : InterfaceScreen
{
	/// <summary>
	/// PlayerPrefs key under which the name of the last selected tab is stored.
	/// </summary>
	private const string CHEAT_TAB = "CHEAT_TAB";

	[SerializeField] private Transform tabContainer;
	[SerializeField] private Transform buttonContainer;
	[SerializeField] private Sprite unselectedSprite;
	[SerializeField] private Sprite selectedSprite;
	[SerializeField] private Sprite toggleSprite;

	private List<LootyButton> allTabButtons = new List<LootyButton>();
	/// <summary>
	/// Maps each tab name to the enum names of its cheats. It is built on the first Setup and
	/// reused on later entries.
	/// </summary>
	private Dictionary<string, List<string>> allCheats = null;

	/// <summary>
	/// A value of -1 means Enter has not captured the time scale yet. The time scale is restored on
	/// exit only when this is 0 or more.
	/// </summary>
	private float timeScale = -1f;

	public override void Enter()
	{
		base.Enter();

		// The previous scale is saved before pausing so that AfterExitTransitionCompleted can put
		// it back.
		timeScale = Time.timeScale;
		Time.timeScale = 0f;

		Setup();
	}

	private void Setup()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// Tabs and cheat buttons are rebuilt from scratch on every entry.
		allTabButtons.Clear();

		tabContainer.DestroyChildren();
		buttonContainer.DestroyChildren();

		#region code
		if (allCheats == null)
		{
			allCheats = new Dictionary<string, List<string>>();

			List<string> cheats = null;
			
			// DataModify
			cheats = new List<string>();
			// Entries are enum names that Enum.Parse turns back into values on click. The
			// "DataModify" list must hold CheatDataModifyType names; every other tab must hold
			// CheatSwitchType names.
			cheats.Add(CheatDataModifyType.AddDifficulty.ToString());
			cheats.Add(CheatDataModifyType.Add1000Coins.ToString());				
			cheats.Add(CheatDataModifyType.ResetCoins.ToString());
			cheats.Add(CheatDataModifyType.AddLevel.ToString());
			cheats.Add(CheatDataModifyType.ResetCloud.ToString());
			cheats.Add(CheatDataModifyType.ResetData.ToString());
			cheats.Add(CheatDataModifyType.ResetCheat.ToString());
			cheats.Add(CheatDataModifyType.ClearQuest.ToString());
			allCheats.Add("DataModify", cheats);

			// Game
			cheats = new List<string>();
			cheats.Add(CheatSwitchType.NoTutorial.ToString());					
			cheats.Add(CheatSwitchType.BossSequence.ToString());		
			cheats.Add(CheatSwitchType.OneHitKill.ToString());				
			cheats.Add(CheatSwitchType.NoDamage.ToString());
			allCheats.Add("Game", cheats);

			// Room
			cheats = new List<string>();
			cheats.Add(CheatSwitchType.NoCollapse.ToString());					
			cheats.Add(CheatSwitchType.ShowFragment.ToString());		
			cheats.Add(CheatSwitchType.CustomDifficulty.ToString());		
			cheats.Add(CheatSwitchType.NoSecret.ToString());
			allCheats.Add("Room", cheats);

			// Quest
			cheats = new List<string>();
			cheats.Add(CheatSwitchType.QuickQuest.ToString());					
			cheats.Add(CheatSwitchType.QuestSequence.ToString());		
			allCheats.Add("Quest", cheats);

			// AD and Store
			cheats = new List<string>();
			cheats.Add(CheatSwitchType.UnlockAllHeros.ToString());					
			cheats.Add(CheatSwitchType.NoPay.ToString());		
			cheats.Add(CheatSwitchType.AdPass.ToString());		
			cheats.Add(CheatSwitchType.QuickGift.ToString());		
			cheats.Add(CheatSwitchType.GiftHero.ToString());		
			cheats.Add(CheatSwitchType.SameGacha.ToString());		
			allCheats.Add("AD&Store", cheats);

			// Others
			cheats = new List<string>();
			cheats.Add(CheatSwitchType.QuickAnimation.ToString());		
			cheats.Add(CheatSwitchType.QuickNotice.ToString());
			allCheats.Add("Others", cheats);
		}
		#endregion code

		// An empty target means no tab was saved, so the first tab created gets selected.
		string targetTab = string.Empty;

		if (PlayerPrefs.HasKey(CHEAT_TAB))
		{
			targetTab = PlayerPrefs.GetString(CHEAT_TAB);
		}

		this.allCheats.ForEach((pair) =>
		{
			// The GameObject takes the tab key as its name, and OnTabButtonClicked reads the name
			// back as the dictionary key.
			LootyButton button = new GameObject(pair.Key, typeof(LootyButton)).GetComponent<LootyButton>();

			button.rectTransform.AttachTo(tabContainer);
			button.UnlocalizedTitle = pair.Key;
			button.layoutElement.preferredWidth = 120f;
			button.layoutElement.preferredHeight = 35f;
			button.TextSize = LootyTextSize.Small;
			button.Transparent = true;
			button.DarkColorForTransparent = true;
			button.onClick.AddListener(() => { OnTabButtonClicked(button); });

			// Selects the saved tab, or the first tab when none was saved. A saved name that
			// matches no key leaves every tab unselected.
			if (targetTab == button.name || (targetTab == string.Empty && allTabButtons.Count == 0))
			{
				OnTabButtonClicked(button);
			}

			allTabButtons.Add(button);
			
			// The width is fixed at the end of the frame, once the text mesh knows its preferred
			// width, with 20 added for padding.
			CoAnimator.CallbackAtEndOfFrame(() =>
			{
				button.layoutElement.preferredWidth = button.LootyText.TextMesh.preferredWidth + 20f;
			});
		});
	}

	protected override void AfterExitTransitionCompleted()
	{
		if (Application.isPlaying)
		{
			tabContainer.DestroyChildren();
			buttonContainer.DestroyChildren();
			allTabButtons.Clear();

			// The time scale is put back only if Enter captured one.
			if (timeScale >= 0f)
			{
				Time.timeScale = timeScale;
			}
		}

		base.AfterExitTransitionCompleted();
	}

	private void OnTabButtonClicked(LootyButton button)
	{
		// Every tab is reset to small text and the clicked one is enlarged, which marks it as
		// selected.
		allTabButtons.ForEach((LootyButton btn) =>
		{
			btn.TextSize = LootyTextSize.Small;
		});

		button.TextSize = LootyTextSize.Normal;

		PlayerPrefs.SetString(CHEAT_TAB, button.name);

		buttonContainer.DestroyChildren();

		List<string> cheats = allCheats[button.name];

		cheats.ForEach((string key) =>
		{
			LootyButton btn = new GameObject(key, typeof(LootyButton)).GetComponent<LootyButton>();
			
			btn.rectTransform.AttachTo(buttonContainer);
			btn.UnlocalizedTitle = key;
			btn.TextSize = LootyTextSize.Small;
			btn.layoutElement.preferredHeight = 40f;

			// DataModify tabs get action buttons with the toggle icon. Switch tabs show the
			// selected or unselected icon according to each switch's current value.
			if (button.name == "DataModify")
			{
				CheatDataModifyType type = (CheatDataModifyType)Enum.Parse(typeof(CheatDataModifyType), key);
				
				btn.IconSprite = toggleSprite;
				btn.onClick.AddListener(() => { CheatValueButtonClicked(type, btn); });
			}
			else
			{
				CheatSwitchType type = (CheatSwitchType)Enum.Parse(typeof(CheatSwitchType), key);

				btn.IconSprite = CheatsManager.GetSwitch(type) ? selectedSprite : unselectedSprite;
				btn.onClick.AddListener(() => { CheatSwitchButtonClicked(type, btn); });
			}
		});
	}

	private void CheatSwitchButtonClicked(CheatSwitchType key, LootyButton button)
	{
		// The switch is flipped, then the icon is read back from CheatsManager so it matches the
		// stored value.
		CheatsManager.SetSwitch(key, !CheatsManager.GetSwitch(key));
		button.IconSprite = CheatsManager.GetSwitch(key) ? selectedSprite : unselectedSprite;
	}

	private void CheatValueButtonClicked(CheatDataModifyType key, LootyButton button)
	{
		switch (key)
		{
			case CheatDataModifyType.ResetData :
				// Deletes the local save file and quits the application.
				File.Delete(Singleton<SaveManager>.Instance.SaveDataPath);

				Application.Quit();

				break;

			case CheatDataModifyType.ResetCheat :
				// Turns every CheatSwitchType switch off.
				foreach (var type in Enum.GetValues(typeof(CheatSwitchType)))
				{
					CheatsManager.SetSwitch((CheatSwitchType)type, false);
				}

				ShowToast("Current Coins : " + Singleton<SaveManager>.Instance.Coins);
				break;

			case CheatDataModifyType.Add1000Coins :
				Singleton<SaveManager>.Instance.AddCoins(1000, CoinSourceReason.Cheating, "Yodo1Cheat");
				ShowToast("Current Coins : " + Singleton<SaveManager>.Instance.Coins);
				break;

			case CheatDataModifyType.ResetCoins :
				Singleton<SaveManager>.Instance.RemoveCoins(Singleton<SaveManager>.Instance.Coins, CoinSinkReason.Cheating, "Yodo1Cheat");
				ShowToast("Current Coins : " + Singleton<SaveManager>.Instance.Coins);
				break;

			case CheatDataModifyType.AddLevel :
				// Adds the number of keys that the quest level data lists as needed for the
				// current level, then shows the resulting level.
				Singleton<SaveManager>.Instance.AddLevelKeys(QuestsManager.GetQuestLevelData(Singleton<SaveManager>.Instance.Level).NeedKeys);
				ShowToast("Current Level : " + Singleton<SaveManager>.Instance.Level);
				break;

			case CheatDataModifyType.ResetCloud :
				// Saves an empty string to the cloud. On success it shows a toast, then after 0.5
				// s deletes the local save and quits; on failure it asks the player to log in.
				Yodo1Manager.Instance.SaveGameToCloud(string.Empty, (bool success) => 
				{ 
					if (success)
					{
						ShowToast("Cloud data reset successfull");
						CoAnimator.Callback(() => 
						{ 
							File.Delete(Singleton<SaveManager>.Instance.SaveDataPath);

							Application.Quit();
						}, 0.5f);
					}
					else
					{
						ShowToast("Need login");
					}
				});

				break;

			case CheatDataModifyType.ClearQuest :
				// The quest sequence index goes back to 0 only when the QuestSequence switch is
				// off. Quests are then reset, and confirming the dialog opens the Quests screen.
				if (!CheatsManager.GetSwitch(CheatSwitchType.QuestSequence))
				{
					CheatsManager.SetValue(CheatValueType.QuestSequenceIndex, 0);
				}

				QuestsManager.ResetQuests(true);
				Singleton<InterfaceManager>.Instance.ShowConfirmDialog(
					Singleton<InterfaceManager>.Instance.GetLocalizedString("quest_dialog_title"),
					() => 
					{
						Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.Quests);
						Singleton<InterfaceManager>.Instance.HideDialog();
					});

				break;

			case CheatDataModifyType.AddDifficulty :
				CheatsManager.GetValue(CheatValueType.RoomDifficultyIndex, 10, 60);
				ShowToast("Current Difficulty : " + CheatsManager.GetValue(CheatValueType.RoomDifficultyIndex));
				break;
		}
	}

	private void ShowToast(string message)
	{
		Yodo1Manager.Instance.ShowToast(message);
	}

	public void CloseButtonClicked()
	{
		// Returns to whichever screen was open before, and escape does the same.
		Singleton<InterfaceManager>.Instance.TransitionToScreen(Singleton<InterfaceManager>.Instance.PreviousScreen);
	}

	public override void HandleEscape()
	{
		CloseButtonClicked();
	}
}
