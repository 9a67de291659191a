using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers to share the snapshot of the hero's death or of the hero just unlocked. Its share buttons
/// call InterfaceManager's ShareSnapshotOfHeroDeath or ShareSnapshotOfUnlockedHero; the group of the
/// kind not shown is hidden.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class ShareOverlay : MonoBehaviour
{
	[SerializeField]
	private Image snapshotImage;
	[SerializeField]
	private CanvasGroup deathGroup;
	[SerializeField]
	private CanvasGroup newHeroGroup;
	[SerializeField]
	private float fadeDuration = 0.3f;

	private CanvasGroup group;

	public bool IsActive { get; private set; }

	private void Awake()
	{
		group = GetComponent<CanvasGroup>();
		group.SetVisibleAndInteractable(false);
	}

	/// <summary>
	/// True shares the death snapshot, false the unlocked hero's.
	/// </summary>
	public void Enter(bool death)
	{
		IsActive = true;

		// The snapshot is null until one of that kind has been taken.
		Texture2D texture = Singleton<CollusionManager>.Instance.GetShareTexture(death ? ShareTextureType.Death : ShareTextureType.Unlock);
		if (texture != null)
		{
			snapshotImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
		}

		deathGroup.SetVisibleAndInteractable(death);
		newHeroGroup.SetVisibleAndInteractable(!death);

		group.SetVisibleAndInteractable(true);
		group.alpha = 0;
		CoAnimatorHelper.LerpAlphaTo(group, 1, fadeDuration, 0, Ease.EaseInOutCubic, true);
	}

	public void Exit()
	{
		IsActive = false;
		group.SetVisibleAndInteractable(false);
	}
}
