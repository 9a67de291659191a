// Stand-in of the Unity engine: canvases, canvas groups and the canvas helpers, holding values only (nothing is drawn).

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[field: SerializeField] public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		[field: SerializeField] public float scaleFactor { get; set; } = 1f;
		[field: SerializeField] public Camera worldCamera { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[field: SerializeField] public float alpha { get; set; } = 1f;
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class CanvasRenderer : Component
	{
	}

	public sealed class RectTransformUtility
	{
		/// <summary>Through the camera's orthographic view; with no camera the point's x and y, as for an overlay canvas.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
