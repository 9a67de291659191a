/*
 * Shows either the healthy or the hurt heart visuals by toggling renderer visibility under two
 * containers, always opposite each other.
 */
using UnityEngine;

[RequireComponent (typeof (Animator))]
public class HeartUI : MonoBehaviour {
	[SerializeField] private Transform healthyContainer;
	[SerializeField] private Transform hurtContainer;
    
    public void SetHealthy(bool healthy) {
		MitabexHelper.SetRendersVisible(healthyContainer, healthy);
		MitabexHelper.SetRendersVisible(hurtContainer, ! healthy);
	}
}
