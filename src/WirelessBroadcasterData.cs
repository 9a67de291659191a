/*
 * Holds a wireless broadcaster's signal ID, quest event and position flag in serializable form,
 * and copies them onto the WirelessSignalBroadcaster of a spawned grid object. ApplyValues does
 * nothing when the object is null or has no such component.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class WirelessBroadcasterData {
    public string signalID;
    public QuestEventType listenToQuestEvent;
    public bool requiresPositionToBeHere;

    public WirelessBroadcasterData(string signalID, QuestEventType listenToQuestEvent, bool requiresPositionToBeHere) {
        this.signalID = signalID;
        this.listenToQuestEvent = listenToQuestEvent;
        this.requiresPositionToBeHere = requiresPositionToBeHere;
    }

    public void ApplyValues(GridObject go) {
        if (go == null) {
            return;
        }

        WirelessSignalBroadcaster broadcaster = go.GetComponent<WirelessSignalBroadcaster>();
        if (broadcaster == null) {
            return;
        }

        // All three fields are overwritten together, so a partial override is not possible.
        broadcaster.signalID = signalID;
        broadcaster.listenToQuestEvent = listenToQuestEvent;
        broadcaster.requiresPositionToBeHere = requiresPositionToBeHere;
    }

}
