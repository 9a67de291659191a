using UnityEngine;

/// <summary>
/// Hides its part of a screen while the tutorial is in progress. Its screen calls Enter each time
/// it enters, so the part shows again once the tutorial is finished. It hides through its
/// CanvasGroup and stays active, or the screen would no longer find it.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class HideDuringTutorial : MonoBehaviour
{
	public void Enter()
	{
		GetComponent<CanvasGroup>().SetVisibleAndInteractable(!TutorialManager.IsTutorialInProgress, MitabexHelper.LayoutElementAction.IgnoreLayoutOnInvisible);
	}
}
