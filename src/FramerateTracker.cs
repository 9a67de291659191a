/*
 * Counts frames and, every refreshIntervals unscaled seconds, writes the average frame rate into a
 * label coloured from red to green. In production builds the label starts hidden when
 * hideByDefault is set, and outside app store builds it can be toggled.
 */
using TMPro;
using UnityEngine;

public class FramerateTracker : MonoBehaviour
{
    public TextMeshProUGUI textToUpdate;

    public float refreshIntervals = 0.5f;

    private int frames;
    private float refreshCooldown;

    public bool hideByDefault = true;

    void Start()
    {
        textToUpdate = textToUpdate ?? GetComponent<TextMeshProUGUI>();
        if (hideByDefault && LootyEnvironment.isProductionBuild)
            textToUpdate.enabled = false;
    }

    void Update()
    {
        if (LootyEnvironment.isProductionBuild && !LootyEnvironment.isAppStoreBuild)
        {
            // Toggles on the G key, or when any of the first three touches begins while three or
            // more fingers are down.
            if (Input.GetKeyDown(KeyCode.G)
                || (Input.touchCount >= 3
                    && (Input.touches[0].phase == TouchPhase.Began
                        || Input.touches[1].phase == TouchPhase.Began
                        || Input.touches[2].phase == TouchPhase.Began)))
                    textToUpdate.enabled = !textToUpdate.enabled;
        }
        frames++;
        if (refreshCooldown <= 0)
        {
            // The cooldown is zero or below here, so the divisor is the real elapsed time: 31
            // frames over 0.5 - (-0.02) = 0.52 s gives 60 fps. On the first frame the cooldown is
            // 0, so one frame over 0.5 s shows 2 fps.
            int fps = Mathf.RoundToInt(frames / (refreshIntervals - refreshCooldown));
            textToUpdate.text = fps + " fps";

            if (fps <= 15)
            {
                textToUpdate.color = Color.red;
            }
            else if (fps <= 30)
            {
                textToUpdate.color = new Color(1, 0.5f, 0);
            }
            else if (fps <= 50)
            {
                textToUpdate.color = Color.yellow;
            }
            else
            {
                textToUpdate.color = Color.green;
            }

            refreshCooldown = refreshIntervals;
            frames = 0;
        }
        refreshCooldown -= Time.unscaledDeltaTime;
    }
}
