/*
 * Runs the hero selection screen. On a non-instant entry it creates a dummy instance of every
 * player prefab plus a random-hero entry, lines them up along x under the cutout's player
 * container, and slides that container so the chosen hero sits at the centre. Update turns taps,
 * drags and the Horizontal axis into either a one-hero step or a free drift that is damped each
 * frame, and ScrollToPlayer re-centres once motion dies down. After centring, SelectPlayer fills
 * the stats panel and RefreshButton picks the select, package or buy button, while DoPlayerActions
 * loops a demo of the hero acting in each direction. The flags scrollingToPlayer, needsRealigning
 * and showingOffPlayer let delayed callbacks from older scrolls see they are stale and return
 * early, and ExitTransition returns every instance to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using System;

/// <summary>
/// Inherits Active, the transition hooks and EnterTransitionCompleted/ExitTransitionCompleted from
/// InterfaceScreen; the instance lists below are filled on each non-instant entry and emptied on
/// exit.
/// </summary>
public class CharacterSelectInterfaceScreen : InterfaceScreen
{
	#region Serialization
	[Header("Prefabs")]
	[SerializeField] private Player randomCharacterPrefab;

	[Header("Character UI")]
	[SerializeField] private LootyText characterName;
	[SerializeField] private LootyText characterDescription;
	/// <summary>
	/// Filled from the left: SetHearts(n) enables the first n images and hides the rest, so a count
	/// above the array length shows them all.
	/// </summary>
	[SerializeField] private Image[] hearts;
	[SerializeField] private Image[] swords;
	[SerializeField] private CanvasGroup lockGroup;
	/// <summary>
	/// Its pointerDown flag decides whether a touch counts as a drag on the hero line or is ignored
	/// by the scroll logic.
	/// </summary>
	[SerializeField] private PointerHelper scrollPointerHelper;
	[SerializeField] private LootyText normalHighscore;
	[SerializeField] private CanvasGroup containerCanvasGroup;
	[SerializeField] private Sprite selectHeroIcon;
	[SerializeField] private Sprite packageIcon;
	[SerializeField] private LootyText newHeroText;
	[SerializeField] private TwinkleButton playButton;

	[Header("Special Overlay")]
	[SerializeField] private LootyText specialTitle;
	[SerializeField] private LootyText specialDescription;
	[SerializeField] private LootyText specialBonusDesc;
	[SerializeField] private SpawnPrefabOnStart specialSpawner;
	[SerializeField] private GameObject specialSaleObject;
	[SerializeField] private LootyText specialBonusAmount;
	[SerializeField] private CanvasGroup specialBonusGroup;
	[SerializeField] private CanvasGroup specialGroup;

	[SerializeField] private LootyButton specialButton;


	[Header("Costumes Overlay")]
	[SerializeField] private CostumeSelectRow costumeSelectRowPrefab;
	[SerializeField] private CanvasGroup costumeOverlayGroup;
	[SerializeField] private Transform costumesRowContainer;

	/// <summary>
	/// Its playerContainer parents every hero instance; scrolling moves that container, not the
	/// heroes.
	/// </summary>
	[SerializeField] [Header("Character Objects")] private DungeonCutout dungeonCutout;
	
	[Header("Animation UI")]
	[SerializeField] private RectTransform bottomContainer;
	[SerializeField] private LootyButton selectCharacterButton;
	[SerializeField] private LootyButton buyCharacterButton;
	[SerializeField] private LootyButton selectCharacterCostumeButton;
	[SerializeField] private CanvasGroup buttonGroup;
	[SerializeField] private ParticleSystem purchaseParticles;

	[Header("Levels and Experience")]
	[SerializeField] private LootyText levelText;
	[SerializeField] private LootyText costumeText;
	[SerializeField] private ProgressBar experienceBar;
	[SerializeField] private CanvasGroup experienceBarGroup;
	[SerializeField] private Image experienceBarProgressImage;

	[Header("Settings")]
	[SerializeField] private float charactersCloseDistance = 1.5f;
	[SerializeField] private float characterSmallScale = 1f;
	[SerializeField] private float characterLargeScale = 3f;

	/// <summary>
	/// Used twice in a row, once in DisplaySelectedPlayer's callback and again at the start of
	/// DoPlayerActions, so at 0.5 the first demo action waits a full second.
	/// </summary>
	[SerializeField] private float selectedInitialWait = 0.5f;
	[SerializeField] private float selectedAttackWait = 0.5f;
	[SerializeField] private float selectedTurnWait = 1f;

	/// <summary>
	/// Converts a drag's horizontal pixel delta into drift speed; a delta of -40 with 0.25 gives a
	/// freeHorizontalMovement of 10.
	/// </summary>
	[SerializeField] private float scrollStrength = 0.25f;
	#endregion
	#region Accessors
	public Player SelectedPlayer { get; private set; }

	/// <summary>
	/// Overrides the saved current character for the next entry only; ExitTransition clears it.
	/// </summary>
	public string TemporaryStartCharacterID { get; set; }
	#endregion
	#region Fields
	/// <summary>
	/// Current drift speed. Positive values push the container toward negative x, bringing later
	/// heroes to the centre; Update decays it each frame and every step or snap sets it to zero.
	/// </summary>
	private float freeHorizontalMovement = 0f;
	private Player randomCharacter;
	private Vector3 containerStartPos;
	private string startingPlayerID;

	/// <summary>
	/// Set by StopDisplayingPlayer and cleared by ScrollToPlayer. While true, Update snaps to the
	/// nearest hero once drift is slow, and pending display callbacks return early.
	/// </summary>
	private bool needsRealigning = false;
	/// <summary>
	/// True for the 0.3 s container lerp; Update reads no input while it is set, so a held axis
	/// steps once per scroll, not once per frame.
	/// </summary>
	private bool scrollingToPlayer = false;
	/// <summary>
	/// True while the selected hero is in its demo; DoPlayerActions loops on it and its scheduled
	/// callbacks check it before acting.
	/// </summary>
	private bool showingOffPlayer = false;
	private Player playerBeingDisplayed = null;
	private List<CostumeSelectRow> costumeSelectRows = new List<CostumeSelectRow>();
	/// <summary>
	/// Ordering ids from SaveManager; SortPlayers compares heroes by their index in this list.
	/// </summary>
	private List<string> specialSorted = new List<string>();
	private List<Player> allPlayers = new List<Player>();

	/// <summary>
	/// True only after a frame in which the pointer was down on the scroll area; a tap counts as a
	/// step only if such a frame came before it.
	/// </summary>
	private bool lastTapWasValid = false;

	/// <summary>
	/// Tint for heroes that are locked but can be bought.
	/// </summary>
	private Color greyColor = new Color(.25f, .25f, .25f);
	/// <summary>
	/// Heroes in on-screen order, left to right; allPlayers keeps instantiation order instead.
	/// </summary>
	private List<Player> currentLineOfPlayers = new List<Player>();
	/// <summary>
	/// Resting local position of each hero in the container; centring a hero means moving the
	/// container to the negative of this value.
	/// </summary>
	private Dictionary<Player, Vector3> originalPlayerLocations = new Dictionary<Player, Vector3>();
	#endregion
	#region Setup
	protected override void Awake()
	{
		// Stored as the on-screen rest position that AnimateTransition returns the bottom panel to
		// when appearing.
		containerStartPos = bottomContainer.anchoredPosition3D;
		
		base.Awake();
		MitabexHelper.SetVisibleAndInteractable(specialGroup, false, MitabexHelper.LayoutElementAction.NoAction);
		specialSaleObject.SetActive(false);

		// Loaded once here and reused by every later sort.
		this.specialSorted = Singleton<SaveManager>.Instance.SpecialHeroOrder();
		
	}

	protected override void EnterTransition(bool instant)
	{
		// The instant path only runs the base transition; it does not build the hero line or
		// select anyone.
		if (instant)
		{
			base.EnterTransition(instant);
		}
		else
		{
			SelectedPlayer = null;
			
			var characters = ResourcesManager.GetAllPlayers();
			characters.Insert(0, randomCharacterPrefab);
			
			foreach (var characterPrefab in characters)
			{
				var instance = ResourcesManager.InstantiatePoolable<Player>(characterPrefab, null, true, true, true, "Character Select");
				instance.transform.parent = dungeonCutout.playerContainer;
				// Each instance is a display-only dummy: it cannot die, shows no invincibility
				// flashes, and its animator stays off until it becomes selected, so only the
				// selected hero animates.
				instance.isDummy = true;
				instance.health.canDie = false;
				instance.health.showInvincibleFrames = false;
				instance.health.SetDummyInvincible();
				instance.animator.enabled = false;
				allPlayers.Add(instance);
				// The returned text is discarded here; RefreshButton and Select request it again
				// when a button needs it.
				Singleton<CollusionManager>.Instance.GetPurchaseText(instance);

				// Only heroes with a custom unlock get their unlock progress refreshed, which
				// SelectPlayer later reads for the quest text.
				if (instance.CustomHeroUnlock != null)
				{
					instance.CustomHeroUnlock.RefreshUnlock();
				}
			}

			randomCharacter = allPlayers[0];
			randomCharacter.animator.enabled = false;

			Singleton<AmbientEffectsManager>.Instance.SetDefaultTheme();

			dungeonCutout.Enter();
			
			CameraManager.instance.EnterCharacterSelectMode(this);
			
			// Must run before the scroll below, because ScrollToPlayer looks up the target in
			// originalPlayerLocations, which RefreshPlayers fills.
			RefreshPlayers();

			var startingPlayerId = Singleton<SaveManager>.Instance.CurrentCharacterID;
			Player thePlayer = null;
			
			// During the tutorial the archer is forced; First throws if no instance has the archer
			// id.
			if (TutorialManager.IsTutorialInProgress)
			{
				thePlayer = allPlayers.Where(x => x.id == Singleton<TutorialManager>.Instance.ArcherId).First();
			}
			else
			{
				// Start choice falls back in order: the temporary id, the saved current id, then
				// the random entry when no instance matches.
				var idOfStart = TemporaryStartCharacterID ?? startingPlayerId;
				thePlayer = allPlayers.Where(x => x.id == idOfStart).FirstOrDefault();
				if (thePlayer == null)
				{
					thePlayer = randomCharacter;
				}
			}

			thePlayer.animator.enabled = true;
			// Selecting before scrolling means the SelectPlayer call inside ScrollToPlayer hits
			// its same-hero early return.
			SelectPlayer(thePlayer);
			ScrollToPlayer(SelectedPlayer);
			
			Singleton<InterfaceSoundsList>.Instance.heroSelectBackgroundAmbience.Play();

			// instant is always false on this branch, so the panel slides in over 0.5 s and
			// EnterTransitionCompleted follows.
			AnimateTransition(true, instant);


			Singleton<InterfaceManager>.Instance.HeroShareRoom.gameObject.SetActive(true);
		}
	}

	protected override void ExitTransition(bool instant)
	{
		// Cleared so the next entry starts from the saved character unless someone sets it again.
		TemporaryStartCharacterID = null;
		
		AnimateTransition(false, instant);
		CloseSpecialOverlay();
		// Instances go back to the pool and the list is emptied, so the next entry builds a fresh
		// line.
		allPlayers.ForEach(x => x.BecomePoolableAndDisableComponents());
		allPlayers.Clear();
	}

	protected override void AfterEnterTransitionCompleted()
	{
		base.AfterEnterTransitionCompleted();
		Singleton<LevelDirector>.Instance.Reset(false);
	}

	protected override void AfterExitTransitionCompleted()
	{
		base.AfterExitTransitionCompleted();
		// Drops the preview hero that SelectPlayer set on every selection change.
		Singleton<PlayerManager>.Instance.TemporarySelectedPlayer = null;
		CameraManager.instance.ExitCharacterSelectMode();
		dungeonCutout.Exit();
	}

	/// <summary>
	/// Sorts heroes into six buckets and places them left to right in the order specials, unlocked,
	/// locked, unlockable, secrets, unfinished, each bucket sorted by SortPlayers. The first
	/// matching rule wins: a name starting with "_" is special even if unlocked, and a purchasable
	/// hero goes to specials only when SaveManager marks it special. During the tutorial the two
	/// tutorial heroes form the only unlocked bucket and everyone else is a secret, so those two
	/// sit at the far left.
	/// </summary>
	private void RefreshPlayers()
	{
		currentLineOfPlayers.Clear();
		allPlayers.ForEach(x => x.RefreshMeshAnimators());

		// Starts at 0, so the first placed hero rests at local x 0 and each later one is
		// charactersCloseDistance further right.
		float placementPosition = 0f;

		List<Player> specials = new List<Player>();
		List<Player> unlocked = new List<Player>();
		List<Player> locked = new List<Player>();
		List<Player> unlockable = new List<Player>();
		List<Player> secrets = new List<Player>();
		List<Player> unfinish = new List<Player>();

		if (TutorialManager.IsTutorialInProgress)
		{
			unlocked = allPlayers.Where(x => x.id == Singleton<TutorialManager>.Instance.ArcherId || x.id == Singleton<TutorialManager>.Instance.KnightId).ToList();
			secrets = allPlayers.Where(x => x.id != Singleton<TutorialManager>.Instance.ArcherId && x.id != Singleton<TutorialManager>.Instance.KnightId).ToList();
			
		}
		else
		{
			allPlayers.ForEach(x =>
				{
					if (x.name.StartsWith("_"))
					{
						specials.Add(x);
					}
					else if (Singleton<SaveManager>.Instance.IsHeroUnlocked(x))
					{
						unlocked.Add(x);
					}
					else if (x.gameObject.GetComponent<GridObject>().unfinished)
					{
						unfinish.Add(x);
					}
					else if (x.availableInVendingMachine || x.availableForPurchase)
					{
						if (Singleton<SaveManager>.Instance.IsSpecialHero(x.id))
						{
							specials.Add(x);
						}
						else
						{
							locked.Add(x);
						}
					}
					else if (x.isSecretUnlockable)
					{
						secrets.Add(x);
					}
					else
					{
						unlockable.Add(x);
					}
				});
		}


		specials.Sort(SortPlayers);
		foreach (var player in specials)
		{
			PlacePlayer(player, ref placementPosition);
		}

		unlocked.Sort(SortPlayers);
		foreach (var player in unlocked)
		{
			PlacePlayer(player, ref placementPosition);
		}

		locked.Sort(SortPlayers);
		foreach (var player in locked)
		{
			PlacePlayer(player, ref placementPosition);
		}

		unlockable.Sort(SortPlayers);
		foreach (var player in unlockable)
		{
			PlacePlayer(player, ref placementPosition);
		}

		secrets.Sort(SortPlayers);
		foreach (var player in secrets)
		{
			PlacePlayer(player, ref placementPosition);
		}

		unfinish.Sort(SortPlayers);
		foreach (var player in unfinish)
		{
			PlacePlayer(player, ref placementPosition);
		}

	}

	/// <summary>
	/// Resets each hero to its resting pose, turned 180° about y at unit scale, tints it, places it
	/// at position, records that spot, and advances position by the spacing. The ref parameter lets
	/// RefreshPlayers carry the running x across all six buckets.
	/// </summary>
	private void PlacePlayer(Player player, ref float position)
	{
		player.transform.parent = dungeonCutout.playerContainer;
		player.facingDirection = IntVector2.down;
		player.transform.localRotation = Quaternion.Euler(0, 180, 0);
		player.transform.localScale = Vector3.one;
		SetPlayerMaterial(player);
		player.transform.localPosition = new Vector3(position, 0, 0);
		originalPlayerLocations[player] = player.transform.localPosition;
		position += charactersCloseDistance;
		currentLineOfPlayers.Add(player);
	}

	private int SortSectretivePlayers(Player player, Player other)
	{
		if (player.isSecretUnlockable && !other.isSecretUnlockable)
		{
			return 1;
		}
		else if (other.isSecretUnlockable && !player.isSecretUnlockable)
		{
			return -1;
		}

		return 0;
	}

	/// <summary>
	/// Comparer for List.Sort. Equal ids compare equal, and a name starting with "_" sorts first.
	/// If either id is in specialSorted the index difference decides, and an unlisted id counts as
	/// -1, so it sorts before any listed one: indices 2 and -1 give 3, putting the listed hero
	/// after. Otherwise the localized names are compared with the culture-sensitive
	/// string.CompareTo.
	/// </summary>
	private int SortPlayers(Player player, Player other)
	{
		if (player.id == other.id)
		{
			return 0;
		}

		if (player.name.StartsWith("_"))
		{
			return -1;
		}

		if (other.name.StartsWith("_"))
		{
			return 1;
		}

		var playerSpecIndex = specialSorted.IndexOf(player.id);
		var otherSpecIndex = specialSorted.IndexOf(other.id);
		if (playerSpecIndex >= 0 || otherSpecIndex >= 0)
		{
			return playerSpecIndex - otherSpecIndex;
		}

		string playerText = Singleton<InterfaceManager>.Instance.GetLocalizedString(player.localizationID, false);
		string otherText = Singleton<InterfaceManager>.Instance.GetLocalizedString(other.localizationID, false);

		return playerText.CompareTo(otherText);
	}

	/// <summary>
	/// Tint rules: in the tutorial the two tutorial heroes are white and the rest black. Otherwise
	/// a hero is white if unlocked, or if it is selected and purchasable; grey if only purchasable;
	/// black if neither. Because of the SelectedPlayer check, SelectPlayer re-tints both the old
	/// and the new hero after swapping. Reading Renderer.material gives each renderer its own
	/// material instance, so tinting one hero leaves the others alone.
	/// </summary>
	private void SetPlayerMaterial(Player player)
	{
		if (TutorialManager.IsTutorialInProgress)
		{
			if (player.id == Singleton<TutorialManager>.Instance.KnightId || player.id == Singleton<TutorialManager>.Instance.ArcherId)
			{
				foreach (var meshRenderer in player.GetComponentsInChildren<MeshRenderer>())
				{
					meshRenderer.material.color = Color.white;
				}	
			}
			else
			{
				foreach (var meshRenderer in player.GetComponentsInChildren<MeshRenderer>())
				{
					meshRenderer.material.color = Color.black;
				}
			}
		}
		else
		{
			if (Singleton<SaveManager>.Instance.IsHeroUnlocked(player) || (SelectedPlayer == player && (player.availableForPurchase || player.availableInVendingMachine)))
			{
				foreach (var meshRenderer in player.GetComponentsInChildren<MeshRenderer>())
				{
					meshRenderer.material.color = Color.white;
				}	
			}
			else if (player.availableForPurchase || player.availableInVendingMachine)
			{
				foreach (var meshRenderer in player.GetComponentsInChildren<MeshRenderer>())
				{
					meshRenderer.material.color = greyColor;
				}
			}
			else
			{
				foreach (var meshRenderer in player.GetComponentsInChildren<MeshRenderer>())
				{
					meshRenderer.material.color = Color.black;
				}
			}
		}
	}
	#endregion
	#region Updating
	/// <summary>
	/// Steps from the hero nearest the centre by direction, clamped to the line; at the last of 10
	/// heroes (index 9), +1 gives 10, clamped to 9, which re-centres the same hero.
	/// </summary>
	private void SelectNextPlayer(int direction)
	{
		freeHorizontalMovement = 0f;

		int index = currentLineOfPlayers.IndexOf(GetPlayerAtCurrentPosition()) + direction;
		var nextPlayer = currentLineOfPlayers[Mathf.Clamp(index, 0, currentLineOfPlayers.Count - 1)];
		ScrollToPlayer(nextPlayer);
	}

	private void Update()
	{
		// An inactive screen ignores all input.
		if (!Active)
		{
			return;
		}

		bool usedInput = false;
		
		//Scroll
		
		if (!scrollingToPlayer)
		{
			TouchData touch = Singleton<TouchParser>.Instance.GetTouchData();
			if (touch != null)
			{
				// A tap is a touch that ended within 0.25 s, moved slower than 100, and followed a
				// valid pointer-down frame. If the line is still drifting toward later heroes
				// faster than 0.125, the tap only stops the drift; otherwise it steps toward the
				// tapped half of the screen.
				if (touch.TouchEnded && touch.Duration < .25f && touch.Velocity.magnitude < 100f && lastTapWasValid)
				{
					if (freeHorizontalMovement > .125f)
					{
						freeHorizontalMovement = 0f;
						usedInput = false;
					}
					else
					{
						usedInput = true;
						SelectNextPlayer(touch.Position.x < Screen.width * .5f ? -1 : 1);
					}

					lastTapWasValid = false;
				}
				else if (scrollPointerHelper.pointerDown)
				{
					// The first pointer-down frame only zeroes the drift. Later frames moving at
					// speed 100 or more set the drift from this frame's delta and end any demo,
					// which also sets needsRealigning.
					if (!lastTapWasValid)
					{
						freeHorizontalMovement = 0f;
					}
					else if (touch.Velocity.magnitude >= 100f) 
					{
						freeHorizontalMovement = -touch.DeltaPosition.x * scrollStrength;
						StopDisplayingPlayer();
					}
					lastTapWasValid = true;
					usedInput = true;
				}
				else
				{
					lastTapWasValid = false;
				}
			} 
			else if (Input.GetAxisRaw("Horizontal") != 0)
			{
				usedInput = true;
				SelectNextPlayer(Input.GetAxisRaw("Horizontal") < 0f ? -1 : 1);
			}
		}
		
		if (freeHorizontalMovement != 0)
		{
			// Drift moves the container by drift × 10 × deltaTime, reduced to a quarter when
			// pushing past the first or last hero. Drift 10 at a 0.016 s frame moves 1.6 units.
			float multiplier = 1f;
			if ((freeHorizontalMovement > 0f && currentLineOfPlayers.Last() == SelectedPlayer) || (freeHorizontalMovement < 0f && currentLineOfPlayers.First() == SelectedPlayer))
			{
				multiplier = .25f;
			}
			dungeonCutout.playerContainer.localPosition += new Vector3(-freeHorizontalMovement * 10 * Time.deltaTime * multiplier, 0f, 0f);
			// Selection follows the drift live, so the panel updates as heroes pass the centre;
			// SelectPlayer returns early while the nearest hero stays the same.
			SelectPlayer(GetPlayerAtCurrentPosition());

			// Drift decays by 0.8 per frame while the container is within the line's span and by
			// 0.35 outside it, so over-scrolling past either end stops quickly.
			if (dungeonCutout.playerContainer.position.x < 0 && dungeonCutout.playerContainer.position.x > GetFurthestPlayerPosition().x)
			{
				freeHorizontalMovement *= .8f;
			}
			else
			{
				freeHorizontalMovement *= .35f;
			}
		}
		
		// Once drift drops below 0.3 and no input was used this frame, a drag that unsettled the
		// line snaps to the nearest hero; ScrollToPlayer then zeroes the remaining drift.
		if (Mathf.Abs(freeHorizontalMovement) < .3f && !usedInput)
		{
			if (needsRealigning)
			{
				ScrollToPlayer(GetPlayerAtCurrentPosition());
			}
		}
	}

	private void ScrollToPlayer(Player targetPlayer)
	{
		// A null target, for example a purchased id with no matching instance, is logged and
		// skipped.
		if (targetPlayer == null)
		{
			Debug.LogError("Attempting to scroll to null player? Maybe a purchase failed or something?");
			return;
		}

		var actualPlayer = targetPlayer;
		// In the tutorial, any hero other than the knight or archer is redirected to the archer.
		if (TutorialManager.IsTutorialInProgress)
		{
			if (actualPlayer.id != Singleton<TutorialManager>.Instance.KnightId && actualPlayer.id != Singleton<TutorialManager>.Instance.ArcherId)
			{
				actualPlayer = allPlayers.Where(x => x.id == Singleton<TutorialManager>.Instance.ArcherId).First();
			}
		}

		// StopDisplayingPlayer sets needsRealigning, so the reset two lines below must come after
		// it; otherwise this scroll's own callbacks would see the flag and never display the hero.
		StopDisplayingPlayer();
		scrollingToPlayer = true;
		freeHorizontalMovement = 0f;
		SelectPlayer(actualPlayer);
		needsRealigning = false;
		dungeonCutout.SetupDisplayEnvironment(actualPlayer);
		// Moves the container over 0.3 s to the negative of the hero's resting spot, centring it.
		// Then it waits 0.15 s, reselects (a no-op if still selected), waits 0.25 s and starts the
		// display, about 0.7 s in total. Each delayed step returns early if a newer drag or scroll
		// set needsRealigning or scrollingToPlayer in the meantime.
		CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpPositionTo(dungeonCutout.playerContainer, -originalPlayerLocations[actualPlayer], .3f), () =>
		{
			scrollingToPlayer = false;
			CoAnimator.Callback(() => 
			{
				if (needsRealigning || scrollingToPlayer)
				{
					return;
				}
				SelectPlayer(actualPlayer);
				CoAnimator.Callback(() =>
				{
					if (needsRealigning || scrollingToPlayer)
					{
						return;
					}
					DisplaySelectedPlayer();
				}, .25f);
			}, .15f);
		});
	}

	/// <summary>
	/// Relies on SelectedPlayer being set; EnterTransition selects before its first scroll. The
	/// hero is reparented and put back at its resting spot because the demo may have moved it, for
	/// example with MoveForwardThenBack.
	/// </summary>
	private void StopDisplayingPlayer()
	{
		needsRealigning = true;
		dungeonCutout.BecomeVisible(false, SelectedPlayer);
		SelectedPlayer.transform.parent = dungeonCutout.playerContainer;
		SelectedPlayer.transform.localPosition = originalPlayerLocations[SelectedPlayer];

		// Clearing showingOffPlayer first makes SpreadOut include the selected hero when
		// collapsing. StopCoroutine by name works here because the demo is started with the string
		// overload of StartCoroutine.
		if (showingOffPlayer)
		{
			showingOffPlayer = false;
			SpreadOut(false);
			StopCoroutine("DoPlayerActions");
			SelectedPlayer.InterruptPowers();
		}
	}

	/// <summary>
	/// showingOffPlayer is set even for heroes that are neither unlocked nor purchasable, but only
	/// unlocked or purchasable heroes spread the line, appear in the cutout and get the demo. The
	/// selected hero is lerped from its enlarged scale back to unit scale over 0.35 s as the cutout
	/// appears.
	/// </summary>
	private void DisplaySelectedPlayer()
	{
		showingOffPlayer = true;

		if (Singleton<SaveManager>.Instance.IsHeroUnlocked(SelectedPlayer) || SelectedPlayer.availableInVendingMachine || SelectedPlayer.availableForPurchase)
		{
			SpreadOut(true);
			CoAnimatorHelper.LerpLocalScaleTo(SelectedPlayer.transform, Vector3.one, .35f, 0f, Ease.EaseInOutBack);
			dungeonCutout.BecomeVisible(true, SelectedPlayer);
			CoAnimator.Callback(() =>
			{
				// The demo starts only if nothing newer has interrupted the display and the screen
				// is still active after selectedInitialWait.
				if (needsRealigning || scrollingToPlayer || !showingOffPlayer || !Active)
				{
					return;
				}
				StartCoroutine("DoPlayerActions");
			}, selectedInitialWait);
		}
	}

	/// <summary>
	/// Loops while showingOffPlayer is set. For each cardinal direction other than the current
	/// facing, it schedules enemies for the current direction, performs that direction's action,
	/// waits, turns toward the next direction and waits again. The random entry and inactive heroes
	/// get no demo, and every wait is followed by a check that the hero is still active.
	/// </summary>
	private IEnumerator DoPlayerActions()
	{
		if (SelectedPlayer == randomCharacter || !SelectedPlayer.gameObject.activeSelf)
		{
			yield break;
		}

		yield return new WaitForSeconds(selectedInitialWait);

		var currentDirection = IntVector2.down;

		while (showingOffPlayer)
		{
			foreach (var nextDir in IntVector2.cardinalDirections)
			{
				if (!showingOffPlayer || nextDir == currentDirection)
				{
					continue;
				}

				var display = SelectedPlayer.GetCharacterSelectDisplayForDirection(currentDirection);
				// The callback reads currentDirection when it fires, not when it was scheduled,
				// because a lambda captures the variable itself. When the hero's simultaneous flag
				// is set, the opposite direction on the same axis is activated as well.
				CoAnimator.Callback(() =>
				{
					if (!showingOffPlayer)
					{
						return;
					}
					
					dungeonCutout.ActivateEnemies(currentDirection);
					
					if (currentDirection == IntVector2.up || currentDirection == IntVector2.down)
					{
						if (SelectedPlayer.downAndUpDisplaySimultaneous)
						{
							foreach (var additive in new[] { IntVector2.up, IntVector2.down })
							{
								if (additive == currentDirection)
								{
									continue;
								}
								dungeonCutout.ActivateEnemies(additive);
							}
						}
					}
					else if (currentDirection == IntVector2.left || currentDirection == IntVector2.right)
					{
						if (SelectedPlayer.leftAndRightDisplaySimultaneous)
						{
							foreach (var additive in new[] { IntVector2.left, IntVector2.right })
							{
								if (additive == currentDirection)
								{
									continue;
								}
								dungeonCutout.ActivateEnemies(additive);
							}
						}
					}
				}, display.enemyDelay);
				
				if (display.characterActionDelay > 0)
				{
					yield return new WaitForSeconds(display.characterActionDelay);
				}

				if (!SelectedPlayer.gameObject.activeSelf)
				{
					yield break;
				}

				// Action timings: Power readies, waits 0.25 s and executes; HoldPower readies,
				// holds 1.15 s and interrupts; ChargeAndRelease waits 0.65 s before executing;
				// MoveForwardThenBack steps out, turns round after 0.5 s and steps back 0.25 s
				// later; Nothing and the temporary turns just pause 0.6 s.
				if (display.characterAction == CharacterSelectAction.Attack)
				{
					SelectedPlayer.attack.TryAttack(false);
				}
				else if (display.characterAction == CharacterSelectAction.Power)
				{
					SelectedPlayer.ReadyPowers();
					yield return new WaitForSeconds(.25f);
					SelectedPlayer.ExecutePowers();
				}
				else if (display.characterAction == CharacterSelectAction.HoldPower)
				{
					SelectedPlayer.ReadyPowers();
					yield return new WaitForSeconds(1.15f);
					SelectedPlayer.InterruptPowers();
				}
				else if (display.characterAction == CharacterSelectAction.ChargeAndRelease)
				{
					SelectedPlayer.ReadyPowers();
					yield return new WaitForSeconds(.65f);
					SelectedPlayer.ExecutePowers();
				}
				else if (display.characterAction == CharacterSelectAction.MoveForwardThenBack)
				{
					SelectedPlayer.movement.MoveTo(SelectedPlayer.gridPos + currentDirection, true, currentDirection);
					yield return new WaitForSeconds(.5f);
					SelectedPlayer.movement.TryRotateTo(-currentDirection);
					yield return new WaitForSeconds(.25f);
					SelectedPlayer.movement.MoveTo(SelectedPlayer.gridPos - currentDirection, true, -currentDirection);
				}
				else if (display.characterAction == CharacterSelectAction.Nothing || display.characterAction == CharacterSelectAction.TempTurnBack || display.characterAction == CharacterSelectAction.TempTurnLeft || display.characterAction == CharacterSelectAction.TempTurnRight)
				{
					yield return new WaitForSeconds(.6f);
				}


				// Any override above -1, including 0, replaces selectedTurnWait; -1 or less uses
				// the default.
				yield return new WaitForSeconds(SelectedPlayer.turnWaitTimeOverride > -1 ? SelectedPlayer.turnWaitTimeOverride : selectedTurnWait);

				if (!SelectedPlayer.gameObject.activeSelf)
				{
					yield break;
				}

				var nextAction = SelectedPlayer.GetCharacterSelectDisplayForDirection(nextDir);
				if (nextAction.characterAction == CharacterSelectAction.TempTurnBack || nextAction.characterAction == CharacterSelectAction.TempTurnLeft ||
				    nextAction.characterAction == CharacterSelectAction.TempTurnRight)
				{
					// Temporary turns rotate the next direction about the y axis before rounding
					// back to a grid direction; TempTurnBack's 180° makes the hero face opposite
					// to nextDir.
					var rotAmount = nextAction.characterAction == CharacterSelectAction.TempTurnBack ? 180f :
						nextAction.characterAction == CharacterSelectAction.TempTurnLeft ? -90f :
						90f;
					IntVector2 destinationDir = (Quaternion.AngleAxis(rotAmount, Vector3.up) * nextDir.ToVector3X0Z()).ToIntVector2XZ();
					SelectedPlayer.movement.TryRotateTo(destinationDir);
				}
				else
				{
					SelectedPlayer.movement.TryRotateTo(nextDir);
				}

				yield return new WaitForSeconds(selectedAttackWait);

				currentDirection = nextDir;
			}
		}

		// Reached only when the loop ends because showingOffPlayer cleared; when StopCoroutine
		// ends the demo, StopDisplayingPlayer interrupts powers itself.
		SelectedPlayer.InterruptPowers();
	}

	/// <summary>
	/// Each hero except the one being shown moves to its resting spot plus 1.5 units away from the
	/// selected hero, using the index difference clamped to ±1. With the selected hero at index 4,
	/// index 2 shifts 1.5 left and index 7 shifts 1.5 right. With spread false, every hero lerps
	/// back to rest over 0.25 s.
	/// </summary>
	private void SpreadOut(bool spread)
	{
		currentLineOfPlayers.ForEach(x =>
		{
			if (x == SelectedPlayer && showingOffPlayer)
			{
				return;
			}
			var offset = (Mathf.Clamp(currentLineOfPlayers.IndexOf(x) - currentLineOfPlayers.IndexOf(SelectedPlayer), -1, 1) * Vector3.right) * 1.5f;
			if (!spread)
			{
				offset = Vector3.zero;
			}
			CoAnimatorHelper.LerpLocalPositionTo(x.transform, originalPlayerLocations[x] + offset, .25f);
		});
	}

	private Vector3 GetFurthestPlayerPosition()
	{
		// The container position that centres the last hero in the line.
		return -originalPlayerLocations[currentLineOfPlayers.Last()];
	}

	private Player GetPlayerAtCurrentPosition()
	{
		return GetPlayerAtPosition(Vector3.zero);
	}

	private Player GetPlayerAtPosition(Vector3 pos)
	{
		// Picks the hero whose world x is closest to pos.x, ties going to the earlier entry of
		// allPlayers since OrderBy is stable; First requires allPlayers to be non-empty.
		return allPlayers.OrderBy(x => Mathf.Abs(x.transform.position.x - pos.x)).First();
	}
	#endregion
	#region Actions
	private void SelectPlayer(Player hero)
	{
		// The same-hero early return keeps the per-frame calls from Update's drift cheap and stops
		// the selection sound from repeating.
		if (SelectedPlayer == hero)
		{
			return;
		}

		// In the tutorial, any hero other than the knight or archer cannot be selected, so
		// SelectedPlayer stays unchanged.
		if (TutorialManager.IsTutorialInProgress)
		{
			if (hero.id != Singleton<TutorialManager>.Instance.KnightId && hero.id != Singleton<TutorialManager>.Instance.ArcherId)
			{
				return;
			}
		}

		var transitionTime = .25f;

		hero.GetTier();

		Singleton<InterfaceSoundsList>.Instance.heroScroll.Play();

		Singleton<PlayerManager>.Instance.TemporarySelectedPlayer = hero;
		
		// A hero with updated info shows the "new" label; after 4 s, if it is still selected, its
		// state moves to NotPlayAfterUpdated and the label hides.
		if (Singleton<SaveManager>.Instance.GetHeroPlayState(hero) == CharacterPlayState.InfoUpdated)
		{
			newHeroText.TextMesh.enabled = true;
			CoAnimator.CallbackNamed("hero info updated", () =>
			{
				if (SelectedPlayer == hero)
				{
					Singleton<SaveManager>.Instance.SetHeroPlayState(hero, CharacterPlayState.NotPlayAfterUpdated);
					newHeroText.TextMesh.enabled = false;
				}
			} , 4f);
		}
		else
		{
			newHeroText.TextMesh.enabled = false;
		}

		var oldPlayer = SelectedPlayer;
		SelectedPlayer = hero;


		// The previous hero shrinks back to small scale, loses its animator after 0.01 s and is
		// re-tinted, now that it is no longer selected, so a purchasable one turns grey again.
		if (oldPlayer != null)
		{
			CoAnimator.Callback(() => { oldPlayer.animator.enabled = false; }, .01f);
			oldPlayer.facingDirection = -IntVector2.up;
			CoAnimatorHelper.LerpLocalScaleTo(oldPlayer.transform, Vector3.one * characterSmallScale, transitionTime, .01f, Ease.EaseInOutCubic);
			CoAnimatorHelper.LerpRotationTo(oldPlayer.transform, Quaternion.Euler(0f, 180f, 0f), transitionTime, .01f, Ease.EaseInOutCubic);
			SetPlayerMaterial(oldPlayer);
		}
		
		switch (Singleton<SaveManager>.Instance.GetHeroPlayState(hero))
		{
			case CharacterPlayState.InfoUpdated:
			case CharacterPlayState.NotPlayAfterUpdated:
				playButton.StartTwinkle();
				break;
			default:
				playButton.StopTwinkle();
				break;
		}

		SelectedPlayer.animator.enabled = true;
		CoAnimatorHelper.LerpLocalScaleTo(SelectedPlayer.transform, Vector3.one * characterLargeScale, transitionTime, .01f, Ease.EaseInOutCubic);
		CoAnimatorHelper.LerpRotationTo(SelectedPlayer.transform, Quaternion.Euler(0f, 180f, 0f), transitionTime, .01f, Ease.EaseInOutCubic);

		SelectedPlayer.facingDirection = -IntVector2.up;
		SetPlayerMaterial(SelectedPlayer);

		// The random entry shows placeholders: "?" for level and costume, no hearts or swords, and
		// no experience bar.
		if (SelectedPlayer == randomCharacter)
		{
			characterName.LocalizationID = "player_random";
			SetHearts(0);
			SetSwords(0);
			
			levelText.UnlocalizedTitle = "?";
			costumeText.UnlocalizedTitle = "?";
			MitabexHelper.SetVisibleAndInteractable(experienceBarGroup, false, MitabexHelper.LayoutElementAction.NoAction);
		}
		else
		{
			characterName.LocalizationID = hero.localizationID;
			SetHearts(hero.health.MaxHearts);
			SetSwords(hero.attack.damage);

			var level = Singleton<SaveManager>.Instance.GetHeroLevel(hero);
			levelText.UnlocalizedTitle = "" + level;
			var experience = Singleton<SaveManager>.Instance.GetHeroExperience(hero);
			var experienceToLevelUp = Singleton<PlayerManager>.Instance.GetExperienceToLevelUp(level);

			MitabexHelper.SetVisibleAndInteractable(experienceBarGroup, Singleton<SaveManager>.Instance.IsHeroUnlocked(hero), MitabexHelper.LayoutElementAction.NoAction);
			// The cast avoids integer division: 30 of 120 experience gives 0.25, where int
			// division would give 0. At max level the bar is forced full and recoloured.
			experienceBar.value = (float)experience / experienceToLevelUp;
			
			// Costume index is stored from 0 but shown from 1.
			costumeText.UnlocalizedTitle = "" + (Singleton<SaveManager>.Instance.GetHeroCostumeIndex(hero) + 1);

			if (level >= Singleton<PlayerManager>.Instance.GetMaxLevel(hero))
			{
				experienceBarProgressImage.color = Singleton<InterfaceManager>.Instance.ExperienceBarMaxedColor;
				experienceBar.value = 1f;
			}
			else
			{
				experienceBarProgressImage.color = Singleton<InterfaceManager>.Instance.ExperienceBarNormalColor;
			}
		}
		
		MitabexHelper.SetVisibleAndInteractable(containerCanvasGroup, true, MitabexHelper.LayoutElementAction.NoAction);

		// Locked heroes with an existing quest string show quest text instead of the description,
		// with the remaining amount from their custom unlock substituted, or empty when there is
		// none.
		if (Singleton<SaveManager>.Instance.IsHeroUnlocked(hero) || !Singleton<InterfaceManager>.Instance.DoesLocalizationIDExist(hero.localizationQuestID))
		{
			characterDescription.LocalizationID = hero.localizationDescID;
		}
		else
		{
			string amountRemaining = hero.CustomHeroUnlock != null ? hero.CustomHeroUnlock.GetAmountRemaining() + "" : string.Empty;
			characterDescription.LocalizationID = hero.localizationQuestID;
			characterDescription.ReplaceNumber100 = amountRemaining;
			costumeText.UnlocalizedTitle = "1";
		}

		normalHighscore.TextMesh.text = "" + Singleton<SaveManager>.Instance.GetHighscore(hero);
		RefreshButton();
		Singleton<ProjectileHolder>.Instance.ClearAllCharacterSelect();

	}

	/// <summary>
	/// Tutorial: only the archer gets a select button, and every other hero hides the whole group.
	/// Otherwise, a locked hero that is not for purchase, or when purchases are disallowed, hides
	/// the group. The rest show select with the hero icon for unlocked heroes or the random entry,
	/// with the costume button only when costumes exist; select with the package icon and the lock
	/// for locked special heroes; or the buy button with purchase text.
	/// </summary>
	private void RefreshButton()
	{
		if (TutorialManager.IsTutorialInProgress)
		{
			if (SelectedPlayer.id == Singleton<TutorialManager>.Instance.ArcherId)
			{
				MitabexHelper.SetVisibleAndInteractable(buttonGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
				selectCharacterButton.disabledAndHidden = false;
				selectCharacterCostumeButton.disabledAndHidden = true;
				buyCharacterButton.disabledAndHidden = true;
				MitabexHelper.SetVisibleAndInteractable(lockGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			}
			else
			{
				MitabexHelper.SetVisibleAndInteractable(buttonGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
			}

			return;
		}
		
		if (!Singleton<SaveManager>.Instance.IsHeroUnlocked(SelectedPlayer))
		{
			if (!SelectedPlayer.availableForPurchase || !Singleton<CollusionManager>.Instance.AllowPurchases)
			{
				MitabexHelper.SetVisibleAndInteractable(buttonGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
				return;
			}
		}

		MitabexHelper.SetVisibleAndInteractable(buttonGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);

		if (Singleton<SaveManager>.Instance.IsHeroUnlocked(SelectedPlayer) || allPlayers.IndexOf(SelectedPlayer) == 0)
		{
			selectCharacterCostumeButton.disabledAndHidden = SelectedPlayer.CostumeIdleDisplays.Length == 0;
			selectCharacterButton.disabledAndHidden = false;
			selectCharacterButton.IconSprite = selectHeroIcon;
			buyCharacterButton.disabledAndHidden = true;
			MitabexHelper.SetVisibleAndInteractable(lockGroup, false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}
		else if (!Singleton<SaveManager>.Instance.IsHeroUnlocked(SelectedPlayer.id) && Singleton<SaveManager>.Instance.IsSpecialHero(SelectedPlayer.id))
		{
			selectCharacterCostumeButton.disabledAndHidden = true;
			selectCharacterButton.disabledAndHidden = false;
			selectCharacterButton.IconSprite = packageIcon;
			buyCharacterButton.disabledAndHidden = true;
			MitabexHelper.SetVisibleAndInteractable(lockGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}
		else
		{
			selectCharacterCostumeButton.disabledAndHidden = true;
			selectCharacterButton.disabledAndHidden = true;
			buyCharacterButton.disabledAndHidden = false;
			buyCharacterButton.UnlocalizedTitle = Singleton<CollusionManager>.Instance.GetPurchaseText(SelectedPlayer);
			MitabexHelper.SetVisibleAndInteractable(lockGroup, true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
		}
	}

	private void SetSwords(int swords)
	{
		// Example: with five sword images and damage 3, the first three are shown.
		for (int i = 0; i < this.swords.Length; i++)
		{
			this.swords[i].enabled = i < swords;
		}
	}

	private void SetHearts(int hearts)
	{
		for (int i = 0; i < this.hearts.Length; i++)
		{
			if (i >= hearts)
			{
				this.hearts[i].enabled = false;
			}
			else
			{
				this.hearts[i].enabled = true;
			}
		}
	}

	/// <summary>
	/// A locked special hero opens the package overlay, and a locked non-special hero only logs an
	/// error. An unlocked hero is saved as the choice, with "random" stored for the random entry,
	/// has any "new" state reset, and the screen moves to StartOfRun.
	/// </summary>
	public void Select()
	{
		Debug.Log("Selected player: " + SelectedPlayer);
		if (TutorialManager.IsTutorialInProgress)
		{
			Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialSelect, null);
		}
		
		if (!Singleton<SaveManager>.Instance.IsHeroUnlocked(SelectedPlayer.id))
		{
			if (Singleton<SaveManager>.Instance.IsSpecialHero(SelectedPlayer.id))
			{
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ButtonClicked:HeroSelect:OpenPirateOverlay");

				specialSaleObject.SetActive(true);
				MitabexHelper.SetVisibleAndInteractable(specialGroup, true, MitabexHelper.LayoutElementAction.NoAction);

				var package = Singleton<SaveManager>.Instance.GetPurchasePackage(SelectedPlayer.id);

				// The title joins the localized names of every hero in the package with " + ",
				// adding the gold text when the package carries a bonus.
				var fullTitle = string.Empty;
				bool first = true;
				foreach (var playerId in package.players)
				{
					var playerInPackage = ResourcesManager.GetAllPlayers().Where(x => x.id == playerId).FirstOrDefault();

					if (!first)
					{
						fullTitle += " + ";
					}
					fullTitle += Singleton<InterfaceManager>.Instance.GetLocalizedString(playerInPackage.localizationID, false);

					first = false;
				}

				if (package.bonus > 0)
				{
					fullTitle += " + " + Singleton<InterfaceManager>.Instance.GetLocalizedString("continue_pay_gold", false);
					specialBonusDesc.LocalizationID = "gameover_last_buy_bonus";
					specialBonusDesc.ReplaceNumber100 = "" + package.bonus;
					specialBonusAmount.UnlocalizedTitle = "" + package.bonus;
				}
				else
				{
					specialBonusDesc.LocalizationID = string.Empty;
				}
				MitabexHelper.SetVisibleAndInteractable(specialBonusGroup, package.bonus > 0, MitabexHelper.LayoutElementAction.NoAction);

				specialTitle.UnlocalizedTitle = fullTitle;
				specialDescription.LocalizationID = package.desc;
				specialSpawner.SpawnManual(package.prefab);
				
				var graphic = specialGroup.GetComponent<Image>();
				// Fades the overlay background to 0.9 alpha over 0.2 s; CloseSpecialOverlay fades
				// it back to 0.
				CoAnimatorHelper.LerpColorTo(graphic, graphic.color.WithAlpha(.9f), .2f, 0f, Ease.EaseInOutCubic);

				MitabexHelper.ForEach(specialGroup.GetComponentsInChildren<AnimateInterfaceElement>(), x => x.Enter(this));
				specialButton.UnlocalizedTitle = Singleton<CollusionManager>.Instance.GetPurchaseText(SelectedPlayer);
			}
			else
			{
				Debug.LogError("Unknown locked hero selected! " + SelectedPlayer);
			}
		}
		else
		{
			Singleton<InterfaceSoundsList>.Instance.heroSelected.Play();

			if (TutorialManager.IsTutorialInProgress)
			{
				if (SelectedPlayer.id == Singleton<TutorialManager>.Instance.ArcherId)
				{
					TutorialManager.ArcherSelected();
				}
			}

			if (SelectedPlayer == randomCharacter)
			{
				Singleton<SaveManager>.Instance.SetSelectedPlayer("random");
			}
			else
			{
				Singleton<SaveManager>.Instance.SetSelectedPlayer(SelectedPlayer.id);
				switch (Singleton<SaveManager>.Instance.GetHeroPlayState(SelectedPlayer))
				{
					case CharacterPlayState.InfoUpdated:
					case CharacterPlayState.NotPlayAfterUpdated:
						Singleton<SaveManager>.Instance.SetHeroPlayState(SelectedPlayer, CharacterPlayState.None);
						break;
				}
			}

			if (!TutorialManager.IsTutorialInProgress)
			{
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("HeroSelected:" + SelectedPlayer.name);
			}
			Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.StartOfRun);
		}
	}

	public void OpenCostumes()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ButtonClicked:HeroSelect:OpenCostumes");

		// Old rows are destroyed first, so opening twice does not stack duplicates.
		DestroyCostumes();
		for (var i = 0; i < SelectedPlayer.CostumeIdleDisplays.Length; i++)
		{
			var row = MitabexHelper.Instantiate(costumeSelectRowPrefab, costumesRowContainer);
			// Each row is given its costume index, which SelectCostume saves when the row raises
			// OnCostumeSelected.
			row.Init(SelectedPlayer.CostumeIdleDisplays[i], SelectedPlayer, i);
			row.OnCostumeSelected += SelectCostume;
			costumeSelectRows.Add(row);
		}
		MitabexHelper.SetVisibleAndInteractable(costumeOverlayGroup, true, MitabexHelper.LayoutElementAction.NoAction);
		MitabexHelper.ForEach(costumeOverlayGroup.GetComponentsInChildren<AnimateInterfaceAlpha>(), x => x.Enter(this));
		MitabexHelper.ForEach(costumeOverlayGroup.GetComponentsInChildren<AnimateInterfacePosition>(), x => x.Enter(this));
	}

	private void SelectCostume(CostumeSelectRow row)
	{
		var index = row.costumeIndex;
		Singleton<SaveManager>.Instance.SetHeroCostumeIndex(SelectedPlayer, index);
		SelectedPlayer.RefreshMeshAnimators();
		CloseCostumeOverlay();
	}

	private void DestroyCostumes()
	{
		// Handlers are removed before the rows are destroyed, so destroyed rows hold no reference
		// back to this screen.
		costumeSelectRows.ForEach(x => x.OnCostumeSelected -= SelectCostume);
		costumeSelectRows.Clear();
		MitabexHelper.DestroyChildren(costumesRowContainer);
	}

	public void CloseCostumeOverlay()
	{
		MitabexHelper.ForEach(costumeOverlayGroup.GetComponentsInChildren<AnimateInterfaceAlpha>(), x => x.Exit(this));
		MitabexHelper.ForEach(costumeOverlayGroup.GetComponentsInChildren<AnimateInterfacePosition>(), x => x.Exit(this));
		// The rows stay alive for 0.6 s while the exit animations run, and are hidden and
		// destroyed afterwards.
		CoAnimator.Callback(() =>
		{
			MitabexHelper.SetVisibleAndInteractable(costumeOverlayGroup, false, MitabexHelper.LayoutElementAction.NoAction);
			DestroyCostumes();
		}, .6f);
	}

	public void BuySpecialHero()
	{
		if (Singleton<SaveManager>.Instance.IsSpecialHero(SelectedPlayer.id))
		{
			var package = Singleton<SaveManager>.Instance.GetPurchasePackage(SelectedPlayer.id);

			if (package != null)
			{
				// Subscribes before calling TryPurchase, so a result raised during the call is
				// still received.
				Singleton<CollusionManager>.Instance.onPurchaseResult += HandleSpecialHeroPurchased;
				Singleton<CollusionManager>.Instance.TryPurchase(package.id, HeroPurchaseLocation.HeroSelect);
			}
		}
	}

	public void HandleSpecialHeroPurchased(string packageId, bool success)
	{
		// Unsubscribes first, so each purchase attempt is handled at most once.
		Singleton<CollusionManager>.Instance.onPurchaseResult -= HandleSpecialHeroPurchased;
		if (success)
		{
			// The package is looked up again by the currently selected hero rather than by
			// packageId. If it contains heroes, the unlock screen follows, after the coin
			// animation for any bonus.
			var package = Singleton<SaveManager>.Instance.GetPurchasePackage(SelectedPlayer.id);
			if (package != null)
			{
				package.purchased = true;
				if (package.bonus > 0)
				{
					Singleton<InterfaceManager>.Instance.SpawnAnimation(InterfaceSpawnActionType.Frenzy, InterfaceSpawnIconType.Coin, package.bonus, specialSaleObject.transform);
				}
				if (package.players.Count > 0)
				{
					Singleton<InterfaceManager>.Instance.TransitionToCharacterUnlock(SelectedPlayer.id, true);
				}
			}
		}
		else
		{
			Debug.LogWarning("Oh no! Buying player failed: " + packageId);
		}
	}

	private void PlayHeroPurchasedEffect()
	{
		purchaseParticles.Play();
		Singleton<InterfaceSoundsList>.Instance.newHeroUnlocked.Play();
	}

	public void CloseSpecialOverlay()
	{
		MitabexHelper.ForEach(specialGroup.GetComponentsInChildren<AnimateInterfaceElement>(), x => x.Exit(this));
		var graphic = specialGroup.GetComponent<Image>();
		CoAnimatorHelper.LerpColorTo(graphic, graphic.color.WithAlpha(0), .6f, 0f, Ease.EaseInOutCubic);
		CoAnimator.Callback(() =>
		{
			MitabexHelper.SetVisibleAndInteractable(specialGroup, false, MitabexHelper.LayoutElementAction.NoAction);
			specialSaleObject.SetActive(false);
			specialSpawner.ClearSpawn();
		}, .6f);
	}

	public void BuyCharacterForActualRealWorldMoneyImNotKiddingAboutThis()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ButtonClicked:HeroSelect:BuyHero:" + SelectedPlayer.name);
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "PurchaseHero", SelectedPlayer.name);

		// Same subscribe-then-purchase order as BuySpecialHero; the free credit is used and the
		// button refreshed straight after the call, without waiting for the result.
		Singleton<CollusionManager>.Instance.onPurchaseResult += HeroPurchaseResult;
		Singleton<CollusionManager>.Instance.TryPurchase(SelectedPlayer.id, HeroPurchaseLocation.HeroSelect);

		Singleton<SaveManager>.Instance.UseFreeCredit();
		
		RefreshButton();
	}

	private void HeroPurchaseResult(string playerid, bool purchased)
	{
		Singleton<CollusionManager>.Instance.onPurchaseResult -= HeroPurchaseResult;
		if (purchased)
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "PurchaseHero", SelectedPlayer.name);
			
			PlayHeroPurchasedEffect();
			// Re-bucketing moves the now-unlocked hero into the unlocked group and re-tints it;
			// the scroll then lerps the container to its new spot, and an id with no instance is
			// only logged.
			RefreshPlayers();
			ScrollToPlayer(allPlayers.Where(x => x.id == playerid).FirstOrDefault());
			RefreshButton();
		}
		else
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "PurchaseHero", SelectedPlayer.name);
		}
	}

	private void AnimateTransition(bool appear, bool instant)
	{
		// Off-screen position just below the panel's own height: a height of 200 gives y = -210.
		var exitPos = Vector3.up * -(bottomContainer.sizeDelta.y + 10f);
		
		if (appear && !instant)
		{
			// Buttons are refreshed before the animated slide-in so the panel appears with the
			// right button showing.
			RefreshButton();
		}

		var destination = appear ? containerStartPos : exitPos;

		if (instant)
		{
			if (appear)
			{
				EnterTransitionCompleted();
			}
			else
			{
				ExitTransitionCompleted();
			}
		}
		else
		{
			var wait = .5f;
			// The panel eases over 0.5 s, and the completion callback fires after the same 0.5 s.
			CoAnimatorHelper.LerpAnchoredPositionTo(bottomContainer, destination, wait, 0f, Ease.EaseInOutBack);
			CoAnimator.Callback(() =>
			{
				if (appear)
				{
					EnterTransitionCompleted();
				}
				else
				{
					ExitTransitionCompleted();
				}
			}, wait);
		}
	}
	#endregion
	#region Overrides
	public override void HandleEscape()
	{
		// Escape does nothing during the tutorial, so the player must pick through the select
		// button.
		if (TutorialManager.IsTutorialInProgress)
		{
			return;
		}
		
		Singleton<InterfaceManager>.Instance.TransitionToScreenType(InterfaceScreenType.StartOfRun);
	}
	#endregion
}
