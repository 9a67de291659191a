using UnityEngine;

/// <summary>
/// Shows a 3D model in the interface. The model is held under RotationController's transform,
/// which carries the interface scale and, while the controller is enabled, turns the model to
/// show it off. The model itself keeps a scale of one, so callers can still scale or pulse it.
/// </summary>
public class TransformUIContainer : MonoBehaviour
{
	[Tooltip("Turns the held model; its transform is the one the model is put under.")]
	public Behaviour RotationController;

	/// <summary>
	/// Puts child in this container, centred, turned startRotation degrees about the vertical axis,
	/// on this container's layer and at the interface scale asked for. With rotate the
	/// RotationController turns it from the front; otherwise it stands still.
	/// </summary>
	public void AttachChild(Transform child, TransformUIScale scale, bool rotate = false, float startRotation = 0)
	{
		Transform holder = RotationController.transform;
		holder.localRotation = Quaternion.identity;
		holder.localScale = Vector3.one * GetScale(scale);
		RotationController.enabled = rotate;

		child.AttachTo(holder, true, true, true);
		child.localRotation = Quaternion.Euler(0f, startRotation, 0f);
		child.SetLayerRecursively(gameObject.layer);
	}

	/// <summary>
	/// Destroys the models held now. A model that has already been taken elsewhere, e.g. back to
	/// the pool, is left alone.
	/// </summary>
	public void DestroyChild()
	{
		RotationController.transform.DestroyChildren();
	}

	/// <summary>
	/// Interface units per world unit, so a model one tile tall shows that many units high.
	/// </summary>
	private static float GetScale(TransformUIScale scale)
	{
		switch (scale)
		{
			case TransformUIScale.Tiny:
				return 30f;
			case TransformUIScale.Small:
				return 60f;
			case TransformUIScale.Large:
				return 150f;
			default:
				return 100f;
		}
	}
}
