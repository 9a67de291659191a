using UnityEngine;

/// <summary>
/// Empty component.
/// </summary>
public class Particle : MonoBehaviour
{
	private void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}
}
