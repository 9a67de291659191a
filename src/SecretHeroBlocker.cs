using UnityEngine;

/// <summary> Keeps tabs on the blocker that the Secret Hero must destroy to get the most powerful items. </summary>
public class SecretHeroBlocker : MonoBehaviour {

	/// <summary>
	/// Assigned in the inspector.
	/// </summary>
	public GridObject blocker;
}
