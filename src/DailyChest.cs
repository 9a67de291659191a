/*
 * Runs a chest that becomes openable when a persisted countdown expires and then hands out a hero
 * or coins. The saved next-open time in SaveManager.DailyChestTimer is shared by UpdateTimer,
 * Reset and the pool hooks. BecomeActiveFromPool starts the Countdown, whose timeout calls
 * OnAvailable. An interaction then starts a reward coroutine that ends in Reset, which sets a new
 * time and restarts the countdown. The field count caches how many times the chest has been
 * opened, and it chooses both the reward and the delay.
 */
using UnityEngine;

[RequireComponent(typeof(InteractableMovementBlocker))]
public class DailyChest : MonoBehaviour, IPoolableComponent
{
    #region Unity Inspector fields

    [SerializeField]
    private Countdown counterPrefab = null;

    [SerializeField]
    private VFXObject vfxToSpawn = null;

    #endregion

    #region Fields

    /// <summary>
    /// Created once from counterPrefab on first activation and reused across pool cycles.
    /// </summary>
    private Countdown counter;

    private Animator animator;

    private InteractableMovementBlocker blocker;

    /// <summary>
    /// Set only in OnAvailable's deferred callback; cleared on open, Reset and activation, so
    /// interactions before the countdown ends do nothing unless the QuickGift cheat is on.
    /// </summary>
    private bool available;

    private int count;

    /// <summary>
    /// Kept in a field because CheckDouble runs later from a callback and offers to pay this same
    /// amount again.
    /// </summary>
    private int rewardCoins;

    #endregion

    #region Init

    private void Awake()
    {
        blocker = GetComponent<InteractableMovementBlocker>();
        blocker.OnInteracted += OnInteracted;

        animator = GetComponent<Animator>();
    }

    #endregion

    #region Functions

    /// <summary>
    /// Writes the next-open time from the open count, so the delay grows with use: 0 opens means
    /// now, then 3 min, 6 min, 30 min, 1 h, and 6 h for 5 or more. It also refreshes the count
    /// field.
    /// </summary>
    private void UpdateTimer()
    {
        System.DateTime nowTime = UnbiasedTime.Instance.Now();

        count = Singleton<SaveManager>.Instance.Stats.GetStatAmount(QuestEventType._OpenDailyChest);
        switch (count)
        {
            case 0:
                Singleton<SaveManager>.Instance.DailyChestTimer = nowTime;
                break;
            case 1:
                Singleton<SaveManager>.Instance.DailyChestTimer = nowTime.AddMinutes(3);
                break;
            case 2:
                Singleton<SaveManager>.Instance.DailyChestTimer = nowTime.AddMinutes(6);
                break;
            case 3:
                Singleton<SaveManager>.Instance.DailyChestTimer = nowTime.AddMinutes(30);
                break;
            case 4:
                Singleton<SaveManager>.Instance.DailyChestTimer = nowTime.AddHours(1);
                break;
            default:
                Singleton<SaveManager>.Instance.DailyChestTimer = nowTime.AddHours(6);
                break;
        }
        // The cheat overrides any delay chosen above, so the next open is 5 seconds away whatever
        // the count.
        if (CheatsManager.GetSwitch(CheatSwitchType.QuickGift))
        {
            Singleton<SaveManager>.Instance.DailyChestTimer = nowTime.AddSeconds(5);
        }

    }

    private void OnInteracted()
    {
        if (available)
        {
            available = false;
            animator.SetBool("available", false);

            // The reward is chosen after a 0.5 s delay. StartCoroutine runs each coroutine up to
            // its first yield, so the hero unlock and the moreGold flag use count before
            // UpdateTimer rereads it.
            CoAnimator.Callback(() =>
            {
                // Hero when the cheat is on, on the very first open, or, after more than 2 opens,
                // when Random.Range(0, 100) returns 0 or 1, which is a 2 in 100 chance.
                if (CheatsManager.GetSwitch(CheatSwitchType.GiftHero) || (count == 0) || (Random.Range(0, 100) <= 1 && count > 2))
                {
                    StartCoroutine(HandleRewardHero());
                }
                else
                {
                    // The first three opens (count 1 or 2 here, since 0 gives a hero) get the
                    // larger coin range.
                    StartCoroutine(HandleRewardGold(count <= 2));
                }

                UpdateTimer();
                Singleton<SaveManager>.Instance.DailyChestOpen();
            }, 0.5f);

        }
        else if (CheatsManager.GetSwitch(CheatSwitchType.QuickGift))
        {
            System.DateTime nowTime = UnbiasedTime.Instance.Now();
            // With the cheat on, interacting with a closed chest pulls a timer that is more than 5
            // seconds away down to 5 seconds from now.
            if (Singleton<SaveManager>.Instance.DailyChestTimer != null)
            {
                if ((Singleton<SaveManager>.Instance.DailyChestTimer.Value.Subtract(nowTime)).TotalSeconds > 5)
                {
                    Singleton<SaveManager>.Instance.DailyChestTimer = nowTime.AddSeconds(5);
                }
            }

        }
    }

