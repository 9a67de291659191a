/*
 * Runs a resume countdown. Entering freezes game time and at once starts the countdown through
 * Resume. Update counts it down in real time and shows the seconds left, then switches to Gameplay
 * at zero. Exit sets timeScale back to 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseInterfaceScreen : InterfaceScreen
{
    [SerializeField]
    private LootyButton playerButton;

    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private LootyButton endRunButton;

    public int countdown = 3;

    [ReadOnly]
    public float countdownDuration;

    [ReadOnly]
    public bool countdownStarted;

    public override void Enter()
    {
        base.Enter();
        
        InterfaceManager.Instance.PlayerCanMove = false;
        Time.timeScale = 0;

        countdownDuration = countdown;

        playerButton.disabledAndHidden = false;
        text.enabled = false;
        countdownStarted = false;
        endRunButton.disabledAndHidden = false;
        
        // Resume immediately reverses the setup above: movement is re-enabled, both buttons are
        // hidden and the countdown text is shown and started.
        Resume();
    }

    public override void Exit(bool instant)
    {
        base.Exit(instant);
        
        Time.timeScale = 1;
    }

    private void Update()
    {
        if (Active && countdownStarted)
        {
            // Unscaled time is needed because timeScale is 0 here, so scaled delta time would
            // never run the countdown down. For example, starting from 3, after 0.8 s the text
            // shows RoundToInt(2.2) = 2.
            countdownDuration -= Time.unscaledDeltaTime;
            
            if (countdownDuration <= 0)
            {
                InterfaceManager.Instance.TransitionToScreenType(InterfaceScreenType.Gameplay);
            }
            else
            {
                text.text = string.Empty + Mathf.RoundToInt(countdownDuration);
            }
        }
    }

    public void Resume()
    {
        InterfaceManager.Instance.PlayerCanMove = true;
        playerButton.disabledAndHidden = true;
        text.enabled = true;
        countdownStarted = true;
        endRunButton.disabledAndHidden = true;
    }

    /// <summary>
    /// Escape is ignored while this screen is open.
    /// </summary>
    public override void HandleEscape()
    {
        
    }
}
