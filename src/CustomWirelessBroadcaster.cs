/*
 * Holds a wireless broadcaster's settings on an object. LoadData and GetData copy the same three
 * fields to and from WirelessBroadcasterData, so one call undoes the other.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CustomWirelessBroadcaster : MonoBehaviour
{
    [SerializeField]
    QuestEventType listenToQuestEvent;

    [SerializeField]
    string signalID = "New Signal";

    [SerializeField]
    bool requiresPositionToBeHere = true;

    public void LoadData(WirelessBroadcasterData data)
    {
        signalID = data.signalID;
        listenToQuestEvent = data.listenToQuestEvent;
        requiresPositionToBeHere = data.requiresPositionToBeHere;
    }

    public WirelessBroadcasterData GetData()
    {
        return new WirelessBroadcasterData(
            signalID,
            listenToQuestEvent,
            requiresPositionToBeHere
        );
    }
}
