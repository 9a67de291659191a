/*
 * Mirrors Unity log messages into a list of UI rows while the component is enabled. HandleLog
 * records every message except Layout Rebuilder ones and passes it to AddEntry. AddEntry filters
 * by the LogMessage, LogWarning and LogError switches, colours warnings and errors with rich-text
 * tags and puts a new TextPrefab row at the top. Rows beyond maxLogs are destroyed, oldest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugUIConsole : MonoBehaviour
{
	struct LogEntry
	{
		public string message;
		public string stackTrace;
		public LogType type;
	}

	private Queue<LogEntry> logs = new Queue<LogEntry>();
    private Queue<RectTransform> entries = new Queue<RectTransform>();
    
    public int maxLogs = 100;
    public Text Text;
    public RectTransform TextPrefab;

	public bool LogMessage = true;
	public bool LogWarning = true;
	public bool LogError = true;
	/// <summary>
	/// Rich-text opening tags by log type; types with no entry, such as Log and Assert, stay
	/// uncoloured.
	/// </summary>
	private static readonly Dictionary<LogType, string> logTypeColors = new Dictionary<LogType, string>()
	{
		{ LogType.Error, "<color=red>" },
		{ LogType.Exception, "<color=red>" },
		{ LogType.Warning, "<color=yellow>" },
	};

	void OnEnable()
	{
		Application.logMessageReceived += HandleLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;
	}

	// Use this for initialization
	void Start ()
	{

	}

	void HandleLog(string message, string stackTrace, LogType type)
	{
		if (message.Contains("Layout Rebuilder"))
		{
			return;
		}
		
		
        LogEntry log = new LogEntry();
        log.message = message;
        log.stackTrace = stackTrace;
        log.type = type;
        
		// The logs queue keeps every message, including ones AddEntry filters out.
		logs.Enqueue(log);

		// Logged with this handler off, so the count does not come back into HandleLog.
		Application.logMessageReceived -= HandleLog;
		Debug.Log(logs.Count);
		Application.logMessageReceived += HandleLog;
		
        AddEntry(log);
	}

	
	void UpdateEntries()
	{
	}

    public void ClearEntries()
    {
        while (entries.Count > 0)
        {
            RectTransform deadEntry = entries.Dequeue();
            Destroy(deadEntry.gameObject);
        }
    }
    
    private void AddEntry(LogEntry log)
    {
        if (!LogMessage)
        {
            // Assert is grouped with plain Log under the LogMessage switch.
            if (log.type == LogType.Log || log.type == LogType.Assert)
            {
                return;
            }
        }
        
        if (!LogWarning && log.type == LogType.Warning)
        {
            return;
        }
        
        if (!LogError)
        {
            if (log.type == LogType.Error || log.type == LogType.Exception)
            {
                return;
            }
        }

        string logTypeColor;

        var text = log.message;

        // If there's a log color, format it
        if (logTypeColors.TryGetValue(log.type, out logTypeColor))
        {
            text = logTypeColor + text + "</color>";
        }

        // Add the log message
        RectTransform entry = Instantiate(TextPrefab);
        entry.gameObject.SetActive(true);
        entry.SetParent(transform, false);
        // Making it the first sibling puts the newest entry at the top of the parent's layout.
        entry.SetAsFirstSibling();
        entries.Enqueue(entry);

        var textComponents = entry.GetComponentsInChildren<Text>();

        // The prefab needs at least two Text components in its hierarchy: the first gets the
        // message, the second the stack trace.
        textComponents[0].text = text;
        textComponents[1].text = log.stackTrace;

        // entries is in insertion order, so dequeuing removes the oldest rows; with maxLogs at
        // 100, the 101st entry destroys the first.
        while (entries.Count > maxLogs)
        {
            Destroy(entries.Dequeue().gameObject);
        }
    }
}
