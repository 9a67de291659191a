using UnityEngine;

/// <summary>
/// Virtual hooks only; this class removes nothing by itself.
/// </summary>
public class DestroyInProductionBuild : MonoBehaviour {

    // Use this for initialization
    protected virtual void Start () {
	
	}
	
	// Update is called once per frame
	protected virtual void Update () {
	
	}
}
