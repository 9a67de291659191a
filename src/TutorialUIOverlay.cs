using UnityEngine;

/// <summary>
/// The tutorial's hint over the gameplay: a TutorialUITrigger launches it with its text and closes
/// it again. It only shows; it never takes the touches the hero is moved with.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class TutorialUIOverlay : MonoBehaviour
{
	public static TutorialUIOverlay Instance { get; private set; }

	[SerializeField]
	private LootyText text;
	[SerializeField]
	private float fadeDuration = 0.3f;

	private CanvasGroup group;

	public bool Launched { get; private set; }

	private void Awake()
	{
		Instance = this;
		group = GetComponent<CanvasGroup>();
		group.SetVisibleAndInteractable(false);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Launch()
	{
		Launched = true;
		CoAnimatorHelper.LerpAlphaTo(group, 1, fadeDuration, 0, Ease.EaseInOutCubic, true);
	}

	public void SetLocalizationID(string localizationID)
	{
		text.LocalizationID = localizationID;
	}

	public void Close()
	{
		Launched = false;
		CoAnimatorHelper.LerpAlphaTo(group, 0, fadeDuration, 0, Ease.EaseInOutCubic, true);
	}
}
