using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameAnalyticsSDK;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Globalization;
using System.Threading;

public class InterfaceManager : Singleton<InterfaceManager>
{
    [Header("Debug Settings")]
    public bool DebugForceNewQuestsInEditor;
    [SerializeField] private bool forceHighscoreInEditor;

    [SerializeField]
    [Header("Share prefabs")]
    private HeroShareRoom shareRoomPrefab;
    [SerializeField] private HeroDeathCapturer heroDeathCapturerPrefab;

    public float largeTextSize = 24;
    public float normalTextSize = 20;
    public float smallTextSize = 16;
    public float loopButtonsDelay = 3;
    [SerializeField]
    [Header("Reusable Assets")]
    private TransformUIContainer _genericTransformContainerPrefab;
    [SerializeField] private PoolableObject _coinDisplayPrefab;
    [SerializeField] private PoolableObject _experienceDisplayPrefab;
    [SerializeField] private PoolableObject _keyDisplayPrefab;
    [SerializeField] private float preloadRatio = 0.2f;
    public Color ExperienceBarNormalColor;
    public Color ExperienceBarMaxedColor;
    public Color lightColor;
    public Color darkColor;
    public Sprite backgroundSprite;
    public TransformUIContainer GetNewTransformUIContainer()
    {
        return MitabexHelper.Instantiate(_genericTransformContainerPrefab);
    }
    public Sprite buttonNoticeSprite;
    public Color buttonNoticeColor;

    [ReadOnlyAttribute] private bool playerCanMove = true;

    public System.Action<SystemLanguage> onLanguageChange;
    [SerializeField]
    [Header("Localizations")]
    private TextAsset[] localizedTSVs;
    [SerializeField] private TMP_FontAsset latinFont;
    [SerializeField] private TMP_FontAsset chineseFont;
    [SerializeField] private TMP_FontAsset koreanFont;
    [SerializeField] private TMP_FontAsset japaneseFont;
    [SerializeField] private TMP_FontAsset polishAndRussianFont;
    private Dictionary<SystemLanguage, Dictionary<string, string>> localizations = new Dictionary<SystemLanguage, Dictionary<string, string>>();

    [Header("References")]
    [SerializeField] private InterfaceUnderlay underlay;
    [SerializeField] private GridObject coinPrefab;
    [SerializeField] private Camera camera;
    [SerializeField] private InterfaceScreen[] screens;

    [SerializeField] private GameplayInterface gameplayInterface;
    [SerializeField] private LootyButton backButton;
    [SerializeField] private AnimateInterfacePosition backButtonAnimator;
    [SerializeField] private RestartOverlay restartOverlay;
    [SerializeField] private Image doorImage;

    public RectTransform coinTransform;
    [SerializeField] private RectTransform coinFrenzyContainer;

    [SerializeField] private ShareOverlay shareOverlay;
    [SerializeField] private WaitingOverlay waitingOverlay;
    [SerializeField] private Image whiteFlashOverlay;
    [SerializeField] private DialogOverlay dialogOverlay;

    [SerializeField]
    [Header("Animation UI")]
    private RectTransform backButtonContainer;
    [SerializeField] private LootyButton optionsButton;
    [SerializeField] private Image highscoreDoorImage;
    [SerializeField] private CanvasGroup startupOverlayGroup;
    [SerializeField] private ProgressBar startupOverlayProgress;
    [SerializeField] private RectTransform questOverlayContainer;

    [Header("Events")]
    public System.Action onRunComplete;

    private Canvas canvas;

    [ReadOnlyAttribute][SerializeField] private bool transitioning = false;
    private bool waitForFade = false;
    [SerializeField]
    [ReadOnlyAttribute]
    private InterfaceScreen currentScreen = null;
    [ReadOnlyAttribute]
    [SerializeField]
    private InterfaceScreen previousScreen = null;

    private Quest displayedQuest;
    private bool displayedNewUnlockedCharacter = false;

    private bool disableEscape;

    public InterfaceState currentState { get; private set; }
    public SystemLanguage CurrentLanguage
    {
        get
        {
            if (!Application.isPlaying)
            {
                return SystemLanguage.English;
            }
            
            if (SaveManager.Instance.PreferredLanguage.HasValue)
            {
                return (SystemLanguage)SaveManager.Instance.PreferredLanguage.Value;
            }

            SystemLanguage language = Application.systemLanguage;

            if (language == SystemLanguage.Chinese)
            {
                language = SystemLanguage.ChineseSimplified;
            }

            if (SupportedLanguages.Contains(language))
            {
                return language;
            }

            Debug.Log("Supported langauges does not contain system language: " + language + ". Going with English.");
            return SystemLanguage.English;
        }
        set
        {
            if (!SupportedLanguages.Contains(value))
            {
                Debug.LogWarning("Setting current language to an unsupported value! " + value);
            }

            SaveManager.Instance.PreferredLanguage = (int)value;
            UpdateCulture();

            if (onLanguageChange != null)
            {
                Debug.Log("Setting language: " + value);
                onLanguageChange(CurrentLanguage);
            }
        }
    }

    private void UpdateCulture()
    {
        System.Func<SystemLanguage, string> GetCultureKey = x =>
        {
            switch (x)
            {
                default:
                case SystemLanguage.English:
                    return "en-US";
                case SystemLanguage.French:
                    return "fr-FR";
                case SystemLanguage.Italian:
                    return "it-IT";
                case SystemLanguage.German:
                    return "de-DE";
                case SystemLanguage.Spanish:
                    return "es-ES";
                case SystemLanguage.Russian:
                    return "ru-RU";
                case SystemLanguage.Portuguese:
                    return "pt-PT";
                case SystemLanguage.Polish:
                    return "pl-PL";
                case SystemLanguage.ChineseTraditional:
                    return "zh-HK";
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Chinese:
                    return "zh-CN";
                case SystemLanguage.Japanese:
                    return "ja-JP";
                case SystemLanguage.Korean:
                    return "ko-KR";
            }
        };

        Thread.CurrentThread.CurrentCulture = new CultureInfo(GetCultureKey(Instance.CurrentLanguage));
        Debug.Log("CurrentCulture=" + Thread.CurrentThread.CurrentCulture);
    }

