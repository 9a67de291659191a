/*
 * Runs a mailbox that offers an interstitial ad once it has been activated from the pool often
 * enough. Each activation records an _OpenMailBox event, and the box lights up when that stat is
 * above 2. Opening the box sets the stat back to 0 and shows a yes/no dialog whose confirm plays
 * the ad. It is active only when the Interstitial_All online parameter is on, which is off by
 * default.
 */
using UnityEngine;

[RequireComponent(typeof(InteractableMovementBlocker))]
public class MailBox : MonoBehaviour, IPoolableComponent
{

    private Animator animator;

    private InteractableMovementBlocker blocker;

    private bool available;

    #region Init

    private void Awake()
    {
        blocker = GetComponent<InteractableMovementBlocker>();
        blocker.OnInteracted += OnInteracted;

        animator = GetComponent<Animator>();
    }

    #endregion

    #region Functions

    private void OnInteracted()
    {
        if (available)
        {
            available = false;
            animator.SetBool("available", false);
            //interstitial
            Singleton<SaveManager>.Instance.Stats.SetStatAmount(QuestEventType._OpenMailBox,null,0);
            // Confirm shows the interstitial and hides the dialog. The null callback and the two
            // localized strings supply the other handler and the button labels.
            Singleton<InterfaceManager>.Instance.ShowConfirmDialog(Singleton<InterfaceManager>.Instance.GetLocalizedString("pop_up_text"), () =>
            {
                Yodo1Manager.Instance.ShowInterstitialAd();
                Singleton<InterfaceManager>.Instance.HideDialog();
            },
            null,
            Singleton<InterfaceManager>.Instance.GetLocalizedString("pop_up_yes_button"),
            Singleton<InterfaceManager>.Instance.GetLocalizedString("pop_up_no_button"));


        }
    }

    #endregion

    #region IPoolableComponent implementation

    public void BecomePoolableAndDisable()
    {
       
    }

    public void BecomeActiveFromPool()
    {
        // When the parameter is off, the box is hidden and stops blocking movement, and no
        // activation is recorded.
        bool enabled = Yodo1Manager.Instance.GetOnlineParam("Interstitial_All", false);
        if (!enabled)
        {
            gameObject.SetActive(false);
            blocker.blockMovement = false;
            return;
        }

        available = false;
        animator.SetBool("available", false);
        Singleton<SaveManager>.Instance.Stats.HandleQuestEvent(new QuestEvent(QuestEventType._OpenMailBox));
        int activations = Singleton<SaveManager>.Instance.Stats.GetStatAmount(QuestEventType._OpenMailBox);

        // This uses the stat after this activation's event is recorded. The flag is set at the end
        // of the frame so it follows the animator reset above.
        if (activations > 2)
        {
            CoAnimator.CallbackAtEndOfFrame(() =>
            {
                available = true;
                animator.SetBool("available", true);
            });
        }



    }

    #endregion
}
