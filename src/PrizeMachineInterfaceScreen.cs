/*
 * Runs the prize-machine screen. Once the resource pool is populated, it builds one vending
 * machine from the first vending-machine grid object, centres it and listens for its toybox
 * opening. Entering the screen refreshes the use button, topping up coins first during the
 * tutorial, and moves the machine onto the UI layer; finishing the exit moves it to the inactive
 * layer. Pressing the button picks a hero (the tutorial's fixed hero or a random unlock), starts
 * the toybox animation and sends analytics. When the toybox opens, the screen flashes and
 * transitions to the character-unlock screen with that hero.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class PrizeMachineInterfaceScreen : InterfaceScreen
{
	[Header("UI")]
	[SerializeField] private LootyButton useMachineButton;
	[Header("Machines")]
	[SerializeField] private RectTransform machinesContainer;
	[SerializeField] private RectTransform machinePoserPrefab;
	[SerializeField] private AnimateInterfaceElement[] exitAnimations;
	
	private Player unlockedHero;
	private bool unlockedHeroIsNew;
	
	private VendingMachine currentMachine;
	
	protected override void Awake()
	{
		base.Awake();
		// Machines can only be built once the pool exists; SetupMachines unsubscribes itself, so
		// it runs a single time.
		ResourcesManager.Instance.onPoolPopulated += SetupMachines;
	}
	
	private void SetupMachines()
	{
		ResourcesManager.Instance.onPoolPopulated -= SetupMachines;
		
		MitabexHelper.DestroyChildren(machinesContainer);
		
		// First() throws if the pool holds no vending-machine grid object.
		var machine = ResourcesManager.GetAllGridObjectsOfType(GridObjectType.VendingMachine).First();
		var machineContainer = MitabexHelper.Instantiate(machinePoserPrefab, machinesContainer);
		var vendingMachine = ResourcesManager.InstantiatePoolable(machine, machineContainer.GetChild(0)).GetComponent<VendingMachine>();
		SelectMachine(vendingMachine);
	}
	
	public void SelectMachine(VendingMachine machine)
	{
		// Moving the container by the machine's negated local x brings that machine to the
		// container's origin.
		machinesContainer.localPosition = new Vector3(-machine.transform.localPosition.x, machinesContainer.localPosition.y, machinesContainer.localPosition.z);
		// Detaching from the previous machine means only the selected machine can trigger
		// ToyboxOpened.
		if (currentMachine != null)
		{
			currentMachine.onToyboxOpen -= ToyboxOpened;
		}

		currentMachine = machine;
		currentMachine.onToyboxOpen += ToyboxOpened;
	}
	
	public override void Enter()
	{
		base.Enter();

	    if (TutorialManager.IsTutorialInProgress && !Singleton<SaveManager>.Instance.CanAffordToUnlockCharacter)
	    {
	        // Coins are added in steps of 100 until affordable; for example, with a cost of 250
	        // and 0 coins, three additions give 300.
	        while (!Singleton<SaveManager>.Instance.CanAffordToUnlockCharacter)
	        {
	            Singleton<SaveManager>.Instance.AddCoins(100, CoinSourceReason.CompleteTutorial, "No money");
	        }
	        
	        RefreshUseButton();
	    }
	    
	    RefreshUseButton();
	    
	    // Outside play mode, it stops before touching layers or the machine.
	    if (!Application.isPlaying)
	    {
	        return;
	    }
		
        MitabexHelper.SetLayerRecursively(machinesContainer, LayerMask.NameToLayer("UI"));
        currentMachine.Enter();
	}

	protected override void AfterExitTransitionCompleted()
	{
        MitabexHelper.SetLayerRecursively(machinesContainer, LayerMask.NameToLayer("Inactive Room"));
	}

	public void UseMachineButton()
	{
		// Disabling the button and hiding the back button stop a second press or leaving
		// mid-animation.
		useMachineButton.interactable = false;
		Singleton<InterfaceManager>.Instance.DisplayBackButton(false);
		MitabexHelper.ForEach(exitAnimations, x => x.Exit(this));
		
		if (TutorialManager.IsTutorialInProgress)
		{
			unlockedHero = ResourcesManager.GetAllPlayers().Where(x => x.id == Singleton<TutorialManager>.Instance.ArcherId).First();
			unlockedHeroIsNew = true;
			currentMachine.SpitOutToyboxAnimation();
			Singleton<SaveManager>.Instance.RemoveCoins(Singleton<SaveManager>.Instance.CostToUnlockNewCharacter, CoinSinkReason.TutorialHeroRaffle, "TutorialHeroRaffle");
            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialCost, null);
		}
		else
		{
            GameAnalytics.NewDesignEvent("RaffleHeroPurchased");
			var result = Singleton<SaveManager>.Instance.UnlockNewRandomCharacter();
			// Defaults to new, and is cleared only for an already-owned character.
			unlockedHeroIsNew = true;
			switch (result.type)
			{
				// No toybox animation is started, so this press leads to no unlock transition.
				case PlayerUnlockResultType.CannotAfford:
					break;
				case PlayerUnlockResultType.OldCharacterUnlocked:
					unlockedHeroIsNew = false;
					unlockedHero = result.player;
					currentMachine.SpitOutToyboxAnimation();
					break;
				case PlayerUnlockResultType.NewCharacterUnlocked:
					unlockedHero = result.player;
					currentMachine.SpitOutToyboxAnimation();
					break;
			}
			
			// Labels the purchase by the screen it came from; any other screen reports "unknown".
			string method = "unknown";

			if (Singleton<InterfaceManager>.Instance.PreviousScreen.type == InterfaceScreenType.StartOfRun)
			{
				method = "start";		
			}
			else if (Singleton<InterfaceManager>.Instance.PreviousScreen.type == InterfaceScreenType.CharacterUnlocked)
			{
				method = "again";		
			}
			else if (Singleton<InterfaceManager>.Instance.PreviousScreen.type == InterfaceScreenType.GameOverActions)
			{
				method = "end";		
			}
            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventGachaCost, method);
		}
	}

	private void ToyboxOpened()
	{
		Singleton<InterfaceManager>.Instance.FlashWhite();
		// After a 0.05 s delay, exit and enter animations are shortened to 0.05 s so the switch
		// follows the flash quickly.
		CoAnimator.Callback(() =>
		{
			overrideExitDuration = 0.05f;
			MitabexHelper.ForEach(GetComponentsInChildren<AnimateInterfacePosition>(), x =>
			{
				x.overrideEnterDuration = 0.05f;
			});
			MitabexHelper.ForEach(GetComponentsInChildren<AnimateInterfaceAlpha>(), x =>
			{
				x.overrideEnterDuration = 0.05f;
			});
			// Uses the hero and new-flag stored by UseMachineButton.
			Singleton<InterfaceManager>.Instance.TransitionToCharacterUnlock(unlockedHero.id, unlockedHeroIsNew, true);
		}, 0.05f);
	}

	private void RefreshUseButton()
	{
		useMachineButton.interactable = Singleton<SaveManager>.Instance.CanAffordToUnlockCharacter;
	}

	public override void HandleEscape()
	{
		// Escape does nothing during the tutorial; otherwise it returns to the start-of-run
		// screen.
		if (TutorialManager.IsTutorialInProgress)
		{
			return;
		}
		
		Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.StartOfRun);
	}
}
