/*
 * Shows one debug log entry: Init sets the coloured type label and message and records when the
 * entry was made, then a coroutine from Start rewrites the age label once a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DebugUILog : MonoBehaviour
{

    [SerializeField] private Text logType;
    [SerializeField] private Text logDate;
    [SerializeField] private Text logContent;
    private float logTime;
    private Object reference;
    public void Init(DebugUILogType type, string logText, Object reference)
    {
        Color textColor = Color.white;
        string logtypeText = string.Empty;

        switch (type)
        {
            case DebugUILogType.Error:
                logtypeText = "Error";
                textColor = Color.red;
                break;
            case DebugUILogType.Warning:
                logtypeText = "Warning";
                textColor = Color.yellow;
                break;
            case DebugUILogType.Log:
                logtypeText = "Log";
                textColor = new Color(0.9f, 0.9f, 0.9f);
                break;
        }
        if (reference != null) logtypeText += " - " + reference.name; // add object name if the error has one

        logType.text = logtypeText;
        logType.color = textColor;

        // realtimeSinceStartup ignores the time scale, so the shown age keeps counting while the
        // game is paused.
        this.logTime = Time.realtimeSinceStartup;

        this.logContent.text = logText; // keep it last - makes panel resize, needs rest
    }
    void Start()
    {
        StartCoroutine(UpdateTime());
    }

    private IEnumerator UpdateTime()
    {
        while (true)
        {
            // Skipped while the panel is hidden, so on opening the label can be up to a second
            // stale.
            if (DebugUI.instance.panelActive)
            {
                logDate.text = MitabexHelper.GetHumanReadableTimeSince(logTime);
            }
            // Waiting on unscaled seconds keeps the refresh going at a time scale of zero; the
            // loop has no exit and ends only when the coroutine is stopped.
            yield return StartCoroutine(CoroutineUtil.WaitForUnscaledSeconds(1f));
        }
    }
}