    /// <summary>
    /// Ends every reward. It sets a new open time and restarts the countdown. UpdateTimer reads the
    /// stat again here, so this delay replaces the one set when the chest was opened.
    /// </summary>
    private void Reset()
    {
        if (vfxToSpawn != null)
        {
            var vfx = ResourcesManager.InstantiatePoolable<VFXObject>(vfxToSpawn);
            vfx.transform.position = blocker.gameObject.transform.position;

        }

        UpdateTimer();
        counter.StartCountdown(Singleton<SaveManager>.Instance.DailyChestTimer.Value);
        MitabexHelper.SetTriggerIfExists(animator, "reset");
        available = false;
        animator.SetBool("available", false);

        Singleton<InterfaceManager>.Instance.ScheduleQuestNotifications();
    }

    private System.Collections.IEnumerator HandleRewardHero()
    {
        // On the first open this unlocks the tutorial knight; otherwise a random character.
        // CannotAfford is only logged, and Reset still follows after 5 s.
        var result = count == 0 ? Singleton<SaveManager>.Instance.UnlockSpecificCharacter(Singleton<TutorialManager>.Instance.KnightId) : Singleton<SaveManager>.Instance.UnlockNewRandomCharacter(false);
        if (result.type == PlayerUnlockResultType.CannotAfford)
        {
            Debug.LogError("Unlock error!");
        }
        else
        {
            bool unlockedHeroIsNew = result.type == PlayerUnlockResultType.NewCharacterUnlocked;
            Singleton<InterfaceManager>.Instance.FlashWhite();
            Singleton<InterfaceManager>.Instance.TransitionToCharacterUnlock(result.player.id, unlockedHeroIsNew, true);
        }
        yield return new WaitForSeconds(5f);
        Reset();
    }

    /// <summary>
    /// Pays the coins at once through AddCoins. It then spawns pickups in steps of 20 as a visual
    /// count-up, and after a 3 s wait it calls Reset.
    /// </summary>
    private System.Collections.IEnumerator HandleRewardGold(bool moreGold)
    {
        rewardCoins = 0;

        if (moreGold)
        {
            rewardCoins = 500 + Random.Range(0, 3) * 20;
        }
        else{
            // Range(1, 100) yields 1 to 99. 1–80 gives 240–280, 81–95 gives 320–440 and 96–99
            // gives 480–540, each in steps of 20. The moreGold branch gives 500–540.
            int nRandom = Random.Range(1, 100);
            if (nRandom <= 80)
            {
                rewardCoins = 240 + Random.Range(0, 3) * 20;
            }
            else if (nRandom >80 && nRandom <= 95)
            {
                rewardCoins = 320 + Random.Range(0, 7) * 20;
            }
            else if (nRandom > 95 && nRandom <= 100)
            {
                rewardCoins = 480 + Random.Range(0, 4) * 20;
            }

        }
        Debug.Log("coins " + rewardCoins);

        Singleton<SaveManager>.Instance.AddCoins(rewardCoins, CoinSourceReason.Activity, "chest");

        // This local shadows the field count and counts down the coins still to spawn.
        int count = rewardCoins;
        float period = 0.1f;
        int delta = 20;
        float popDelay = 0.5f;

        // The double-gold offer is shown only when an ad is ready; otherwise it goes straight to
        // the notification check. Either runs 0.5 s after the coins begin.
        if (Singleton<CollusionManager>.Instance.IsAdReady)
        {
            CoAnimator.Callback(CheckDouble, popDelay);
        }
        else
        {
            CoAnimator.Callback(CheckNotification, popDelay);
        }
        

        while (count > 0)
        {
            var coin = Singleton<LevelDirector>.Instance.AddTreasureFromGridObject(blocker.gridObject).GetComponent<Pickup>();

            // Every amount above is a multiple of 20, so each pickup is worth 20. For example, 260
            // gives 13 pickups, 0.1 s apart. The else branch only covers a smaller remainder.
            if (count > delta)
            {
                coin.value = delta;
            }
            else
            {
                coin.value = count;
            }

            count -= coin.value;
            coin.PickedUpBy(null);
            Singleton<InterfaceSoundsList>.Instance.getACoin.Play();

            // No wait follows the last pickup, so the 3 s pause before Reset starts right away.
            if (count > 0)
            {
                yield return new WaitForSeconds(period);
            }
        }

        yield return new WaitForSeconds(3f);
        Reset();
    }

    /// <summary>
    /// Skipped unless the gameplay screen is showing. On success, rewardCoins is granted again as
    /// ad income and the notification check runs 2 s later. A failed ad shows a notice first, and
    /// the last callback logs a cancel before the same check.
    /// </summary>
    private void CheckDouble()
    {
        if(Singleton<InterfaceManager>.Instance.CurrentScreen.type != InterfaceScreenType.Gameplay)
        {
            return;
        }

        Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventAdConfirm, "chest");

