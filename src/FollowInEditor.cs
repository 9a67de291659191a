/*
 * In edit mode only, copies a target's world position and rotation each frame. It deletes its own
 * GameObject immediately once the target is gone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowInEditor : MonoBehaviour {
    public Transform target;

	// Use this for initialization
	void Start () {
        Follow();
	}
	
	// Update is called once per frame
	void Update () {
        Follow();
	}

    void Follow() {
        if (!Application.isPlaying) {
            if (target == null) {
                DestroyImmediate(gameObject);
                return;
            }
            transform.position = target.position;
            transform.rotation = target.rotation;
        }   
    }
}
