/*
 * Runs the game-over menu. Enter syncs the save, records quest events and achievement steps, and
 * then, after a short delay, decides which optional rows to show: a double-gold ad offer, coins
 * still needed for a hero, a share animation, a rate prompt or a sale. Each optional element that
 * appears adds to animationDelay, so the action buttons slide in one after another behind it.
 * Sales come from unpurchased packages chosen by weight, or from a random hero the player can
 * still buy. Buying goes through a purchase callback that removes itself when it fires. Exiting
 * reports run completion and restores the transforms moved by the share animation.
 */
using UnityEngine;
using MoreLinq;
using UnityEngine.UI;
using System.Linq;
using GameAnalyticsSDK;

public class GameOverActionsInterfaceScreen : InterfaceScreen
{
    [SerializeField]
    [Header("References")]
    private RectTransform coinsToGoContainer;
    [SerializeField]
    private LootyText coinsToGo;
    [SerializeField]
    private Image shareImage;
    [SerializeField]
    private RectTransform shareButtonRect;
    [SerializeField]
    private AnimateInterfacePosition[] buttonAnimations;
    [SerializeField]
    private AnimateInterfacePosition shareButtonAnimation;
    [SerializeField]
    private AnimateInterfacePosition[] actionAnimations;
    [SerializeField]
    private CanvasGroup leaderboardGroup;
    [SerializeField]
    private CanvasGroup shareImageGroup;
    [SerializeField]
    private CanvasGroup prizeMachineButton;
    [SerializeField]
    private LootyButton heroSelectButton;

    // Vertical layout Group
    [SerializeField]
    [Header("Vertial Layout Groups")]
    private CanvasGroup saleGroup;
    [SerializeField]
    private CanvasGroup rateGameGroup;
    [SerializeField]
    private CanvasGroup coinsToGoGroup;
    [SerializeField]
    private CanvasGroup doubleGoldRowGroup;

    [Header("Sale Object")]
    [SerializeField]
    private Transform saleTransformContainerParent;
    [SerializeField]
    private GameObject saleActivator;
    [SerializeField]
    private LootyText saleDescriptionText;
    [SerializeField]
    private LootyText saleBonusText;
    [SerializeField]
    private LootyText saleNameText;
    [SerializeField]
    private CanvasGroup saleBonusGroup;
    [SerializeField]
    private LootyButton saleButton;
    [SerializeField]
    private CanvasGroup saleBounsNumGroup;
    [SerializeField]
    private LootyText saleBonusAmount;

    /// <summary>
    /// Smallest number of run coins that makes the double-gold offer appear.
    /// </summary>
    [SerializeField]
    private int minGold = 10;

    [Header("Double Gold")]
    [SerializeField]
    private LootyText _coinText;
    [SerializeField]
    private CanvasGroup doubleGoldButtonGroup;


    /// <summary>
    /// Holds the preview model of the current sale. SetupSale destroys the old child before
    /// attaching a new one.
    /// </summary>
    private TransformUIContainer saleTransformContainer;

    /// <summary>
    /// Set by either SetupSale overload and read by BuyHeroClicked. It is a hero id or a package
    /// id.
    /// </summary>
    private string currentPurchaseId;
    private RectTransform shareRectTransform;
    /// <summary>
    /// Running delay in seconds that sets the entry delay of each action animation.
    /// </summary>
    private float animationDelay;

    private void Start() {
        shareRectTransform = shareImageGroup.GetComponent<RectTransform>();
        // Creates a fresh container under the sale parent to host the sale preview model.
        saleTransformContainer = InterfaceManager.Instance.GetNewTransformUIContainer().AttachTo<TransformUIContainer>(saleTransformContainerParent, true, true, true);
    }

    /// <summary>
    /// Returns every optional row to hidden and layout-ignored, so the decisions in Enter start
    /// from a blank layout each time.
    /// </summary>
    private void HideEverything() {
        rateGameGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        coinsToGoGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        doubleGoldRowGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        saleGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        saleActivator.SetActive(false);
        shareImageGroup.SetVisibleAndInteractable(false);
    }