    public Camera Camera { get { return camera; } }
    public RestartOverlay RestartOverlay { get { return restartOverlay; } }
    public HashSet<string> PlayersToUnlockAtEndOfRun { get; set; }

    public bool ForceNewQuests { get; private set; }
    public bool NewHighscore { get; set; }

    public bool ShouldShareHighscore { get; set; }
    private bool shouldShowNewHighscore
    {
        get
        {
            return NewHighscore || (Application.isEditor && forceHighscoreInEditor);
        }
    }

    public HeroShareRoom HeroShareRoom { get; private set; }
    public HeroDeathCapturer HeroDeathCapturer { get; private set; }

    public bool PlayerCanMove
    {
        get
        {
            return playerCanMove && currentScreen != null && currentScreen.type == InterfaceScreenType.Gameplay
                && !dialogOverlay.IsActive;
        }
        set
        {
            playerCanMove = value;
        }
    }

    public bool ContinueUsed { get; private set; }

    public InterfaceScreen PreviousScreen { get { return previousScreen; } }

    public List<SystemLanguage> SupportedLanguages { get; private set; }

    public Dictionary<SystemLanguage, string> LanguageNames { get; private set; }

    public bool WasQuickDeath { get; private set; }

    public InterfaceScreen CurrentScreen { get { return currentScreen; } }

    public float scaleFactor
    {
        get
        {
            return canvas.scaleFactor;
        }
    }

    public bool ShowContinueScreen
    {
        get
        {
            return !ContinueUsed && CollusionManager.Instance.IsAdReady;
        }
    }

    public bool ShowScoreScreen
    {
        get
        {
            return true;
        }
    }

    public bool DebugNeverShowQuests { get; set; }

    protected override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
        else if (transform.root == transform)
        {
            DontDestroyOnLoad(gameObject);
        }

        transitioning = false;
        previousScreen = null;
        currentScreen = null;
        PlayersToUnlockAtEndOfRun = new HashSet<string>();

        canvas = GetComponent<Canvas>();

        foreach (InterfaceScreen screen in screens)
        {
            screen.onExitTransitionComplete += ScreenExitTransitionCompleted;
            screen.onEnterTransitionComplete += ScreenEnterTransitionCompleted;
        }

        // Do this earlier than we need to, since we use it in the info screen
        LoadLocalizations();

        startupOverlayGroup.alpha = 1;
        startupOverlayGroup.gameObject.SetActive(true);

        questOverlayContainer.CoLerpAnchoredPositionTo(Vector3.down * 150, 0.25f, 0, Ease.EaseInOutBack);

