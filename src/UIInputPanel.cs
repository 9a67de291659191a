/*
 * Any pointer press on this UI element calls GameInputPanel.SetHasInput(false).
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIInputPanel : MonoBehaviour, IPointerDownHandler {
    public void OnPointerDown(PointerEventData eventData) {
        GameInputPanel.SetHasInput(false); 
    }
}