    public override void Enter()
    {
        // Outside play mode only the base transition runs, with none of the save, ad or stat
        // logic.
        if (!Application.isPlaying)
        {
            base.Enter();
            return;
        }

        SaveManager.Instance.SyncData();

        // Reset on every entry because the steps below only add to it.
        animationDelay = 0;

        // Records loop and share events. The callback later reads their totals to decide sale
        // cadence and sharing.
        SaveManager.Instance.Stats.HandleQuestEvent(new QuestEvent(QuestEventType._CompleteLoops));
        SaveManager.Instance.Stats.HandleQuestEvent(new QuestEvent(QuestEventType._ShareCounter));

        // The label reads as a multiplication, for example 25 run coins shows "25 x 2".
        _coinText.UnlocalizedTitle = SaveManager.Instance.coinsThisRun + " x 2";
        Yodo1Manager.Instance.KTPlayShowInterstitialNotification(GamePosition.GameOver);

        if (PlayerManager.Instance.RoomsCompleted >= 30)
        {
            Yodo1Manager.Instance.UnlockAchievementStep(AchievementType.BrokenShoes);
        }
        // The thresholds are independent, so a run of 60 or more rooms advances both achievements.
        if (PlayerManager.Instance.RoomsCompleted >= 60)
        {
            Yodo1Manager.Instance.UnlockAchievementStep(AchievementType.LongLongJourney);
        }

        if (!TutorialManager.IsTutorialInProgress)
        {
            Yodo1Manager.Instance.UnlockAchievementStep(AchievementType.TheBeginner);
        }

        // The body runs 0.75 s later after a quick death, or with no delay otherwise.
        CoAnimator.Callback(() => {
            HideEverything();

            // Restores normal time so the screen animations play at full speed.
            Time.timeScale = 1;
            var loops = SaveManager.Instance.Stats.GetStatAmount(QuestEventType._CompleteLoops);
            var shareCounter = SaveManager.Instance.Stats.GetStatAmount(QuestEventType._ShareCounter);
            
            // Starts true and is cleared whenever the double-gold row or the coins-to-go row
            // claims the space. A sale then appears on every game over only when neither row is
            // shown, and otherwise only every third loop.
            bool forceShowSale = true;

            // For example, with minGold 10, a 12-coin run shows the offer if an ad is ready, and a
            // 9-coin run never does.
            if (SaveManager.Instance.coinsThisRun >= minGold && CollusionManager.Instance.IsAdReady)
            {
                doubleGoldRowGroup.SetVisibleAndInteractable(true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
                doubleGoldButtonGroup.SetVisibleAndInteractable(true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
                forceShowSale = false;
            }

            if (!SaveManager.Instance.CanAffordToUnlockCharacter)
            {
                RefreshGoldToGo(true);
                forceShowSale = false;
            }

            // Sharing needs at least five counted share events plus the manager flag. Both are
            // reset here, so the animation cannot repeat until the counter climbs again. The 1.5 s
            // matches the delay HandleShareScreenType adds to the other buttons.
            if (shareCounter >= 5 && InterfaceManager.Instance.ShouldShareHighscore) {
                HandleShareScreenType();
                InterfaceManager.Instance.ShouldShareHighscore = false;
                SaveManager.Instance.Stats.SetStatAmount(QuestEventType._ShareCounter, null, 0);
                animationDelay += 1.5f;
            }
            // The rate prompt takes priority over a sale and is shown only once, since its flag is
            // cleared right away.
            if(SaveManager.Instance.ShouldShowRateTheGame){
                rateGameGroup.SetVisibleAndInteractable(true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
                SaveManager.Instance.ShouldShowRateTheGame = false;
            }else if(HandleSaleScreen(loops,forceShowSale)){
                animationDelay = animationDelay + 1;
            }

            // Staggers the actions 0.5 s apart. With a share (1.5) and a sale (+1), three actions
            // enter at 2.5, 3.0 and 3.5 s.
            actionAnimations.ForEach((x) =>
            {
                x.overrideEnterDelay = animationDelay;
                animationDelay += 0.5f;
            });

            // Called after the override delays are set, so the enter animations use them.
            base.Enter();

            leaderboardGroup.SetVisibleAndInteractable(Yodo1Manager.Instance.LeaderboardSupport, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);

            InterfaceSoundsList.Instance.gameOverOptionSlideIn.Play();

            heroSelectButton.ShowNotice = SaveManager.Instance.IsAnyHeroNeedNotice(CharacterPlayState.InfoUpdated);

            TwinkleButton twinkle = prizeMachineButton.GetComponentInChildren<TwinkleButton>();

            // The twinkle is turned on only while a character unlock is affordable.
            if (twinkle != null)
            {
                if (SaveManager.Instance.CanAffordToUnlockCharacter)
                    twinkle.StartTwinkle();
                else
                    twinkle.StopTwinkle();

            }
        }
        , InterfaceManager.Instance.WasQuickDeath ? 0.75f : 0f);
    }

    /// <summary>
    /// Hides the button before the ad so it cannot be pressed again while the ad runs.
    /// </summary>
    public void DoubleGoldClicked()
    {
        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventAdClick, "doubleCoins");
        doubleGoldButtonGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);

        CollusionManager.Instance.ShowAd((result) => {
            if (result)
            {
                // Read before ResetCoinsThisRun zeroes it. The label, the AddCoins credit and the
                // coin animation all need the pre-reset amount.
                var coins = SaveManager.Instance.coinsThisRun;
                _coinText.UnlocalizedTitle = coins + " x 2";
                SaveManager.Instance.AddCoins(coins, sourceReason:CoinSourceReason.Ad, extraInfo:"doubleCoins");
                InterfaceManager.Instance.SpawnAnimation(InterfaceSpawnActionType.Frenzy, InterfaceSpawnIconType.Coin, coins, doubleGoldRowGroup.transform);
                SaveManager.Instance.ResetCoinsThisRun();
                // Passes false, so this updates the coins-to-go row only if it was already
                // visible.
                RefreshGoldToGo(false);
            }
            else
            {
                InterfaceManager.Instance.ShowNoticeDialog(InterfaceManager.Instance.GetLocalizedString("video_unavailable_text"));
                // Re-offers the button only if another ad is ready.
                doubleGoldButtonGroup.SetVisibleAndInteractable(CollusionManager.Instance.IsAdReady, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
            }

            Yodo1Manager.Instance.AnalyticsEvent(result ? AnalyticsType.EventAdFinish : AnalyticsType.EventAdFailed, "doubleCoins");

        });
    }

    /// <summary>
    /// Shows a single hero for sale. The bonus rows are hidden, and a pooled copy of the hero on
    /// the UI layer replaces the previous preview. The button price is filled at end of frame. The
    /// hero id is stored for BuyHeroClicked.
    /// </summary>
    private void SetupSale(Player hero) {
        saleGroup.SetVisibleAndInteractable(true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        saleBonusGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        saleBounsNumGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        saleNameText.LocalizationID = hero.localizationID;
        saleDescriptionText.LocalizationID = hero.localizationDescID;
        saleTransformContainer.DestroyChild();
        var player = ResourcesManager.InstantiatePoolable<Player>(hero, null, true, true, true, "UI");
        saleTransformContainer.AttachChild(player.transform, TransformUIScale.Large, true);
        saleActivator.SetActive(true);
        CoAnimator.CallbackAtEndOfFrame(() => {
            saleButton.UnlocalizedTitle = CollusionManager.Instance.GetPurchaseText(hero);
        });
        currentPurchaseId = hero.id;
    }

    /// <summary>
    /// Shows a package. Hero names are joined with " + " and the coin label is appended when there
    /// is a bonus, giving for example "HeroA + HeroB + &lt;gold text&gt;". The bonus texts are only
    /// written when bonus &gt; 0. The prefab copy takes this screen's layer so it renders with the
    /// UI.
    /// </summary>
    private void SetupSale(PurchasePackage package) {
        saleGroup.SetVisibleAndInteractable(true, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        saleBounsNumGroup.SetVisibleAndInteractable(package.bonus > 0, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        var name = string.Empty;
        var isFirst = true;
        foreach (var pId in package.players){
            var player = ResourcesManager.GetAllPlayers().Where(x=>x.id == pId).FirstOrDefault();
            if(!isFirst){
                name += " + ";
            }
            name += InterfaceManager.Instance.GetLocalizedString(player.localizationID);
            isFirst = false;
        }
        if (package.bonus > 0)
        { 
            name += " + " + InterfaceManager.Instance.GetLocalizedString("continue_pay_gold");
            saleBonusText.ReplaceNumber100 = string.Empty + package.bonus;
            saleBonusAmount.UnlocalizedTitle = string.Empty + package.bonus;
        }
        
        saleBonusGroup.SetVisibleAndInteractable(package.bonus > 0, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        saleNameText.UnlocalizedTitle = name;
        saleDescriptionText.LocalizationID = package.desc;
        saleTransformContainer.DestroyChild();
        var prefab = GameObject.Instantiate(package.prefab);
        prefab.transform.SetLayerRecursively(gameObject.layer);
        saleTransformContainer.AttachChild(prefab.transform, TransformUIScale.Large);
        saleActivator.SetActive(true);
        CoAnimator.CallbackAtEndOfFrame(() => {
            saleButton.UnlocalizedTitle = CollusionManager.Instance.GetPurchaseText(package);
        });
        currentPurchaseId = package.id;
    }

    /// <summary>
    /// Handles the display of the sale screen of possibly a new hero, or a package of possibly a few heroes and some coins.
    /// </summary>
    /// <returns><c>true</c>, if sale screen was handled, <c>false</c> otherwise.</returns>
    /// <param name="loops">Loops.</param>
    /// <param name="forceShowSale">If set to <c>true</c> force show sale.</param>
    private bool HandleSaleScreen(int loops, bool forceShowSale)
    {
        //If tutorial is in progress or the purchasing (in app) turned off then there is no sale Screen
        if (TutorialManager.IsTutorialInProgress || !CollusionManager.Instance.AllowPurchases) {
            return false;
        }

        // Without forcing, a sale appears only when the loop total is a multiple of three, for
        // example 3, 6 or 9. A total of 0 also passes.
        if (!forceShowSale && loops % 3 != 0) {
            return false;
        }

        var showedSale = false;

        // Only unpurchased packages take part, each weighted by its ratio.
        var purchasePakages = new WeightedDictionary<PurchasePackage>();
        foreach (var package in SaveManager.Instance.GetPurchasePackages())
        {
            if (!package.purchased)
            {
                purchasePakages.Set(package, package.ratio);
            }
        }
        //Show purchase package firstly
        if (purchasePakages.Count > 0)
        {
            SetupSale(purchasePakages.Random());
            showedSale = true;
        }
        else
        {
            //If all packages are purchased then try to show a hero to be purchased
            var possiblePlayers = ResourcesManager.GetAllPlayers().Where(x => x.availableForPurchase && !SaveManager.Instance.IsHeroUnlocked(x.id) && !SaveManager.Instance.IsSpecialHero(x.id)).ToList();
            if (possiblePlayers.Count > 0)
            {
                SetupSale(possiblePlayers.Random());
                showedSale = true;
            }
        }

        // A shown sale replaces the coins-to-go row.
        if (showedSale) {
            coinsToGoGroup.SetVisibleAndInteractable(false, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        }
        return showedSale;
    }

    /// <summary>
    /// When the row is hidden and turning it on is not allowed, nothing changes. Otherwise the row
    /// shows while the unlock is unaffordable, with the shortfall as its number: a cost of 500 with
    /// 320 coins gives "180".
    /// </summary>
    private void RefreshGoldToGo(bool allowTurningOn)
    {
        if (coinsToGoGroup.alpha == 0f && !allowTurningOn) { return; }

        coinsToGoGroup.SetVisibleAndInteractable(!SaveManager.Instance.CanAffordToUnlockCharacter, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
        coinsToGo.ReplaceNumber100 = string.Empty + (SaveManager.Instance.CostToUnlockNewCharacter - SaveManager.Instance.Coins);
    }

    /// <summary>
    /// Delays every other button by 1.5 s and starts the share button at once. The death share
    /// texture becomes a centred sprite that slides in from 1000 units left over 0.6 s. It then
    /// flies to the share button and shrinks to nothing, while the button pulses to 1.3x and back.
    /// </summary>
    private void HandleShareScreenType() {
        shareImageGroup.SetVisibleAndInteractable(true);

        buttonAnimations.ForEach((x) =>
        {
            x.overrideEnterDelay = x.CalcEnterDelay + 1.5f;
        });
        shareButtonAnimation.overrideEnterDelay =0;

        var texture = CollusionManager.Instance.GetShareTexture(ShareTextureType.Death);
        shareImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
        shareRectTransform.anchoredPosition3D = Vector3.left * 1000;
        CoAnimator.SetCallbackAfter(shareRectTransform.LerpAnchoredPositionTo(Vector3.zero,0.6f,0,Ease.EaseOutQuad,true),()=>{
            shareRectTransform.LerpPositionTo(shareButtonRect.position + Vector3.forward * 1, 0.6f, 0.4f, Ease.EaseInBack);
            shareRectTransform.LerpLocalScaleTo(Vector3.zero,0.4f,0.6f,Ease.EaseInBack);
            CoAnimator.SetCallbackAfter(shareButtonRect.LerpLocalScaleTo(Vector3.one * 1.3f, 0.4f, 0.6f, Ease.EaseInOutQuad), ()=>{
                shareButtonRect.LerpLocalScaleTo(Vector3.one,0.4f,0,Ease.EaseInOutQuad);
            });
        });

    }

    public void OpenLeaderboards()
    {
        CollusionManager.Instance.ShowLeaderboards();
    }

    /// <summary>
    /// Run completion is reported only on animated exits, not instant ones.
    /// </summary>
    protected override void ExitTransition(bool instant)
    {
        base.ExitTransition(instant);
        if (!instant)
        {
            InterfaceManager.Instance.onRunComplete();
        }
    }

    public void RateGameClicked() {
        Yodo1Manager.Instance.RateGame();
        SaveManager.Instance.DidRateTheGame();
    }

    /// <summary>
    /// Subscribes before TryPurchase so the result is not missed. HeroPurchaseResult unsubscribes
    /// on its first call.
    /// </summary>
    public void BuyHeroClicked() {
        GameAnalytics.NewDesignEvent("ButtonClicked:GameOver:Buy" + currentPurchaseId);
        //Calls this dude back after a possible buy
        CollusionManager.Instance.onPurchaseResult += HeroPurchaseResult;
        CollusionManager.Instance.TryPurchase(currentPurchaseId, HeroPurchaseLocation.GameOverHero);
    }

    /// <summary>
    /// A purchaseId that matches a package plays its coin bonus and opens the unlock screen for its
    /// first hero. Any other id is treated as a hero id.
    /// </summary>
    private void HeroPurchaseResult(string purchaseId, bool success) {
        CollusionManager.Instance.onPurchaseResult -= HeroPurchaseResult;
        if (success)
        {
            var purchasePackage = SaveManager.Instance.GetPurchasePackage(purchaseId);
            if (purchasePackage != null)
            {
                if(purchasePackage.bonus > 0){
                    InterfaceManager.Instance.SpawnAnimation(InterfaceSpawnActionType.Frenzy, InterfaceSpawnIconType.Coin, purchasePackage.bonus, saleActivator.transform);
                }
                if(purchasePackage.players.Count > 0){
                    InterfaceManager.Instance.TransitionToCharacterUnlock(purchasePackage.players[0]);
                }
            }
            else
            {
                InterfaceManager.Instance.TransitionToCharacterUnlock(purchaseId);
            }
        }
        else {
            Debug.LogWarning("Oh no! Buying player failed: " + purchaseId);
        }
    }

    public void ShareButtonClicked() {
        InterfaceManager.Instance.OpenShareDeathOverlay();
    }

    /// <summary>
    /// Restores what the share animation moved and scaled, so the next entry starts from default
    /// transforms.
    /// </summary>
    protected override void AfterExitTransitionCompleted()
    {
        base.AfterExitTransitionCompleted();
        shareRectTransform.anchoredPosition3D = Vector3.zero;
        shareRectTransform.localScale = Vector3.one;
        shareButtonRect.localScale = Vector3.one;
    }

    /// <summary>
    /// Escape does nothing during the tutorial; otherwise it starts the next run.
    /// </summary>
    public override void HandleEscape ()
    {
        if (!TutorialManager.IsTutorialInProgress)
        {
            InterfaceManager.Instance.TransitionToScreenType(InterfaceScreenType.StartOfRun);
        }
    }

}
