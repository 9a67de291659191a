/*
 * Destroys its own GameObject on Awake whenever isYodo1Feature is false.
 */
using UnityEngine;

public class DestoryWithYodo1Check : MonoBehaviour {
    public bool isYodo1Feature = true;

	// Use this for initialization
	void Awake () {
        if (!isYodo1Feature)
            Destroy(gameObject);
	}
}