        waitingOverlay.gameObject.SetActive(false);
    }

    private void Start()
    {
        DisplayBackButton(false);

        ScheduleQuestNotifications();

        screens.ForEach(x => x.Exit(true));

        Reset();

        PlayerManager.Instance.onPlayerSpawned += PlayerSpawned;
        PlayerManager.Instance.onPlayerDied += PlayerDied;
        SaveManager.Instance.onCoinsChanged += CoinsChanged;
        SaveManager.Instance.onLevelChanged += LevelChanged;
        SaveManager.Instance.onSyncDataUpdate += SyncCompleted;

        PlayerManager.Instance.onPlayerHealthChanged += PlayerHealthChanged;
        PlayerManager.Instance.onPlayerCompletedRoom += PlayerCompletedRoom;

        ResourcesManager.Instance.onPoolPopulated += ResourcesManagerPoolPopulated;
        ResourcesManager.Instance.onPoolProgress += ResourcesManagerPoolProgress;

        LevelDirector.instance.onRoomTransitionBegan += RoomTransitionBegan;
        LevelDirector.Instance.onRoomTransitionEnded += RoomTransitionEnded;

        HeroShareRoom = MitabexHelper.Instantiate(shareRoomPrefab);
        HeroShareRoom.transform.position = new Vector3(-100, 0, -100);

        HeroDeathCapturer = MitabexHelper.Instantiate(heroDeathCapturerPrefab);
    }

    private void Update()
    {
        if (!disableEscape && Input.GetKeyDown(KeyCode.Escape) && !transitioning && !RestartOverlay.Running)
        {
            bool isStoppingSomethingElse = false;

            if (waitingOverlay.gameObject.activeSelf)
            {
                waitingOverlay.Exit();

                isStoppingSomethingElse = true;
            }

            if (shareOverlay.IsActive)
            {
                shareOverlay.Exit();

                isStoppingSomethingElse = true;
            }

            if (dialogOverlay.IsActive)
            {
                dialogOverlay.Exit();

                isStoppingSomethingElse = true;
            }

            if (!isStoppingSomethingElse)
            {
                if (currentScreen != null && currentScreen.type != InterfaceScreenType.Unknown)
                {
                    currentScreen.HandleEscape();
                }
                else
                {
                    Debug.Log("========Unknown=====ScreenType=====");
                }
            }
        }
    }
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {

            if (!disableEscape)
            {
                disableEscape = true;

                if (!transitioning && CurrentScreen != null && CurrentScreen.type == InterfaceScreenType.Gameplay
                    && PlayerManager.Instance.CurrentPlayer != null && !PlayerManager.Instance.CurrentPlayer.TransitioningRooms)
                {
                    PauseGameplay();
                }
            }

            ScheduleQuestNotifications();
        }
        else
        {
            CoAnimator.CancelAnimation("disableEscape");
            CoAnimator.CallbackNamed("disableEscape", () => { disableEscape = false; }, 3);
        }
    }

    private void OnApplicationQuit()
    {
        ScheduleQuestNotifications();
    }	

    private void RoomTransitionBegan()
    {
        PlayerCanMove = false;

        if (displayedQuest != null && displayedQuest.completed)
        {
            DisplayQuestProgress(false);
        }
    }

    private void RoomTransitionEnded()
    {
        PlayerCanMove = true;

        Quest mostProgressed = QuestsManager.GetMostProgressedQuest();
        
        Quest customQuest = TutorialManager.GetCustomTutorialQuestForRoom(PlayerManager.Instance.RoomsCompleted);

        if (customQuest != null)
        {
            mostProgressed = customQuest;
        }

        if (mostProgressed == null)
        {
            DisplayQuestProgress(false);
        }
        else
        {
            if (displayedQuest == null)
            {
                DisplayQuestProgress(true, mostProgressed);
            }
            else
            {
                if (displayedQuest != mostProgressed)
                {
                    DisplayQuestProgress(false);

                    CoAnimator.Callback(() => { DisplayQuestProgress(true, mostProgressed); }, 0.5f);
                }
                else
                {
                    // Keep displaying
                }
            }
        }
    }

    private void LoadLocalizations()
    {
        SupportedLanguages = new List<SystemLanguage>();

        LanguageNames = new Dictionary<SystemLanguage, string>();
        LanguageNames.Add(SystemLanguage.English, "English");
        LanguageNames.Add(SystemLanguage.French, "Français");
        LanguageNames.Add(SystemLanguage.Italian, "Italiano");
        LanguageNames.Add(SystemLanguage.German, "Deutsch");
        LanguageNames.Add(SystemLanguage.Spanish, "Español");
        LanguageNames.Add(SystemLanguage.Russian, "Русский");
        LanguageNames.Add(SystemLanguage.Portuguese, "Português");
        LanguageNames.Add(SystemLanguage.Polish, "Polski");
        LanguageNames.Add(SystemLanguage.ChineseTraditional, "繁體中文");
        LanguageNames.Add(SystemLanguage.ChineseSimplified, "简体中文");
        LanguageNames.Add(SystemLanguage.Japanese, "日本語");
        LanguageNames.Add(SystemLanguage.Korean, "한국어");
        int localized = 0;
        string[] lines = localizedTSVs.SelectMany(x => x.text.Split('\n')).ToArray();
        Debug.Log("Lines length: " + lines.Length);
        for (int i = 0; i < lines.Length; i++)
        {
        
            string line = lines[i];

            if (i == 0)
            {
            
                continue;
            }

            if (string.IsNullOrEmpty(line))
            {
            
                continue;
            }

            string[] cells = line.Split('\t');

            if (cells.Length < 2 || string.IsNullOrEmpty(cells[1]))
            {
            
                continue;
            }

            string localizationID = cells[0];

            int importantCellCount = 0;

            for (int j = 0; j < cells.Length; j++)
            {
                string cell = cells[j];

                if (j == 0 || j == 2)
                {
                    // Skip the ID
                    continue;
                }

                if (string.IsNullOrEmpty(cell))
                {
                
                    importantCellCount++;
                    continue;
                }

                if (i == 1)
                {
                    SystemLanguage parsed = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), cell);

                    if (parsed == SystemLanguage.Unknown)
                    {
                        Debug.LogError("Unknown system language found: " + cell + ", cannot load localizations.");
                        return;
                    }

                    SupportedLanguages.Add(parsed);
                    localizations.Add(parsed, new Dictionary<string, string>());
                }
                else
                {
                    if (importantCellCount >= SupportedLanguages.Count)
                    {
                        Debug.LogError("Localization Above tab count (are there tabs in the sheets cells?) " + cell + ", j=" + j + ", i=" + i + ", importantCellCount: " + importantCellCount);
                        return;
                    }

                    SystemLanguage language = SupportedLanguages[importantCellCount];
                    if (localizations[language].ContainsKey(localizationID))
                    {
                        Debug.LogWarning("Already contains " + localizationID + " localization ID with value: " + localizations[language][localizationID] + ", use patch value: " + cell);

                        localizations[language][localizationID] = cell;
                    }
                    else
                    {
                        localizations[language].Add(localizationID, cell);
                        localized++;
                    }
                }

                importantCellCount++;
            }
        }

        if (onLanguageChange != null)
        {
            onLanguageChange(CurrentLanguage);
        }

        Debug.Log("Localized " + localized + " cells into " + SupportedLanguages.Count + " languages, from " + localizedTSVs.Length + " files");
    }

    public void LoadPreferredLanguage(int? preferredLanguage)
    {
        if (onLanguageChange != null)
        {
            onLanguageChange(CurrentLanguage);
        }

        UpdateCulture();
    }

    private void ResourcesManagerPoolProgress(float t)
    {
        startupOverlayProgress.value = t * (1 - preloadRatio) + preloadRatio;
    }

    public void ForceNewQuestsNow()
    {
        ForceNewQuests = true;

        if (QuestsManager.AnyQuestsHaveProgress
            || TutorialManager.IsTutorialInProgress)
        {
            TransitionToScreenType(InterfaceScreenType.Quests);
        }
        else
        {
            TransitionToScreenType(InterfaceScreenType.Quests);
        }
    }
    private void ResourcesManagerPoolPopulated()
    {
        CoAnimator.Callback(() =>
        {
            startupOverlayGroup.SetVisibleAndInteractable(false);
            startupOverlayGroup.gameObject.SetActive(false);
        }, 1);

        if (TutorialManager.IsTutorialInProgress)
        {
            Debug.Log("Tutorial in progress, skipping quest checks.");

            if (TutorialManager.CurrentStage == TutorialStage.ArcherDied)
            {
                ForceNewQuests = true;
            }

            TransitionToScreenType(TutorialManager.TutorialScreen);
        }
        else
        {
            if ((QuestsManager.NewQuestsTime.HasValue && UnbiasedTime.Instance.Now().CompareTo(QuestsManager.NewQuestsTime.Value) >= 0)
                || (Application.isEditor && DebugForceNewQuestsInEditor))
            {
                ForceNewQuestsNow();
            }
            else if (QuestsManager.ShowQuestProgress)
            {
                QuestsManager.ForceShowQuestProgress = false;
                TransitionToScreenType(InterfaceScreenType.Quests);
            }
            else
            {
                TransitionToScreenType(InterfaceScreenType.StartOfRun);
            }

            CoAnimator.Callback(() => 
            {
                Yodo1Manager.Instance.KTPlayShowInterstitialNotification(GamePosition.IntoGame);
            }
            , 2f);
        }
    }

    public void CaptureSnapshotOfHeroDeath(Player hero, bool wait)
    {
        HeroDeathCapturer.gameObject.SetActive(true);

        if (wait)
        {
            CoAnimator.Callback(() =>
            {
                HeroDeathCapturer.TakeSnapshot(hero);
            }, UnityEngine.Random.Range(0.1f, 0.35f));
        }
        else
        {
            HeroDeathCapturer.TakeSnapshot(hero);
        }
    }

    public void ShareSnapshotOfHeroDeath()
    {
        GameAnalytics.NewDesignEvent("Share:OpenDialog:HeroDeath");

        HeroDeathCapturer.Share();
    }


    public void CaptureSnapshotOfNewUnlockedHero(Player heroPrefab)
    {
        HeroShareRoom.TakeSnapshot(heroPrefab);
    }

    public void ShareSnapshotOfUnlockedHero()
    {
        GameAnalytics.NewDesignEvent("Share:OpenDialog:UnlockedHero");

        HeroShareRoom.Share();
    }

    public void OpenShareDeathOverlay()
    {
        GameAnalytics.NewDesignEvent("Share:View:HeroDeath");

        shareOverlay.Enter(true);
    }

    public void OpenShareNewHeroOverlay()
    {
        GameAnalytics.NewDesignEvent("Share:View:UnlockedHero");

        shareOverlay.Enter(false);
    }

    public void Reset()
    {
        ContinueUsed = false;

        gameplayInterface.doors = 0;

        if (SaveManager.Instance != null)
        {
            CoinsChanged(SaveManager.Instance.Coins);
        }

        gameplayInterface.doors = 0;
    }

    public void FlashWhite()
    {
        float duration = 0.1f;

        whiteFlashOverlay.color = Color.white.WithAlpha(0);

        whiteFlashOverlay.CoLerpColorTo(Color.white, duration, 0f, Ease.EaseOutQuad)
            .SetCallbackAfter(() =>
            {
                whiteFlashOverlay.CoLerpColorTo(Color.white.WithAlpha(0), duration * 2f, 0, Ease.EaseInOutQuad)
                .SetCallbackAfter(() =>
                {
                    whiteFlashOverlay.color = Color.white.WithAlpha(0);
                });
            }
        );

        CoAnimator.Callback(() =>
        {
            whiteFlashOverlay.color = Color.white.WithAlpha(0);
        }, duration * 2);
    }

    public void ShowWaiting(bool show = true, float timeout = 30)
    {
        if (show)
        {
            waitingOverlay.timeout = timeout;
            waitingOverlay.Enter();
        }
        else
        {
            waitingOverlay.Exit();
        }
    }

    public void TestTransitionToScreen(InterfaceScreen screen)
    {
        TransitionToScreen(screen);
    }

    public void TransitionBackToPreviousScreen()
    {
        InterfaceScreenType screenType = previousScreen != null ? previousScreen.type : InterfaceScreenType.Unknown;

        if (currentScreen.backButtonDestinationOverride != InterfaceScreenType.Unknown)
        {
            screenType = currentScreen.backButtonDestinationOverride;
        }
        
        if (screenType == InterfaceScreenType.Unknown)
        {
            Debug.LogWarning("Attempting to use back button with no previous screen!");
            return;
        }

        HeroShareRoom.gameObject.SetActive(false);
        HeroDeathCapturer.gameObject.SetActive(false);

        TransitionToScreenType(screenType);
    }

    public void TransitionToScreenWithLootyButton(LootyButton button)
    {
        if (button.TransitionToScreenType == InterfaceScreenType.StartOfRun)
        {
            InterfaceSoundsList.Instance.replayRun.Play();
        }

        TransitionToScreenType(button.TransitionToScreenType);
    }

    public void TransitionToScreenType(InterfaceScreenType screen)
    {
        TransitionToScreen(screens.Where(x => x.type == screen).First());
    }

    public void TransitionToScreen(InterfaceScreen screen)
    {
        Color c = whiteFlashOverlay.color;
        if (c.a != 0)
        {
            whiteFlashOverlay.color = Color.white.WithAlpha(0);
        }

        if (currentScreen == screen)
        {
            return;
        }

        if (TutorialManager.IsTutorialInProgress && TutorialManager.CurrentStage == TutorialStage.KnightDied && screen.type == InterfaceScreenType.PrizeMachine)
        {       
            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventTutorialGet);
        }

        if (currentScreen != null)
        {
            switch (currentScreen.type)
            {
                case InterfaceScreenType.StartOfRun:

                    if (screen.type == InterfaceScreenType.CharacterSelect)
                    {
                        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventStartCharacter);
                    }
                    else if (screen.type == InterfaceScreenType.Quests)
                    {
                        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventStartQuest);
                    }

                    break;
            }

            switch (screen.type)
            {
                case InterfaceScreenType.PrizeMachine:

                    string gachaInto = "unknown";
                    if (currentScreen.type == InterfaceScreenType.StartOfRun)
                    {
                        gachaInto = "start";
                    }
                    else if (currentScreen.type == InterfaceScreenType.CharacterUnlocked)
                    {
                        gachaInto = "again";
                    }
                    else if (currentScreen.type == InterfaceScreenType.GameOverActions)
                    {
                        gachaInto = "end";
                    }

                    Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventGachaInto, gachaInto);
                    break;
            }
        }

        switch (screen.type)
        {
            case InterfaceScreenType.StartOfRun:

                NewHighscore = false;
                currentState = InterfaceState.ReadyToStart;
                ShouldShareHighscore = false;

                Yodo1Manager.Instance.KTPlaySetNotificationEnabled(true);
                break;

            case InterfaceScreenType.Gameplay:

                PlayerCanMove = true;
                currentState = InterfaceState.Running;

                QuestsManager.ForceShowQuestProgress = true;

                Yodo1Manager.Instance.KTPlaySetNotificationEnabled(false);
                break;
        }

        bool instantTransition = false;

        // This is a bit of a special case for when we're not in play mode
        if (Application.isPlaying && !TutorialManager.IsTutorialInProgress)
        {
            if (screen.type == InterfaceScreenType.StartOfRun)
            {
                displayedNewUnlockedCharacter = false;
                
                if (ForceNewQuests)
                {
                    ForceNewQuests = false;
                }
                else if (QuestsManager.NewQuestsTime.HasValue && UnbiasedTime.Instance.Now().CompareTo(QuestsManager.NewQuestsTime.Value) >= 0)
                {
                    ForceNewQuestsNow();
                    return;// This will launch at the new time so we don't want to screw it over
                }
            }
            else if (screen.type == InterfaceScreenType.GameOverActions)
            {
                if (currentState != InterfaceState.AfterDeath)
                {
                    TransitionToScreenType(InterfaceScreenType.StartOfRun);
                    return;
                }

                if (shouldShowNewHighscore)
                {
                    TransitionToScreenType(InterfaceScreenType.Highscore);

                    NewHighscore = false;

                    ShouldShareHighscore = true;
                    return;
                }

                if (QuestsManager.ShowQuestProgress)
                {
                    WasQuickDeath = false;

                    QuestsManager.ForceShowQuestProgress = false;
                    TransitionToScreenType(InterfaceScreenType.Quests);
                    return; // We will be back once they click next
                }
                else if (PlayersToUnlockAtEndOfRun.Count > 0 && !displayedNewUnlockedCharacter)
                {
                    displayedNewUnlockedCharacter = true;

                    string newHero = PlayersToUnlockAtEndOfRun.First();
                    SaveManager.Instance.UnlockSpecificCharacter(newHero);

                    PlayersToUnlockAtEndOfRun.Remove(newHero);

                    TransitionToCharacterUnlock(newHero, true, false);

                    return;
                }
            }
        }
        else if (!Application.isPlaying)
        {
            // We are in the editor, instant transition
            screens.ForEach(x => 
            {
                x.Group.SetVisibleAndInteractable(false);
            });
            
            instantTransition = true;
        }

        if (transitioning)
        {
            instantTransition = !currentScreen.Active;

            if (previousScreen != null)
            {
                previousScreen.Exit(true);  // Make sure we happen fast
            }
            
            currentScreen.Exit(true);  // Make sure we happen fast
        }

        // Every run starts in a new dungeon, built while the logo covers the screen.
        if (screen.type == InterfaceScreenType.StartOfRun)
        {
            StartupManager.instance.Reset();
        }

        transitioning = true;
        previousScreen = currentScreen;
        currentScreen = screen;

        screen.PrepareToEnter(previousScreen);

        CoAnimator.Callback(() =>
        {
            DisplayBackButton(currentScreen.displayBackButton);
            DisplayGameplayInterface(currentScreen.displayGameplayInterface);

            optionsButton.disabledAndHidden = !currentScreen.displayOptionsButton;

            if (currentScreen.displayCoins || currentScreen.displayLevel)
            {
                gameplayInterface.SetOnlyGroupVisible();

                if (currentScreen.displayLevel)
                {
                    gameplayInterface.levelGroup.SetVisibleAndInteractable(true);
                    gameplayInterface.heartsGroup.SetVisibleAndInteractable(false);
                }

                if (currentScreen.displayCoins)
                {
                    gameplayInterface.coinsGroup.SetVisibleAndInteractable(true);
                }
            }
        }, 0.5f);

        if (!Application.isPlaying && previousScreen != null)
        {
            previousScreen.Exit(true);
        }

        waitForFade = false;

        if (currentScreen.requiresLogoTransition && Application.isPlaying)
        {
            restartOverlay.TransitionIntro();

            if (previousScreen != null)
            {
                waitForFade = true;

                CoAnimator.Callback(() =>
                {
                    waitForFade = false;

                    previousScreen.Exit(!Application.isPlaying);
                }, 0.25f);
            }
        }
        else
        {
            restartOverlay.TransitionOut();
        }

        if (!waitForFade)
        {
            if (!Application.isPlaying || previousScreen == null)
            {
                ScreenExitTransitionCompleted(previousScreen, true);
            }
            else
            {
                previousScreen.Exit(!Application.isPlaying);
            }
        }

        if (instantTransition)
        {
#if UNITY_EDITOR
        // In editor we need
        gameplayInterface.gameObject.SetActive(true);
#endif
            currentScreen.Enter();
        }
    }

    public void ForciblyEndRun()
    {
        Time.timeScale = 1;

        ContinueUsed = true;

        if (PlayerManager.Instance.CurrentPlayer != null && PlayerManager.Instance.CurrentPlayer.health != null && !PlayerManager.Instance.CurrentPlayer.health.dead)
        {
            PlayerManager.Instance.Kill();
        }
        else
        {
            TransitionAfterDeath();
        }
    }

    public void ScheduleQuestNotifications()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (!CollusionManager.Instance.NotificationSupport)
        {
            return;
        }

        if (SaveManager.Instance.AskedForNotifications && !SaveManager.Instance.DisabledNotifications)
        {
            Yodo1Manager.Instance.CancelAllNotification();

            System.DateTime now = UnbiasedTime.Instance.Now();

            Dictionary<string, System.DateTime> notificationsToSchedule = new Dictionary<string, System.DateTime>();
            if (QuestsManager.NewQuestsTime.HasValue && QuestsManager.NewQuestsTime.Value.CompareTo(now) > 0)
            {
                string normal = GetLocalizedString("notification_quests_ready_" + UnityEngine.Random.Range(1, 3));
                string reminder = GetLocalizedString("notification_quests_reminder_" + UnityEngine.Random.Range(1, 3));
                string lastChance = GetLocalizedString("notification_quests_last_chance_" + UnityEngine.Random.Range(1, 3));

                System.DateTime questTime = QuestsManager.NewQuestsTime.Value;
                if (CheatsManager.GetSwitch(CheatSwitchType.QuickNotice))
                {
                    notificationsToSchedule.Add(normal, questTime);
                    notificationsToSchedule.Add(reminder, questTime.AddMinutes(1));
                    notificationsToSchedule.Add(lastChance, questTime.AddMinutes(2));
                }
                else
                {
                    if (questTime.Hour < 17 || questTime.Hour > 22)
                    {
                        if (questTime.Hour > 22)
                        {
                            questTime = questTime.AddDays(1);
                        }

                        questTime = new System.DateTime(questTime.Year, questTime.Month, questTime.Day, 17, 0, 0);
                    }

                    notificationsToSchedule.Add(normal, QuestsManager.NewQuestsTime.Value);
                    notificationsToSchedule.Add(reminder, questTime.AddDays(1));
                    notificationsToSchedule.Add(lastChance, questTime.AddDays(2));
                }
            }

            if (SaveManager.Instance.DailyChestTimer.HasValue && SaveManager.Instance.DailyChestTimer.Value.CompareTo(now) > 0)
            {
                System.DateTime chestTime = SaveManager.Instance.DailyChestTimer.Value;
                if (CheatsManager.GetSwitch(CheatSwitchType.QuickNotice))
                {
                    notificationsToSchedule.Add(GetLocalizedString("notification_gift_ready"), chestTime);
                    notificationsToSchedule.Add(GetLocalizedString("notification_gift_reminder"), chestTime.AddMinutes(1));
                }
                else
                {
                    if (chestTime.Hour < 18 || chestTime.Hour > 22)
                    {
                        if (chestTime.Hour > 22)
                        {
                            chestTime = chestTime.AddDays(1);
                        }

                        chestTime = new System.DateTime(chestTime.Year, chestTime.Month, chestTime.Day, 18, 0, 0);
                    }

                    notificationsToSchedule.Add(GetLocalizedString("notification_gift_ready"), SaveManager.Instance.DailyChestTimer.Value);
                    notificationsToSchedule.Add(GetLocalizedString("notification_gift_reminder"), chestTime.AddDays(1));
                }
            }

            System.DateTime regularTime = now;
            if (CheatsManager.GetSwitch(CheatSwitchType.QuickNotice))
            {
                notificationsToSchedule.Add(GetLocalizedString("notification_regular"), regularTime.AddMinutes(3));
                notificationsToSchedule.Add(GetLocalizedString("notification_regular_reminder"), regularTime.AddMinutes(6));
            }
            else
            {
                if (regularTime.Hour < 19 || regularTime.Hour > 22)
                {
                    if (regularTime.Hour > 22)
                    {
                        regularTime = regularTime.AddDays(1);
                    }
                    regularTime = new System.DateTime(regularTime.Year, regularTime.Month, regularTime.Day, 19, 0, 0);
                }

                notificationsToSchedule.Add(GetLocalizedString("notification_regular"), regularTime.AddDays(3));
                notificationsToSchedule.Add(GetLocalizedString("notification_regular_reminder"), regularTime.AddDays(6));
            }

            foreach (KeyValuePair<string, System.DateTime> pair in notificationsToSchedule)
            {
                if (pair.Value.CompareTo(now.AddSeconds(10)) < 1)
                {
                    Debug.LogWarning("Notification time is too close, cancel. " + pair.Key);
                    continue;
                }

                Yodo1Manager.Instance.SendNotification(pair.Key, pair.Value);
            }
        }
    }

    public void SpawnAnimation(InterfaceSpawnActionType actionType, InterfaceSpawnIconType iconType, int amount, Transform startTransform = null, Transform endTransformA = null, Transform endTransformB = null)
    {
        StartCoroutine(SpawnAnimationCoroutine(actionType, iconType, amount, startTransform, endTransformA, endTransformB));
    }

    private IEnumerator SpawnAnimationCoroutine(InterfaceSpawnActionType actionType, InterfaceSpawnIconType iconType, int amountToSpawn, Transform startTransform = null, Transform endTransformA = null, Transform endTransformB = null)
    {
        if (amountToSpawn >= 20)
        {
            amountToSpawn = Mathf.CeilToInt(Mathfx.Remap(amountToSpawn, 20, 100, 20, 40));
        }
        amountToSpawn = Mathf.Clamp(amountToSpawn, 1, 40);

        List<PoolableObject> displays = new List<PoolableObject>();
        Vector3 startPos = startTransform != null ? startTransform.position : transform.position;

        if (!endTransformA)
        {
            endTransformA = coinTransform;
        }
                
        if (_coinDisplayPrefab == null || _experienceDisplayPrefab == null || _keyDisplayPrefab == null)
        {
            Debug.Log("Set Coin Display and Experience Display in the inspector!", gameObject);
            yield break;
        }

        PoolableObject prefab = null;
        InterfaceSound sound = null;
        switch (iconType)
        {           
            case InterfaceSpawnIconType.Coin:
                    prefab = _coinDisplayPrefab;
                    sound = InterfaceSoundsList.Instance.getALotOfCoinsShort;
                    break;

            case InterfaceSpawnIconType.Experience:
                    prefab = _experienceDisplayPrefab;
                    sound = InterfaceSoundsList.Instance.getXP;
                    break;

            case InterfaceSpawnIconType.Key:
                    prefab = _keyDisplayPrefab;
                    sound = InterfaceSoundsList.Instance.getALotOfCoinsShort;
                    break;
        }

        float spreadDist = 3f;
        for (int i = 0; i < amountToSpawn; i++)
        {      
            PoolableObject display = ResourcesManager.InstantiatePoolable(prefab, coinFrenzyContainer, true, true, true, "UI");
            display.transform.localScale = Vector3.one * 57;
            display.transform.position = startPos;
            displays.Add(display);

            if (i % 10 == 0)
            {
                yield return null;
            }
        }
        if (actionType == InterfaceSpawnActionType.Frenzy)
        {
            displays.ForEach(display =>
            {
                float spreadDuration = UnityEngine.Random.Range(0.2f, 0.4f);
                Vector3 pos = startPos + coinFrenzyContainer.rotation * UnityEngine.Random.insideUnitCircle * spreadDist;
                display.transform.CoLerpPositionTo(pos, spreadDuration, 0, Ease.EaseOutBack).SetCallbackAfter(() =>
                {
                    float delay = UnityEngine.Random.Range(0.25f, 0.45f);
                    float flyDuration = UnityEngine.Random.Range(0.4f, 0.8f);

                    float lerper = UnityEngine.Random.value;

                    System.Func<Vector3> posGetter = () =>
                    {
                        if (endTransformB == null)
                        {
                            return endTransformA.position;
                        }

                        return Vector3.Lerp(endTransformA.position, endTransformB.position, lerper);
                    };

                    display.transform.CoLerpPositionTo(posGetter, flyDuration, delay, Ease.Spring).SetCallbackAfter(() =>
                    {
                        display.transform.localScale = Vector3.one;
                        sound.Play();
                        display.BecomePoolableAndDisableComponents();
                    });
                });
            });
        }
        else if (actionType == InterfaceSpawnActionType.Line)
        {
            displays.ForEach(display =>
            {
                float lerper = UnityEngine.Random.value;

                System.Func<Vector3> posGetter = () =>
                {
                    if (endTransformB == null)
                    {
                        return endTransformA.position;
                    }

                    return Vector3.Lerp(endTransformA.position, endTransformB.position, lerper);
                };

                display.transform.CoLerpPositionTo(posGetter, 0.6f, 0.1f, Ease.Spring).SetCallbackAfter(() =>
                {
                    display.transform.localScale = Vector3.one;
                    sound.Play();
                    display.BecomePoolableAndDisableComponents();
                });
            });
        }
    }

    private void ScreenExitTransitionCompleted(InterfaceScreen exitedScreen)
    {
        if (exitedScreen != previousScreen)
        {
            return;
        }

        ScreenExitTransitionCompleted(exitedScreen, false);
    }

    private void ScreenExitTransitionCompleted(InterfaceScreen exitedScreen, bool enforce)
    {
        if (!transitioning && !enforce)
        {
            return;
        }

        if (exitedScreen != null)
        {
            exitedScreen.Group.SetVisibleAndInteractable(false);
        }

        if (waitForFade)
        {
            return;
        }

        if (currentScreen == null)
        {
            return;
        }

        currentScreen.Group.SetVisibleAndInteractable(true);
        currentScreen.Enter();
        underlay.TransitionTo(currentScreen.underlayType);

        if (!Application.isPlaying)
        {
            ScreenEnterTransitionCompleted(currentScreen);
        }
    }

    private void ScreenEnterTransitionCompleted(InterfaceScreen enteredScreen)
    {
        transitioning = false;

        if (enteredScreen.type == InterfaceScreenType.StartOfRun)
        {
            // Want to fade out in this case
            SetHighscoreEnabled(false);
        }
        else
        {
            // Reset the panel positions
            restartOverlay.TransitionOut();
        }

        if (enteredScreen.type == InterfaceScreenType.Gameplay && Application.isPlaying)
        {
            // Show the quest progress thing
            DisplayQuestProgress(true);
        }
        else
        {
            DisplayQuestProgress(false);
        }

#if UNITY_EDITOR
            // In editor we need
        if (enteredScreen.type == InterfaceScreenType.Gameplay)
        {
            gameplayInterface.gameObject.SetActive(true); 
        }
#endif
    }

    private void DisplayQuestProgress(bool display, Quest questOverride = null)
    {
        if (!Application.isPlaying)
        {
            // Force the update
            questOverlayContainer.anchoredPosition3D = display ? Vector3.zero : Vector3.down * 150;
            return;
        }

        Quest mostProgressed = questOverride;
        if (mostProgressed == null)
        {
            mostProgressed = QuestsManager.GetMostProgressedQuest();
        }

        Quest customQuest = TutorialManager.GetCustomTutorialQuestForRoom(PlayerManager.Instance.RoomsCompleted);
        if (customQuest != null)
        {
            mostProgressed = customQuest;
        }
        
        bool shouldShow = mostProgressed != null && display
            && currentScreen.type == InterfaceScreenType.Gameplay;
        
        if (DebugNeverShowQuests)
        {
            shouldShow = false;
        }

        if (shouldShow)
        {
            displayedQuest = mostProgressed;

            questOverlayContainer.DestroyChildren();
            QuestPanel questPanel = QuestsManager.InstantiateQuestPanel(mostProgressed, questOverlayContainer, false);
            questPanel.AnimateOnProgress = true;
            questPanel.Refresh(false);
        }
        else
        {
            displayedQuest = null;
        }

        CoAnimatorHelper.LerpAnchoredPositionTo(questOverlayContainer, shouldShow ? Vector3.zero : Vector3.down * 100, 0.4f, 0f, Ease.EaseInOutBack, true);
    }
    public void DisplayCoinsForSeconds(float seconds)
    {
        gameplayInterface.SetOnlyGroupVisible();
        gameplayInterface.coinsGroup.SetVisibleAndInteractable(true);

        CoAnimator.Callback(() =>
        {
            DisplayGameplayInterface(false);
        }, seconds);
    }

    private void DisplayGameplayInterface(bool display)
    {
        gameplayInterface.SetVisible(display);
    }

    public void DisplayBackButton(bool display)
    {
        if (!Application.isPlaying)
        {
            backButton.disabledAndHidden = !display;

            return;
        }

        bool reallyDisplay = display;
        if (TutorialManager.IsTutorialInProgress)
        {
            reallyDisplay = false;
        }

        if (reallyDisplay)
        {
            backButton.disabledAndHidden = false;
        }
        if (reallyDisplay) backButtonAnimator.Enter(null);
        else backButtonAnimator.Exit(null);
        if (!reallyDisplay)
        {
            CoAnimator.Callback(() =>
            {
                backButton.disabledAndHidden = true;
            }, 0.6f);
        }
    }

    private void PlayerSpawned(Player player)
    {
        PlayerHealthChanged(player);
    }

    private void PlayerDied(Player player)
    {
        PlayerHealthChanged(player);

        TransitionAfterDeath();
    }

    private void TransitionAfterDeath()
    {
        currentState = InterfaceState.AfterDeath;

        Yodo1Manager.Instance.AnalyticsMission(PlayerManager.Instance.RoomsCompleted + 1, AnalyticsMissionStatus.MissionFailed);
        InterfaceScreenType? customScreenType = TutorialManager.GetTransitionToCustomScreenType();
        if (customScreenType.HasValue)
        {
            TransitionToScreenType(customScreenType.Value);
        }
        else
        {
            DisplayQuestProgress(false);

            if (ShowContinueScreen)
            {
                WasQuickDeath = false;
                TransitionToScreenType(InterfaceScreenType.Continue);
                Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventReviveDialog);
            }
            else if (ShowScoreScreen)
            {
                WasQuickDeath = false;
                TransitionToScreenType(InterfaceScreenType.ScoreResults);
            }
            else if (QuestsManager.ShowQuestProgress)
            {
                WasQuickDeath = false;

                QuestsManager.ForceShowQuestProgress = false;
                
                TransitionToScreenType(InterfaceScreenType.Quests);
            }
            else
            {
                WasQuickDeath = true;

                TransitionToScreenType(InterfaceScreenType.GameOverActions);
            }
        }
    }

    private void PlayerHealthChanged(Player player)
    {
        if (player == null)
        {
            Debug.LogWarning("Player was null while trying to update the UI!");
            return;
        }

        gameplayInterface.SetHearts(player.health.hearts, player.health.MaxHearts);
    }

    private void PlayerCompletedRoom(Player player, Room room, int totalCompleted)
    {
        gameplayInterface.doors = totalCompleted;

        SetHighscoreEnabled(totalCompleted > SaveManager.Instance.GetHighscore(player));
    }

    private void SetHighscoreEnabled(bool enabled)
    {
        highscoreDoorImage.enabled = enabled;
        highscoreDoorImage.GetComponent<LayoutElement>().ignoreLayout = !enabled;
    }

    private void CoinsChanged(int coins)
    {
        gameplayInterface.coins = coins;
    }

    private void LevelChanged(int level)
    {
        gameplayInterface.Level = level;
    }

    public void SyncCompleted()
    {
        gameplayInterface.coins = SaveManager.Instance.Coins;
        gameplayInterface.Level = SaveManager.Instance.Level;

        RefreshScore();
    }

    public void RefreshScore()
    {
        int score = PlayerManager.Instance.GetTotalScoreForAllTypes();
        int best = SaveManager.Instance.GetHighscore(PlayerManager.Instance.CurrentPlayer ?? PlayerManager.Instance.PreviousPlayerPrefab);

        gameplayInterface.Score = score;
        gameplayInterface.BestScore = best > score ? best : score;
    }
    public void PauseGameplay()
    {
        PlayerCanMove = false;

        Time.timeScale = 0;

        TransitionToScreenType(InterfaceScreenType.Quests);
    }

    public void Continue()
    {
        InterfaceSoundsList.Instance.revivedAfterContinue.Play();

        Time.timeScale = 1;

        PlayerCanMove = true;
        TransitionToScreenType(InterfaceScreenType.Gameplay);

        PlayerManager.Instance.SpawnPlayer(true, true);

        ContinueUsed = true;
    }

    public void ShowConfirmDialog(string titleString, System.Action confirmCallback, string contentString = null, string confirmString = null, string cancelString = null, System.Action cancelCallback = null)
    {
        dialogOverlay.SetupConfirmDialog(titleString, confirmCallback, contentString, confirmString, cancelString, cancelCallback);
        dialogOverlay.Enter();
    }

    public void ShowNoticeDialog(string titleString, System.Action confirmCallback = null, string contentString = null, string confirmString = null)
    {
        dialogOverlay.SetupNoticeDialog(titleString, confirmCallback, contentString, confirmString);
        dialogOverlay.Enter();
    }

    public void HideDialog(bool immediately = false)
    {
        dialogOverlay.Exit(immediately);
    }

    public void TransitionToTip(string titleString, string contentString)
    {
        screens.SelectNotNull(x => x.GetComponent<TipInterfaceScreen>()).First().SetTip(titleString, contentString);

        TransitionToScreenType(InterfaceScreenType.GameTip);
    }

    public void TransitionToLevelUp(Player hero)
    {
        screens.SelectNotNull(x => x.GetComponent<LevelUpInterfaceScreen>()).First().SetHero(hero);

        TransitionToScreenType(InterfaceScreenType.LevelUp);
    }

    public void TransitionToCharacterUnlock(string unlockedHero, bool newlyUnlocked = true, bool skipIntro = false)
    {
        screens.SelectNotNull(x => x.GetComponent<CharacterUnlockedInterfaceScreen>()).First().PrepareToDisplayPlayer(unlockedHero, newlyUnlocked, skipIntro);

        TransitionToScreenType(InterfaceScreenType.CharacterUnlocked);
    }

    public void TransitionToCharacterSelectWithNewCharacter(Player player)
    {
        screens.SelectNotNull(x => x.GetComponent<CharacterSelectInterfaceScreen>()).First().TemporaryStartCharacterID = player.id;

        TransitionToScreenType(InterfaceScreenType.CharacterSelect);
    }

    public void RoomsReady()
    {
        if (currentScreen.type == InterfaceScreenType.StartOfRun)
        {
            restartOverlay.TransitionToTop();
        }
        else
        {
            restartOverlay.TransitionOut();
        }
    }

    public void OpenQuests()
    {
        TransitionToScreenType(InterfaceScreenType.Quests);
    }

    public TMP_FontAsset GetCurrentLanguageFont()
    {
        return GetLocalizedFont(CurrentLanguage);
    }

    public TMP_FontAsset GetLocalizedFont(SystemLanguage language)
    {
        if (!Application.isPlaying)
        {
            return latinFont;
        }
        
        switch (language)
        {
            case SystemLanguage.Japanese:
                return japaneseFont;

            case SystemLanguage.Korean:
                return koreanFont;

            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                return chineseFont;

            case SystemLanguage.Polish:
            case SystemLanguage.Russian:
                return polishAndRussianFont;
        }

        return latinFont;
    }

    public bool DoesLocalizationIDExist(string localizationID)
    {
        if (!localizations.ContainsKey(CurrentLanguage))
        {
            Debug.LogError("Unsupported language attempting to get key: " + CurrentLanguage + " : " + localizationID);
            return false;
        }

        if (!localizations[CurrentLanguage].ContainsKey(localizationID))
        {
            if (localizations[SystemLanguage.English].ContainsKey(localizationID))
            {
                Debug.LogWarning("Could not find localized cell for language, going with English. " + CurrentLanguage + " : " + localizationID);
                return true;
            }

            return false;
        }

        return true;
    }

    public string GetLocalizedString(string localizationID, bool enforceEnglish = false)
    {
        if (!Application.isPlaying)
        {
            return localizationID;
        }

        if (localizationID == "slash")
        {
            return "/";
        }

        if (localizationID == string.Empty)
        {
            return string.Empty;
        }

        SystemLanguage language = enforceEnglish ? SystemLanguage.English : CurrentLanguage;
        if (!localizations.ContainsKey(language))
        {
            Debug.LogError("Unsupported language attempting to get key: " + CurrentLanguage + " : " + localizationID);
            return "[" + localizationID + "]";
        }

        if (!localizations[language].ContainsKey(localizationID))
        {
            if (localizations[SystemLanguage.English].ContainsKey(localizationID))
            {
                Debug.LogWarning("Could not find localized cell for language, going with English. " + CurrentLanguage + " : " + localizationID);
                return localizations[SystemLanguage.English][localizationID];
            }
            
            Debug.LogError("Unknown localization ID! " + CurrentLanguage + " : " + localizationID);
            return "[" + localizationID + "]";
        }


        return localizations[language][localizationID];
    }
}
