/*
 * Tracks the single active hero across a run: it spawns the hero, follows its health and death
 * events, counts completed rooms, and totals the experience and score earned during the run.
 * Spawning starts when the level director reports that the first room is ready. SetPlayer then
 * subscribes to the new hero's health events, and PlayerDied drops those subscriptions and records
 * the fallen hero so a continue can respawn the same one. Room completion drives quest events,
 * analytics and the per-room quest flags, which are cleared after each room. A debug panel and
 * some keys (heal, kill, skip room) call the same public paths.
 */
using GameAnalyticsSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerManager : Singleton<PlayerManager>
{
    /// <summary>
    /// Real-time seconds that SkipRoomProcess waits before giving the debug panel back.
    /// </summary>
    const float DURATION_DOOR_SKIP = 0.5f;

    private Player currentPlayer;
    /// <summary>
    /// Prefab of the last freshly spawned or last fallen hero. The useLastCharacter spawn path
    /// looks up its id.
    /// </summary>
    private Player prevPlayerPrefab;
    private Player tempPlayer;

    /// <summary>
    /// Damage taken this run. Each entry pairs the RoomsCompleted value at the time of the hit with
    /// the negative amount.
    /// </summary>
    private List<RoomHealthChange> roomHealthChanges = new List<RoomHealthChange>();
    [Header("Hero Levels")]
    [SerializeField] private int _maxHeroLevel = 3;
    [SerializeField] private int _baseExperienceToLevel = 500;
    /// <summary>
    /// Used by GetExperienceToLevelUp as base * level^exponent. With 500 and 2, level 2 needs 2000.
    /// </summary>
    [SerializeField] private float _exponentPerLevel = 2f;
    [Header("Events")]
    public Action<Player> onPlayerSpawned;
    public Action<Player> onPlayerHealthChanged;
    public Action<Player> onPlayerDied;
    public Action<Player, Room, int> onPlayerCompletedRoom;
    public PowerFX powerFX;

    [SerializeField]
    private GridObjectExperienceValue[] _experienceValues;
    /// <summary>
    /// Score already reported to quests by GetTotalScoreForAllTypes, so that each call reports only
    /// the increase.
    /// </summary>
    private int _lastScore;

    private bool skippingRoom;
    /// <summary>
    /// Set when the hero is respawned with a halo (a continue). It chooses the pickup label in the
    /// death analytics.
    /// </summary>
    private bool continued;
    /// <summary>
    /// Last theme reported as a progression Start. Death clears it so the next room completion
    /// reports the theme again.
    /// </summary>
    private string previousTheme;

    /// <summary>
    /// A temporarily selected hero takes precedence over the spawned one everywhere CurrentPlayer
    /// is used.
    /// </summary>
    public Player CurrentPlayer => TemporarySelectedPlayer ?? currentPlayer;
	public Player PreviousPlayerPrefab { get { return prevPlayerPrefab == null ? CurrentPlayer : prevPlayerPrefab; } }
	public int RoomsCompleted { get; private set; }

    /// <summary>
    /// Returns 0 when there is no hero, no health, a dead hero, or a NaN or infinite progress
    /// value. Otherwise it clamps the progress to 0..1, so 1.4 gives 1.
    /// </summary>
    public float PlayerPowerProgress => CurrentPlayer == null
            || CurrentPlayer.health == null
            || CurrentPlayer.health.dead ? 0f :
            (float.IsNaN(CurrentPlayer.PowerActivateProgress) || float.IsInfinity(CurrentPlayer.PowerActivateProgress)) ? 0 : Mathf.Clamp01(CurrentPlayer.PowerActivateProgress);

    #region SPECIAL QUEST METRICS

    public ControlScheme controlScheme;
    public TapMoveDirection tapMoveDirection;

    // Room Quest
    public bool MoveBackInRoom;
    /// <summary>
    /// These room quest flags are set elsewhere during a room. TriggerPlayerCompletedRoom reads
    /// them and then resets them for the next room.
    /// </summary>
    public bool BeHitInRoom;
    public bool AttackInRoom;

    public bool StepMucus;
    public bool BossAttack;
    public string LastKillMonster;

    #endregion

    /// <summary>
    /// The max touch-drag speed (pixels/sec) at which power can be activated.
    /// </summary>
    [Tooltip("The max touch-drag speed (pixels/sec) at which power can be activated.")]
    public float MaxVelocityForPower = 23f;
    /// <summary>
    /// The length (pixels) of a touch-drag required to change facing direction.
    /// </summary>
    [Tooltip("The length (pixels) of a touch-drag required to change facing direction.")]
    public float SwipeMagnitudeForTurn = 30;
    /// <summary>
    /// The length (pixels) of a touch-drag which will instantly move the player.
    /// </summary>
    [Tooltip("The length (pixels) of a touch-drag which will instantly move the player.")]
    public float SwipeMagnitudeForMove = 30;
    /// <summary>
    /// The duration (seconds) of touch-hold (without swiping) to activate power mode.
    /// </summary>
    [Tooltip("The duration (seconds) of touch-hold (without swiping) to activate power mode.")]
    public float HoldDurationForPower = 0.1f;

    public bool SnappyControlsEnabled = true;

    public Player TemporarySelectedPlayer
    {
        get => tempPlayer;
        set
        {
            tempPlayer = value;
            // Passing CurrentPlayer rather than value means that setting null hands the power
            // effects back to the spawned hero.
            powerFX.SetPlayerForPowerFX(CurrentPlayer);
        }
    }

    public string PlayerKilledBy { get; private set; }
    public bool SecretHeroBlockerSpawnedThisRun { get; set; }
    public Dictionary<Player, SecretHeroBlocker> SecretHeroBlockers { get; private set; }

    public float secretBlockerSpawnChance = 0.0005f;

    #region Properties

    /// <summary>
    /// True only when locked secret heroes are registered, no unlocks are pending for the end of
    /// the run, no tutorial is running, and no blocker has spawned this run yet.
    /// </summary>
    public bool CanSpawnSecretHeroBlocker => SecretHeroBlockers.Count > 0 &&
        Singleton<InterfaceManager>.Instance.PlayersToUnlockAtEndOfRun.Count == 0 &&
        !TutorialManager.IsTutorialInProgress &&
        !SecretHeroBlockerSpawnedThisRun;

    public List<ExperienceRewardType> ExperienceEarned { get; protected set; }
    public List<GridObject> MonstersDefeated { get; protected set; }

    #endregion

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();

        ExperienceEarned = new List<ExperienceRewardType>();
        MonstersDefeated = new List<GridObject>();

        // Singleton
        if (Instance != this)
        {
            Debug.Log("PlayerManager instance already exists. Destroying this instance.");
            Destroy(gameObject);
        }
        else
        {
            // DontDestroyOnLoad works only on root objects, so a nested manager is left to its
            // parent's lifetime.
            if (transform.root == transform)
                DontDestroyOnLoad(gameObject);
        }

        SecretHeroBlockers = new Dictionary<Player, SecretHeroBlocker>();

        if (LootyEnvironment.usesControllerInput)
        {
            controlScheme = ControlScheme.GAMEPAD;
        }
    }

    void Start()
    {
        var debug = gameObject.AddComponent<DebugUIComponent>();
        // Registers debug panel controls that call the same methods as the keyboard shortcuts in
        // Update.
        debug.AddEnum<ControlScheme>(() => controlScheme, x => controlScheme = x, "Control Scheme");
        debug.AddMethodCall(() => Heal(), "Heal Player");
        debug.AddMethodCall(() => Kill(), "Kill Player");
        debug.AddMethodCall(() => DebugSkipToNextRoom(), "Skip Room");
        debug.AddFloatSlider(() => SwipeMagnitudeForTurn, x => SwipeMagnitudeForTurn = x, "Swipe Dist to Turn", 0, 100);
        debug.AddFloatSlider(() => SwipeMagnitudeForMove, x => SwipeMagnitudeForMove = x, "Swipe Dist for Snappy Move", 0, 100);
        debug.AddFloatSlider(() => HoldDurationForPower, x => HoldDurationForPower = x, "Hold Duration for Power", 0, 1);

        LevelDirector director = Singleton<LevelDirector>.Instance;
        // The first spawn waits for this event so that the hero has a room to be placed in.
        director.onFirstRoomInitialized += FirstRoomReady;

        Singleton<SaveManager>.Instance.onPlayerUnlocked += PlayerUnlocked;
    }

    void FirstRoomReady()
    {
        SpawnPlayer(false);
    }

    void PlayerUnlocked(PlayerUnlockResult result)
    {
        if (result.type == PlayerUnlockResultType.NewCharacterUnlocked)
            RefreshSecretHeroes();
    }

    public void RefreshSecretHeroes()
    {
        // Rebuilds the dictionary from scratch, so heroes unlocked since the last call drop out.
        SecretHeroBlockers = new Dictionary<Player, SecretHeroBlocker>();

        // Only heroes flagged as secret that also carry a SecretHeroBlocker component qualify.
        // Those the save reports as unlocked are skipped below.
        var secretHeroes = ResourcesManager.GetAllPlayers().Where(x => x.isSecretUnlockable && x.GetComponent<SecretHeroBlocker>() != null);

        foreach (var hero in secretHeroes)
        {
            if (!Singleton<SaveManager>.Instance.IsHeroUnlocked(hero))
            {
                SecretHeroBlockers.Add(hero, hero.GetComponent<SecretHeroBlocker>());
            }
        }
    }

    public void Reset()
    {
        // Per-run counters only. Earned experience is cleared by SpawnPlayer instead.
        _lastScore = 0;

        SecretHeroBlockerSpawnedThisRun = false;
        RoomsCompleted = 0;
        continued = false;

        roomHealthChanges.Clear();
    }

    public void SpawnPlayer(bool useLastCharacter, bool isRespawn = false)
    {
        // A respawn keeps the run's experience and defeated monsters, so the score carries over a
        // continue.
        if (!isRespawn)
        {
            Debug.Log("Clearing earned experience because we spawned a player (and it wasn't a respawn)");

            ExperienceEarned.Clear();
            MonstersDefeated.Clear();
            Singleton<InterfaceManager>.Instance.RefreshScore();
        }

        roomHealthChanges.Clear();

        Player newPlayer = null;

        // A continue gets a new instance of the same hero with a halo. It is attached to the
        // hero's halo anchor when one exists, and otherwise spawned over the grid object.
        if (useLastCharacter)
        {
            // This path needs prevPlayerPrefab to be set already, either by an earlier fresh spawn
            // or by PlayerDied (the fallen hero, so the prefab of his id is taken).
            newPlayer = ResourcesManager.InstantiatePoolable(ResourcesManager.GetAllPlayers().Where(x => x.id == prevPlayerPrefab.id).FirstOrDefault());
            if (newPlayer.optionalHaloPosition != null)
            {
                GameObject halo = EffectsManager.instance.SpawnEffect(EffectType.Halo);
                MitabexHelper.AttachTo(halo.transform, newPlayer.optionalHaloPosition, true, true, true);
                newPlayer.SetHaloEffect(halo);
                continued = true;
            }
            else
            {
                newPlayer.SetHaloEffect(EffectsManager.instance.SpawnEffectOverGridObject(EffectType.Halo, newPlayer));
                continued = true;
            }
        }
        else
        {
            // A fresh run takes the hero currently selected in the save and records it for later
            // continues.
            prevPlayerPrefab = Singleton<SaveManager>.Instance.SelectedPlayer;
            newPlayer = ResourcesManager.InstantiatePoolable(prevPlayerPrefab);
            newPlayer.SetHaloEffect(null);
        }

        Singleton<InterfaceManager>.Instance.RefreshScore();

        // Subscribes to the health events before listeners and Spawn run. onPlayerSpawned is
        // invoked directly, so it needs at least one subscriber.
        SetPlayer(newPlayer);
        onPlayerSpawned(currentPlayer);
        newPlayer.Spawn();

        QuestsManager.EnterStartOfRun();

		// 解决复活后第一个问题 *特定 Boss* 房
		if (isRespawn)
        {
            // On a respawn, a boss room reactivates its children. Any other room is marked
            // complete so the hero can move on.
            if (CurrentPlayer.room.hasBoss)
            {
                CurrentPlayer.room.ActiveChildren();
            }
            else
            {
                TriggerPlayerCompletedRoom(CurrentPlayer.room);
            }
        }
	}

    void Update()
    {
        // Debug keys. E with left shift held does not skip, which leaves that combination free.
        if (Input.GetKeyDown(KeyCode.E) && !Input.GetKey(KeyCode.LeftShift)) DebugSkipToNextRoom();
        if (Input.GetKeyDown(KeyCode.Q)) Heal();
        if (Input.GetKeyDown(KeyCode.K)) Kill();
    }

    #endregion

    #region Methods

    void PlayerDied(Health health, GridObject attacker)
    {
        Player player = health.GetComponent<Player>();
        // The halo only marks a continued life, so it is removed at death.
        player.SetHaloEffect(null);

        SecretHeroBlockerSpawnedThisRun = false;
        previousTheme = null;

        QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType._PlayerDied, currentPlayer));

        // Computing the total here may also send a RunScore quest event for any score not yet
        // reported.
        if (Singleton<SaveManager>.Instance.IsScoreHighscoreForHero(currentPlayer, GetTotalScoreForAllTypes()))
        {
            Singleton<InterfaceManager>.Instance.NewHighscore = true;
        }

        string killedBy = "unknown";

        // The name is resolved in order: the launcher's owner for projectiles, then the
        // projectile, then the attacker. With no attacker, as in Kill, it stays "unknown".
        if (attacker != null)
        {
            Projectile projectile = attacker.GetComponent<Projectile>();
            if (projectile != null)
            {
                if (projectile.launcher != null && projectile.launcher.owner != null)
                {
                    killedBy = projectile.launcher.owner.name;
                }
                else
                {
                    killedBy = projectile.name;
                }
            }
            else
            {
                killedBy = attacker.name;
            }
        }

        // Any killer whose name contains "Room" is reported as a fall.
        if (killedBy.Contains("Room"))
        {
            killedBy = "Room Fall";
        }

        // Reports the run's coins as a gold source. The item label marks whether the
        // tripled-pickup reward is active and whether the run was continued.
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(
            GAResourceFlowType.Source,
            "Gold",
            Singleton<SaveManager>.Instance.coinsThisRun,
            "Pickup" + (Singleton<SaveManager>.Instance.PurchaseRewardAvailable(PurchasePackage.PurchaseRewardType.CoinPickupsTripled) ? "Tripled" : string.Empty),
            continued ? "ContinuedPickups" : "NormalPickups");
        PlayerKilledBy = killedBy;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("PlayerDied:" + currentPlayer.name, RoomsCompleted);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("PlayerKilledBy:" + killedBy, RoomsCompleted);
        GameAnalytics.NewProgressionEvent(
            GAProgressionStatus.Fail,
            Singleton<AmbientEffectsManager>.Instance.CurrentTheme.themeName,
            currentPlayer.name,
            RoomsCompleted);

        QuestsManager.UpdateQuestCount();

        roomHealthChanges.Clear();
        // Listeners run while the hero is still current. It is only cleared after this.
        onPlayerDied(CurrentPlayer);
        Singleton<InterfaceSoundsList>.Instance.deathJingle.Play();
        // This records the dead hero, whose prefab the next spawn reuses when it passes
        // useLastCharacter.
        prevPlayerPrefab = currentPlayer;

        // The handlers are removed so that a pooled or reused hero won't call back into this
        // manager.
        currentPlayer.health.OnHealthChanged -= PlayerHealthChanged;
        currentPlayer.health.OnDeath -= PlayerDied;
        currentPlayer = null;

        // Tutorial deaths send a separate analytics event for each tutorial stage.
        if (TutorialManager.IsTutorialInProgress)
        {
            if (TutorialManager.CurrentStage == TutorialStage.KnightDied)
            {
                Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDead1);
            }
            else if (TutorialManager.CurrentStage == TutorialStage.ArcherDied)
            {
                Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDead2);
            }
        }
    }

    public void AddDefeatedMonster(GridObject gridObject)
    {
        // Monsters that give no experience are neither listed nor scored.
        if (gridObject.ExperienceType == ExperienceRewardType.None)
            return;

        // Without a results prefab the monster is skipped entirely, experience included,
        // presumably because the results screen shows each entry using that prefab.
        if (gridObject.ScoreResultsDisplayPrefab == null)
        {
            Debug.LogWarning(gridObject + " is missing ScoreResultsDisplayPrefab, but it gives experience!");
            return;
        }

        MonstersDefeated.Add(gridObject);

        AddEarnedExperience(gridObject.ExperienceType);
    }

    public void AddEarnedExperience(ExperienceRewardType type)
    {
        if (type == ExperienceRewardType.None)
            return;

        ExperienceEarned.Add(type);
        // Refreshes the score display right away, so each kill updates it.
        Singleton<InterfaceManager>.Instance.RefreshScore();
    }

    /// <summary>
    /// Here it gets a bit convoluted...
    /// The lower the hero's level, the lower the 'normal' drop, but the higher the 'bonus' drop from an upgrade.
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int GetExperienceToAddFromDuplicate(int level)
    {
        // Divides the level's cost by 2*(level-1)+1. Level 1 gives 500/1 = 500, level 2 gives
        // ceil(2000/3) = 667, and level 3 gives 4500/5 = 900 with the default settings.
        return Mathf.CeilToInt(GetExperienceToLevelUp(level) * (1f / (((level - 1) * 2) + 1)));
    }

    public int GetTier(Player hero)
    {
        int level = Singleton<SaveManager>.Instance.GetHeroLevel(hero);

        // Levels 1 and 2 map to tier 1 and level 3 to tier 2. Any other level logs an error and
        // falls back to tier 1.
        switch (level)
        {
            case 1:
                return 1;
            case 2:
                return 1;
            case 3:
                return 2;
            default:
                Debug.LogError("Hero level isn't handled in GetTierFromHeroLevel! Level: " + level + ", max level for hero: " + GetMaxLevel(hero));
                return 1;
        }
    }

    public int GetBaseScoreForType(ExperienceRewardType type)
    {
        // First throws if the table has no entry for the type.
        return _experienceValues.First(x => x.Type == type).Value;
    }

    public int GetTotalScore(ExperienceRewardType type)
    {
        // The count of that type times its base value, for example 3 kills worth 10 each give 30.
        return ExperienceEarned.Where(x => x == type).Count() * GetBaseScoreForType(type);
    }

    public int GetTotalScoreForAllTypes()
    {
        // For example, earning [A, A, B] with A=10 and B=25 gives 45. If 20 had been reported
        // before, a RunScore event for 25 is sent and 45 is stored. A repeat call with no new
        // experience sends nothing.
        var score = ExperienceEarned.Sum(x => GetBaseScoreForType(x));

        var result = score - _lastScore;

        if (result > 0)
        {
            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.RunScore, CurrentPlayer, result));
        }

        _lastScore = score;

        return score;
    }

    /// <summary>
    /// Passing null leaves the current hero and its subscriptions unchanged.
    /// </summary>
    void SetPlayer(Player newPlayer)
    {
        // Unsubscribe from last player's events
        if (currentPlayer != null)
        {
            currentPlayer.health.OnHealthChanged -= PlayerHealthChanged;
            currentPlayer.health.OnDeath -= PlayerDied;
        }

        // Assign the new player
        if (newPlayer != null)
        {
            if (newPlayer.health == null)
            {
                Debug.LogError("New player's health was null! " + newPlayer, newPlayer);
            }
            currentPlayer = newPlayer;

            // Subscribe to new player's events
            currentPlayer.health.OnHealthChanged += PlayerHealthChanged;
            currentPlayer.health.OnDeath += PlayerDied;
        }
    }

    void PlayerHealthChanged(Health health, GridObject attacker, int healthChanged)
    {
        // Only damage is recorded. Healing just notifies the listeners.
        if (healthChanged < 0)
        {
            roomHealthChanges.Add(new RoomHealthChange(RoomsCompleted, healthChanged));
        }

        onPlayerHealthChanged(CurrentPlayer);
    }

    public void TriggerPlayerCompletedRoom(Room room)
    {
        // Marking the room completed before anything else makes repeat calls, such as from a
        // respawn or a debug skip, a no-op.
        if (room.completed)
            return;
        // 只有一次
        room.SetCompleted(true);

        string theme = Singleton<AmbientEffectsManager>.Instance.CurrentTheme.themeName;

        QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.CompleteRoom, CurrentPlayer));
        // Quests tied to a single room lose their progress at the door.
        QuestsManager.ClearQuestsProgress(QuestClearType.ClearAfterDoor);

        // The increment comes before the analytics and the event, so completing the first room
        // reports 1.
        RoomsCompleted++;
        // A progression Start is sent only when the theme differs from the last one reported, so
        // each change of theme is reported once.
        if (previousTheme != theme)
        {
            previousTheme = theme;
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, theme, CurrentPlayer.name, RoomsCompleted);
        }

        onPlayerCompletedRoom(CurrentPlayer, room, RoomsCompleted);

        // Each no-back, no-hit and no-attack quest counts when its flag stayed false for the whole
        // room.
        if (!MoveBackInRoom)
        {
            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.CompleteRoomNoBack, null));
        }

        if (!BeHitInRoom)
        {
            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.CompleteRoomNoBlood, null));
        }

        if (!AttackInRoom)
        {
            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.CompleteRoomNoAttact, null));
        }

        // All five flags are cleared so that the next room starts fresh.
        MoveBackInRoom = false;
        BeHitInRoom = false;
        AttackInRoom = false;
        StepMucus = false;
        BossAttack = false;

        // The tutorial door events fire for the first three rooms of the knight stage and the
        // first room of the archer stage.
        if (TutorialManager.IsTutorialInProgress)
        {
            if (TutorialManager.CurrentStage == TutorialStage.KnightTutorial)
            {
                switch (RoomsCompleted)
                {
                    case 1:
                        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDoorA1);
                        break;
                    case 2:
                        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDoorA2);
                        break;
                    case 3:
                        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDoorA3);
                        break;
                }
            }
            else if (TutorialManager.CurrentStage == TutorialStage.ArcherTutorial)
            {
                switch (RoomsCompleted)
                {
                    case 1:
                        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialDoorB1);
                        break;
                }
            }
        }
        Yodo1Manager.Instance.AnalyticsMission(RoomsCompleted, AnalyticsMissionStatus.MissionCompleted);
    }

    #endregion

    #region Hero level/experience methods

    /// <returns>The amount of experience needed for the specified level <= player level, to upgrade to the level specified.</returns>
    public int GetExperienceToLevelUp(int level)
    {
        // A power curve floored to an int. With 500 and 2, levels 1, 2 and 3 cost 500, 2000 and
        // 4500.
        return Mathf.FloorToInt(_baseExperienceToLevel * Mathf.Pow(level, _exponentPerLevel));
    }

    public int GetMaxLevel(Player hero)
    {
        //DEBUG: If the boot hero has an overridden max level, use it instead
        if (hero.OverrideMaxLevel != -1)
            return hero.OverrideMaxLevel;
        return _maxHeroLevel;
    }
    #endregion

    void Heal()
    {
        if (CurrentPlayer != null)
        {
            // Invincibility first, so the hero can't take a hit in the middle of the heal.
            CurrentPlayer.health.BecomeTemporarilyInvincible();
            CurrentPlayer.health.ReceiveHealth(100);
        }
    }

    public void Kill()
    {
        if (CurrentPlayer != null)
        {

            // The null attacker means the death is reported with the killer "unknown".
            CurrentPlayer.health.DamageHealth(null, 100, false);
        }
    }

    public void DebugSkipToNextRoom()
    {
        // Ignored while the camera moves between rooms or while a skip is already running, so
        // repeated presses can't complete several rooms.
        if (CameraManager.instance.IsTransitioningToRoom)
            return;

        if (!skippingRoom)
        {
            StartCoroutine(SkipRoomProcess());
        }
    }
    IEnumerator SkipRoomProcess()
    {
        skippingRoom = true;
        if (DebugUI.instance)
        {
            if (DebugUI.instance.panelActive)
            {
                DebugUI.instance.canvasGroup.interactable = false;
                DebugUI.instance.canvasGroup.alpha = 0.25f;
                // Time is unpaused so that the room transition can actually play while the panel
                // is open.
                Time.timeScale = 1;
            }
        }
        TriggerPlayerCompletedRoom(CurrentPlayer.room);
        float t = 0;
        while (t < 1)
        {
            // Unscaled time keeps the wait at 0.5 real seconds whatever the time scale is.
            t += Time.unscaledDeltaTime / DURATION_DOOR_SKIP;
            t = Mathf.Clamp01(t);
            yield return null;
        }
        // The panel and the paused time scale are restored only if the panel is still open.
        if (DebugUI.instance && DebugUI.instance.panelActive)
        {
            DebugUI.instance.canvasGroup.interactable = true;
            DebugUI.instance.canvasGroup.alpha = 1;
            Time.timeScale = DebugUI.pauseTime;
        }
        skippingRoom = false;

        yield break;
    }

    public int GetCurrentPlayerRow()
    {
        int result = 0;
        // Unity's bool conversion treats a destroyed hero as absent. Without a hero the row is 0.
        if (CurrentPlayer)
        {
            result = Singleton<PlayerManager>.Instance.CurrentPlayer.gridPos.y;
        }
        return result;
    }
}
