using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells whether a pointer is held down on this interface element.
/// </summary>
public class PointerHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool pointerDown { get; private set; }

	public void OnPointerDown(PointerEventData eventData)
	{
		pointerDown = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		pointerDown = false;
	}
}
