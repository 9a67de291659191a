/*
 * Drives the in-game HUD: canvas groups toggled together, text counters for coins, doors, score,
 * best score and level, and a row of heart icons. Callers push values through write-only
 * properties, and the coins property either shows a value at once or starts a coroutine that
 * counts the display up to it.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI;

public class GameplayInterface : MonoBehaviour {
    [SerializeField] CanvasGroup group;
    [SerializeField] public CanvasGroup heartsGroup;
    [SerializeField] public CanvasGroup keysAndDoorsGroup;
    [SerializeField] public CanvasGroup scoreGroup;
    [SerializeField] public CanvasGroup coinsGroup;
    [SerializeField] public CanvasGroup levelGroup;

    [SerializeField] TextMeshProUGUI coinsText;
    [SerializeField] TextMeshProUGUI doorsText;
    [SerializeField] TextMeshProUGUI keysText;
    [SerializeField] CanvasGroup[] heartGroups;
    [SerializeField] Image[] heartImages;
    [SerializeField] Sprite fullHeart;
    [SerializeField] Sprite emptyHeart;
    [SerializeField] LootyText scoreText;
    [SerializeField] LootyText highscoreText;
    [SerializeField] LootyText levelText;

    /// <summary>
    /// coinsTarget is the latest value set; coinsDisplay is what the text shows, starting at -1 so
    /// the first assignment is written directly.
    /// </summary>
    int coinsTarget;
    int coinsDisplay = -1;
    public int coins {
        set {
            coinsTarget = value;
            // Jumps straight to the target on first use, on any decrease or a rise under 10, while
            // inactive (a coroutine cannot start then) or while the pool is populating.
            if (coinsDisplay < 0 || coinsTarget < coinsDisplay + 10 || !gameObject.activeInHierarchy || ResourcesManager.Instance.populating) {
                coinsDisplay = coinsTarget;
                coinsText.text = "" + coinsDisplay;
            }
            else {
                StartCoroutine(CoinsAddStep());
            }
        }
    }

    public int doors { set { doorsText.text = "" + value; } }
    public int Score { set { scoreText.UnlocalizedTitle = string.Empty + value; } }
    public int BestScore { set { highscoreText.UnlocalizedTitle = string.Empty + value; } }

    public int Level { set { levelText.UnlocalizedTitle = "Lv. " + value; } }

    public void SetVisible(bool visible) {
        // The outer group follows the flag, but the hearts, keys/doors, score and coins groups are
        // always shown and the level group hidden.
        MitabexHelper.SetVisibleAndInteractable(group, visible);
        MitabexHelper.SetVisibleAndInteractable(keysAndDoorsGroup, true);
        MitabexHelper.SetVisibleAndInteractable(heartsGroup, true);
        MitabexHelper.SetVisibleAndInteractable(scoreGroup, true);
        MitabexHelper.SetVisibleAndInteractable(coinsGroup, true);
        MitabexHelper.SetVisibleAndInteractable(levelGroup, false);

        if (Application.isPlaying) {
            Player player = PlayerManager.Instance.CurrentPlayer;
            if (player != null) {
                SetHearts(player.health.hearts, player.health.MaxHearts);
            }
        }
    }

    public void SetOnlyGroupVisible() {
        MitabexHelper.SetVisibleAndInteractable(group, true);
        MitabexHelper.SetVisibleAndInteractable(keysAndDoorsGroup, false);
        MitabexHelper.SetVisibleAndInteractable(heartsGroup, false);
        MitabexHelper.SetVisibleAndInteractable(scoreGroup, false);
        MitabexHelper.SetVisibleAndInteractable(coinsGroup, false);
        MitabexHelper.SetVisibleAndInteractable(levelGroup, false);
    }

    public void SetHearts(int full, int total) {
        // Slots below total stay visible, the rest drop out of layout; for full 2, total 3, slots
        // 0–1 show full hearts, slot 2 an empty one.
        for (int i = 0; i < heartImages.Length; i++) {
            MitabexHelper.SetVisibleAndInteractable(heartGroups[i], i < total, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
            if (i < full)
                heartImages[i].sprite = fullHeart;
            else
                heartImages[i].sprite = emptyHeart;
        }
    }

    IEnumerator CoinsAddStep() {
        yield return new WaitForSeconds(0.3f);
        while (coinsDisplay < coinsTarget) {
            // Adds an eighth of the remaining gap, at least 2: a gap of 40 adds 5, a gap of 10
            // adds 2; a final overshoot is clamped.
            int step = Mathf.Max((coinsTarget - coinsDisplay) / 8, 2);
            coinsDisplay += step;
            if (coinsDisplay > coinsTarget)
                coinsDisplay = coinsTarget;
            coinsText.text = "" + coinsDisplay;
            yield return null;
        }
    }
}
