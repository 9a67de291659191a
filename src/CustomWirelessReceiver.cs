/*
 * Holds a wireless receiver's signal ID and activation limit, and converts them to and from
 * WirelessReceiverData; ExecuteInEditMode makes it run in the editor too.
 */
using UnityEngine;
using Newtonsoft.Json;

[ExecuteInEditMode]
public class CustomWirelessReceiver : MonoBehaviour
{
    [SerializeField]
    string signalID;

    [SerializeField]
    int maxActivateCount = -1;

    public void LoadData(WirelessReceiverData data)
    {
        signalID = data.signalID;
        maxActivateCount = data.maxActivateCount;
    }

    public WirelessReceiverData GetData()
    {
        return new WirelessReceiverData(
            signalID,
            maxActivateCount
        );
    }
}
