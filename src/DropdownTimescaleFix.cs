/*
 * Adds an EventTrigger at Awake that, on Select, destroys the child named Dropdown List when
 * Time.timeScale is 0, removing an opened dropdown list while paused.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class DropdownTimescaleFix : MonoBehaviour 
{
	void Awake()
	{
		EventTrigger trigger = this.gameObject.AddComponent<EventTrigger>();

        var eventTriggerEvent = new EventTrigger.TriggerEvent();
        eventTriggerEvent.AddListener((eventData) => Fix(eventData));
        var entry = new EventTrigger.Entry
        {
            callback = eventTriggerEvent,
            eventID = EventTriggerType.Select
        };

        // The triggers list is created if it is null, so that Add can be called on it.
        if (trigger.triggers == null)
        {
            trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
        }

        trigger.triggers.Add(entry);
	}

	public void Fix(BaseEventData eventData)
	{
		if (Time.timeScale == 0)
		{
			Transform obj = this.transform.Find("Dropdown List");
			if (obj)
			{
				Destroy(obj.gameObject);
			}
		}
	}
}
