using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shade behind the screens. Each screen names the underlay it wants, and the shade fades to
/// that colour as the screen enters.
/// </summary>
[RequireComponent(typeof(Image))]
public class InterfaceUnderlay : MonoBehaviour
{
	[SerializeField]
	private Color lightUnderlay = new Color(0f, 0f, 0f, 0.4f);
	[SerializeField]
	private Color darkUnderlay = new Color(0f, 0f, 0f, 0.7f);
	[SerializeField]
	private Color opaqueUnderlay = Color.black;
	[SerializeField]
	private float duration = 0.3f;

	private Image image;

	private void Awake()
	{
		image = GetComponent<Image>();
	}

	public void TransitionTo(InterfaceUnderlayType type)
	{
		Color color;
		switch (type)
		{
			case InterfaceUnderlayType.LightUnderlay:
				color = lightUnderlay;
				break;
			case InterfaceUnderlayType.DarkUnderlay:
				color = darkUnderlay;
				break;
			case InterfaceUnderlayType.OpaqueUnderlay:
				color = opaqueUnderlay;
				break;
			default:
				color = Color.clear;
				break;
		}

		CoAnimatorHelper.LerpColorTo(image, color, duration, 0, Ease.EaseInOutCubic, true);
	}
}
