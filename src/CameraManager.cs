/*
 * Drives one camera rig that follows the current player, sizes its orthographic view by screen
 * orientation and power progress, shakes it, and animates moves between rooms. Awake keeps the
 * first instance as the static instance and records the camera's culling mask. LateUpdate eases
 * the rig toward the target from CalculatePositionAndUpdate unless a room transition is running,
 * then calls UpdateOrthoSizeAndShake. TransitionToRoom holds transitioningToRoom for its whole
 * span, which pauses per-frame following and makes a second call fail until the last callback
 * clears it. Character-select mode swaps the culling mask and pins the follow target to the
 * origin.
 */
using System;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake to run; any later copy destroys its own game object.
	/// </summary>
	public static CameraManager instance;

	[SerializeField]
	private Transform shaker;
	[SerializeField]
	private Transform groundPlane;

	/// <summary>
	/// Culling mask captured in Awake so ExitCharacterSelectMode can restore it.
	/// </summary>
	int normalMask;

	CharacterSelectInterfaceScreen characterSelectScreen = null;

	/// <summary>
	/// Remaining shake strength, which drops by one per unscaled second; Shake only ever raises it.
	/// </summary>
	float shakeAmount = 0;
	/// <summary>
	/// Non-null from the start of TransitionToRoom until its final callback; while set, LateUpdate
	/// skips following.
	/// </summary>
	Room transitioningToRoom = null;
	[SerializeField]
	private float roomTransitionTime = 1.5f;
	[SerializeField]
	private float nextEnvironmentTransitionTime = 2.5f;
	[SerializeField]
	private float transitionIntoOutroSplit = 0.35f;
	[SerializeField]
	private float transitionDistance = 15;
	[SerializeField]
	private AnimationCurve powerProgressAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	[SerializeField]
	private float normalDistance = 4;
	[SerializeField]
	private float portraitDistance = 7;

	public float LandscapeSize { get { return normalDistance; } }
	public float PortraitSize { get { return portraitDistance; } }

	public bool IsTransitioningToRoom { get { return transitioningToRoom != null; } }

	public Camera Camera { get; private set; }

	void Awake()
	{
		if (CameraManager.instance == null)
		{
			CameraManager.instance = this;
		}

		if (CameraManager.instance != this)
		{
			Destroy(gameObject);
			return;
		}

		// DontDestroyOnLoad only applies to a root object, so a nested rig is left to its parent.
		if (transform.root == transform)
		{
			DontDestroyOnLoad(gameObject);
		}

		Camera = GetComponentInChildren<Camera>();
		normalMask = Camera.cullingMask;
	}

	public void EnterCharacterSelectMode(CharacterSelectInterfaceScreen screen)
	{
		characterSelectScreen = screen;
		// Only these two layers render, so the ground plane is moved onto the Character Select
		// layer to stay visible.
		Camera.cullingMask = LayerMask.GetMask("Character Select", "UI");
		MitabexHelper.SetLayerRecursively(groundPlane, LayerMask.NameToLayer("Character Select"));
	}
	public void ExitCharacterSelectMode()
	{
		characterSelectScreen = null;
		Camera.cullingMask = normalMask;
		MitabexHelper.SetLayerRecursively(groundPlane, LayerMask.NameToLayer("Default"));
	}

	public void TransitionToRoom(Room nextRoom)
	{
		if (transitioningToRoom != null)
		{
			Debug.LogError("Attempting to move to " + nextRoom.name + " while we're moving to " + transitioningToRoom.name);
			return;
		}

		transitioningToRoom = nextRoom;

		Player player = Singleton<PlayerManager>.Instance.CurrentPlayer;
		// With no current room, the animation is skipped, the flag is cleared, and completion is
		// still reported to LevelDirector.
		if (player.room == null)
		{
			Debug.LogError("Attempting to transition camera from null room!");
			transitioningToRoom = null;
			Singleton<LevelDirector>.Instance.CameraFinishedTransitionToRoom(nextRoom);
			return;
		}

		Singleton<InterfaceManager>.Instance.PlayerCanMove = false;

		// Center is taken along x only; for example, width 10 puts it 4.5 units right of the room
		// origin.
		Vector3 roomCenter = nextRoom.transform.position + Vector3.right * (nextRoom.dimensions.width * 0.5f - 0.5f);
		Vector3 playerPos = roomCenter + Vector3.forward * 2;
		Vector3 oldPos = transform.position + Vector3.forward * transitionDistance;

		// One follow step from playerPos, with roomCenter treated as the player position; the
		// second half starts transitionDistance behind that point and slides forward onto it.
		Vector3 secondHalfStartPos = CalculatePositionAndUpdate(false, nextRoom, playerPos, roomCenter) + Vector3.back * transitionDistance;
		Vector3 secondHalfEndPos = CalculatePositionAndUpdate(false, nextRoom, playerPos, roomCenter);

		float totalRoomTransition = roomTransitionTime;
		if (nextRoom.requiresThemeTransition == true)
		{
			totalRoomTransition = nextEnvironmentTransitionTime;
		}

		float firstHalfDuration = totalRoomTransition * transitionIntoOutroSplit;
		float secondHalfDuration = totalRoomTransition * (1 - transitionIntoOutroSplit);

		if (nextRoom.requiresThemeTransition == true)
		{
			// The theme fade starts a quarter of the way into the first half and ends midway
			// through the second; for example, 2.5 s at 0.35 starts it at 0.22 s and lasts 0.66 +
			// 0.81 = 1.47 s.
			CoAnimator.Callback(() =>
			{
				Singleton<AmbientEffectsManager>.Instance.TransitionToTheme(nextRoom.environmentTheme, firstHalfDuration * 0.75f + secondHalfDuration * 0.5f);
			}, firstHalfDuration * 0.25f, true);
		}

		nextRoom.ActiveChildren();

		// Transition first half
		CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpPositionTo(transform, oldPos, firstHalfDuration, 0, Ease.EaseInBack), () =>
		{
			// Runs between the two halves: pools objects, activates the room, places the player,
			// then jumps the camera to the second-half start.
			ResourcesManager.PoolAllObjectsAndClearOverload();
			nextRoom.BecomeActive();
			nextRoom.AddGridObject(player, nextRoom.spawnPos, false);
			transform.position = secondHalfStartPos;
			// Input returns 0.25 s before the second half ends.
			CoAnimator.Callback(() =>
			{
				Singleton<InterfaceManager>.Instance.PlayerCanMove = true;
				player.EndTransitioningRooms();
			}, secondHalfDuration - 0.25f, true);

			// Transition second half
			CoAnimator.SetCallbackAfter(CoAnimatorHelper.LerpPositionTo(transform, secondHalfEndPos, secondHalfDuration, 0, Ease.EaseOutCubic, true), () =>
			{
				// Cleared before notifying, so a transition started from
				// CameraFinishedTransitionToRoom is accepted.
				transitioningToRoom = null;
				Singleton<LevelDirector>.Instance.CameraFinishedTransitionToRoom(nextRoom);
			});
		});
	}

	void Start()
	{

	}

	void LateUpdate()
	{
		if (transitioningToRoom == null)
		{
			CalculatePositionAndUpdate(true);
		}

		UpdateOrthoSizeAndShake();
	}

	/// <summary>
	/// Returns one smoothing step from the current or enforced position toward the follow target
	/// and writes it only when update is true. The position stays unchanged when time is paused,
	/// there is no living player, or power progress is not finite.
	/// </summary>
	Vector3 CalculatePositionAndUpdate(bool update, Room enforceRoom = null, Vector3? enforceOurPos = null, Vector3? enforcePlayerPos = null)
	{
		if (Time.timeScale == 0)
		{
			return transform.position;
		}

		Player player = Singleton<PlayerManager>.Instance ? Singleton<PlayerManager>.Instance.CurrentPlayer : null;
		if (characterSelectScreen != null)
		{
			player = characterSelectScreen.SelectedPlayer;
		}

		if (player != null && player.health.dead == false && Time.timeScale > 0)
		{
			Room room = (enforceRoom != null ? enforceRoom : player.room);

			// Camera's x follows player's x but runs offcenter to the player
			Vector3 roomCenter = GetRoomCenter(room);

			Vector3 playerPos = (enforcePlayerPos.HasValue ? enforcePlayerPos.Value : player.transform.position);
			// X sits 30% of the way from room center plus 0.25 to the player; for example, center
			// 4.5 and player 8 give 4.75 + 0.3 × 3.25 = 5.725.
			float ourX = Mathf.Lerp(roomCenter.x + 0.25f, playerPos.x, 0.3f);

			// Camera's z is centered wherever the player is, constrained to the rooms walls
			float ourZ = (enforcePlayerPos.HasValue ? 0 : player.gridPos.y);
			// Scales follow speed; in character select it is five times faster.
			float lerpMod = 1;
			if (characterSelectScreen != null)
			{
				ourZ = 0;
				ourX = 0;
				lerpMod = 5;
			}
			else if (room != null)
			{
				// Clamps the grid row to [3, height − 3], then offsets it by the room's z; height
				// 10 maps row 1 to 3 and row 9 to 7. Below height 6, the upper clamp wins.
				if (ourZ <= 3)
				{
					ourZ = 3;
				}
				if (ourZ >= room.dimensions.y - 3)
				{
					ourZ = room.dimensions.y - 3;
				}
				ourZ = room.transform.position.z + ourZ;
			}

			if (float.IsNaN(Singleton<PlayerManager>.Instance.PlayerPowerProgress) || float.IsInfinity(Singleton<PlayerManager>.Instance.PlayerPowerProgress))
			{
				return transform.position;
			}

			// Blends the room-based point toward the player position offset by facing direction,
			// weighted by the curve's value clamped to 0..1.
			Vector3 target = Vector3.Lerp(new Vector3(ourX, 0, ourZ), playerPos + player.facingDirection.ToVector3X0Z(), Mathf.Clamp01(this.powerProgressAnimationCurve.Evaluate(Singleton<PlayerManager>.Instance.PlayerPowerProgress)));

			Vector3 currentPos = enforceOurPos.HasValue ? enforceOurPos.Value : transform.position;
			// Step fraction is delta time × distance × lerpMod, with distance floored at 0.5, so
			// far targets close faster and small gaps still close.
			float dist = Mathf.Max(Vector3.Distance(currentPos, target), 0.5f);

			Vector3 newPos = Vector3.Lerp(currentPos, target, Time.unscaledDeltaTime * dist * lerpMod);
			if (update)
			{
				transform.position = newPos;
			}
			return newPos;
		}

		return transform.position;
	}

	void UpdateOrthoSizeAndShake()
	{
		if (Time.timeScale == 0)
		{
			return;
		}

		float wantedOrthoHeight = normalDistance;
		// In the editor, the window aspect picks the size; on devices, Screen.orientation does,
		// and any other orientation keeps normalDistance.
		if (Application.isEditor)
		{
			if (Screen.width > Screen.height)
			{
				wantedOrthoHeight = normalDistance;
			}
			else
			{
				wantedOrthoHeight = portraitDistance;
			}
		}
		else if (Screen.orientation == ScreenOrientation.Landscape ||
			Screen.orientation == ScreenOrientation.LandscapeLeft ||
			Screen.orientation == ScreenOrientation.LandscapeRight)
		{
			wantedOrthoHeight = normalDistance;
		}
		else if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
		{
			wantedOrthoHeight = portraitDistance;
		}

		if (float.IsNaN(Singleton<PlayerManager>.Instance.PlayerPowerProgress) || float.IsInfinity(Singleton<PlayerManager>.Instance.PlayerPowerProgress))
		{
			return;
		}

		// Zooms in by up to 10% as the curve reaches 1.
		wantedOrthoHeight *= Mathf.Lerp(1, 0.9f, powerProgressAnimationCurve.Evaluate(Mathf.Clamp01(Singleton<PlayerManager>.Instance.PlayerPowerProgress)));

		// Eases toward the wanted size at a rate of 5 per unscaled second.
		Camera.orthographicSize = Mathf.Lerp(Camera.orthographicSize, wantedOrthoHeight, Time.unscaledDeltaTime * 5);
		if (shakeAmount > 0)
		{
			// Jitters the shaker within a radius of half the shake strength, moving a quarter of
			// the way each frame, and resets it once strength hits zero.
			shaker.localPosition = Vector3.Lerp(shaker.localPosition, (Vector3)(UnityEngine.Random.insideUnitCircle * shakeAmount * 0.5f), 0.25f);
			shakeAmount = Mathf.Max(shakeAmount - Time.unscaledDeltaTime, 0);
			if (shakeAmount == 0)
			{
				MitabexHelper.ResetLocal(shaker);
			}
		}
	}

	public void Shake(CameraShakeType shakeType)
	{
		float amount = 0;
		switch (shakeType)
		{
			case CameraShakeType.EnemyStunned:
				amount = 2;
				break;
			case CameraShakeType.EnemyHurt:
				amount = 2;
				break;
			case CameraShakeType.EnemyDied:
				amount = 3;
				break;
			case CameraShakeType.PlayerStunned:
				amount = 3;
				break;
			case CameraShakeType.PlayerHurt:
				amount = 5;
				break;
			case CameraShakeType.PlayerDied:
				amount = 10;
				break;
		}
		// Gives 0.2 to 1.0; for example, PlayerDied gives 1.0, which decays in about one second.
		// Types not listed give 0.
		amount *= 0.1f;
		// A stronger shake replaces a weaker one; a weaker shake never shortens the current one.
		if (amount > shakeAmount)
		{
			shakeAmount = amount;
		}
	}

	Vector3 GetRoomCenter(Room room)
	{
		if (room == null || characterSelectScreen != null)
		{
			return Vector3.zero;
		}

		// Midpoint of the room's grid cells in x and z.
		return room.transform.position + (room.dimensions - IntVector2.one).ToVector3X0Z() * 0.5f;
	}
}
