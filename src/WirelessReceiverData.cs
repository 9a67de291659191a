/*
 * Holds a wireless receiver's signal ID and activation limit in serializable form. ApplyValues
 * copies both onto a spawned object's WirelessSignalReceiver, and does nothing if the object or
 * the component is missing.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class WirelessReceiverData {
    public string signalID;
    public int maxActivateCount;

    public WirelessReceiverData(string signalID, int maxActivateCount) {
        this.signalID = signalID;
        this.maxActivateCount = maxActivateCount;
    }

    public void ApplyValues(GridObject go) {
        if (go == null) {
            return;
        }

        WirelessSignalReceiver receiver = go.GetComponent<WirelessSignalReceiver>();
        if (receiver == null) {
            return;
        }

        receiver.signalID = signalID;
        receiver.maxActivateCount = maxActivateCount;
    }

}
