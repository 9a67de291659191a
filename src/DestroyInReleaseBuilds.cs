using UnityEngine;

/// <summary>
/// Removed on Start in app store builds.
/// </summary>
public class DestroyInReleaseBuilds : MonoBehaviour {

    // Use this for initialization
    void Start () {
	    if (LootyEnvironment.isAppStoreBuild)
            Destroy(gameObject);
	}

}
