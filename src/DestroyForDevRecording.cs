/*
 * Destroys its GameObject only when something calls Destruct.
 */
using UnityEngine;

public class DestroyForDevRecording : MonoBehaviour {

    public void Destruct() {
        Destroy(gameObject);
    }
}