        string text = string.Format(Singleton<InterfaceManager>.Instance.GetLocalizedString("gift_double_gold"), rewardCoins);
        Singleton<InterfaceManager>.Instance.ShowConfirmDialog(text, () =>
        {
            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventAdClick, "chest");
            Singleton<CollusionManager>.Instance.ShowAd(success =>
            {
                Singleton<InterfaceManager>.Instance.HideDialog();

                if(success)
                {
                    Singleton<SaveManager>.Instance.AddCoins(rewardCoins, CoinSourceReason.Ad, "chest");
                    Singleton<InterfaceManager>.Instance.SpawnAnimation(InterfaceSpawnActionType.Frenzy, InterfaceSpawnIconType.Coin, rewardCoins);
                    CoAnimator.Callback(CheckNotification, 2f);
                }
                else
                {
                    Singleton<InterfaceManager>.Instance.ShowNoticeDialog(Singleton<InterfaceManager>.Instance.GetLocalizedString("video_unavailable_text"), () =>
                    {
                        Singleton<InterfaceManager>.Instance.HideDialog();
                        CoAnimator.Callback(CheckNotification, 1f);

                    });
                    
                }
                Yodo1Manager.Instance.AnalyticsEvent(success? AnalyticsType.EventAdFinish : AnalyticsType.EventAdFailed, "chest");
            });
        },
        null,
        null,
        null,
        () =>
        {
            Yodo1Manager.Instance.AnalyticsEvent(AnalyticsType.EventAdCancel, "chest");
            Singleton<InterfaceManager>.Instance.HideDialog();
            CoAnimator.Callback(CheckNotification, 2);
        });
    }

    /// <summary>
    /// The first time notifications are supported, DisabledNotifications is set to true before the
    /// dialog opens, so only the confirm path turns them on and schedules them.
    /// </summary>
    private void CheckNotification()
    {
        
        if (Singleton<InterfaceManager>.Instance.CurrentScreen.type != InterfaceScreenType.Gameplay)
        {
            return;
        }

        if (Singleton<CollusionManager>.Instance.NotificationSupport)
        {
            if (!Singleton<SaveManager>.Instance.AskedForNotifications )
            {
                Singleton<SaveManager>.Instance.AskedForNotifications = true;
                Singleton<SaveManager>.Instance.DisabledNotifications = true;

                Singleton<InterfaceManager>.Instance.ShowConfirmDialog(Singleton<InterfaceManager>.Instance.GetLocalizedString("gift_notifications_title"), () =>
                {
                    Singleton<SaveManager>.Instance.DisabledNotifications = false;
                    Singleton<InterfaceManager>.Instance.ScheduleQuestNotifications();
                    Singleton<InterfaceManager>.Instance.HideDialog();
                }, Singleton<InterfaceManager>.Instance.GetLocalizedString("gift_notifications_body"));
            }
            //拒绝之后
            else if(Singleton<SaveManager>.Instance.DisabledNotifications)
            {
                StatsSaveDataV2 stats = Singleton<SaveManager>.Instance.Stats;
                stats.HandleQuestEvent(new QuestEvent(QuestEventType._CheckNotification));
                // After a refusal, every check records a _CheckNotification event. Once the stat
                // reaches 3, it is zeroed and AskedForNotifications is cleared, so the next check
                // asks again.
                if (stats.GetStatAmount(QuestEventType._CheckNotification) >= 3)
                {
                    stats.SetStatAmount(QuestEventType._CheckNotification, null, 0);
                    Singleton<SaveManager>.Instance.AskedForNotifications = false;
                }
            }
        }
    }

    /// <summary>
    /// The flag is set at the end of the frame. The animator is updated only if it is initialized,
    /// but available is set either way.
    /// </summary>
    private void OnAvailable()
    {
        CoAnimator.CallbackAtEndOfFrame(() =>
        {
            if (animator.isInitialized)
            {
                animator.SetBool("available", true);
            }
            available = true;
        });
    }

    #endregion

    #region IPoolableComponent implementation

    public void BecomePoolableAndDisable()
    {
        if(counter != null)
        {
            counter.gameObject.SetActive(false);
            // Unsubscribing here balances the += in BecomeActiveFromPool, so repeated pool cycles
            // do not stack OnAvailable handlers.
            counter.OnTimeout -= OnAvailable;
        }
    }

    public void BecomeActiveFromPool()
    {
        // When the online parameter turns the gift off (it is on by default), the chest is hidden
        // and stops blocking movement.
        bool enabled = Yodo1Manager.Instance.GetOnlineParam("GiftEnabled", true);
        if (!enabled)
        {
            gameObject.SetActive(false);
            blocker.blockMovement = false;
            return;
        }

        available = false;
        animator.SetBool("available", false);

        count = Singleton<SaveManager>.Instance.Stats.GetStatAmount(QuestEventType._OpenDailyChest);
        // The stored time is computed only when none exists. A saved pending time is kept, so the
        // countdown continues across sessions.
        if (Singleton<SaveManager>.Instance.DailyChestTimer == null)
        {
            UpdateTimer();
        }

        if (counter == null)
        {
            counter = Instantiate<Countdown>(counterPrefab);
            counter.Init(this.transform);
        }
        counter.gameObject.SetActive(true);
        counter.OnTimeout += OnAvailable;
        counter.StartCountdown(Singleton<SaveManager>.Instance.DailyChestTimer.Value);
    }

    #endregion
}
