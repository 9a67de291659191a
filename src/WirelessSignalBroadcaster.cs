/*
 * Turns a matching quest event into a wireless signal broadcast through the object's room. The
 * event can be required to come from a grid object on this object's own tile. Receivers in the
 * room respond when their signalID matches.
 */
using UnityEngine;

[RequireComponent(typeof(GridObject))]
public class WirelessSignalBroadcaster : MonoBehaviour
{
	private GridObject gridObject;

	[Tooltip("This will broadcast to all WirelessReceivers with this ID")]
	public string signalID = "New Signal";

	public QuestEventType listenToQuestEvent;

	public bool requiresPositionToBeHere = true;

	private void Awake()
	{
		gridObject = GetComponent<GridObject>();
		if (gridObject == null)
		{
			UnityEngine.Debug.LogError(this + " is missing GridObject!");
		}
	}

	public void HandleQuestEvent(QuestEvent qe)
	{
		if (qe.type != listenToQuestEvent)
		{
			return;
		}
		// This local shadows the field, so this.gridObject below is the broadcaster's own object.
		GridObject gridObject = qe.gridObject;
		if (requiresPositionToBeHere)
		{
			// Without a grid object on the event, the position cannot be checked, and a warning
			// replaces the broadcast.
			if (gridObject == null)
			{
				UnityEngine.Debug.LogWarning("Could not verify gridobject position for quest " + qe.type + " because gridobject was null!");
			}
			else if (gridObject.gridPos == this.gridObject.gridPos)
			{
				ActivateSignal();
			}
		}
		else
		{
			ActivateSignal();
		}
	}

	public void ActivateSignal()
	{
		if (gridObject == null || gridObject.room == null)
		{
			UnityEngine.Debug.LogError(this + " (activate) is missing GridObject (" + gridObject + ") or its room was null!");
		}
		else
		{
			gridObject.room.BroadcastSignal(signalID, active: true);
		}
	}
}
