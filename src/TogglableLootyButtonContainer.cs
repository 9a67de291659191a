/*
 * Keeps one TogglableLootyButton selected among those beneath it, chosen by reference or by index.
 * It sets Selected on every child button and reports the chosen button and its index through
 * onSelectedButtonChange. Start applies defaultSelectedButton.
 */
using UnityEngine;

public class TogglableLootyButtonContainer : MonoBehaviour {

    public TogglableLootyButton selectedButton { get; private set; }
    public LootyButton defaultSelectedButton;

    public System.Action<TogglableLootyButton, int> onSelectedButtonChange;

    // Use this for initialization
    void Start() {
        if (defaultSelectedButton != null) {
            // A plain LootyButton casts to null here, which equals the initial selectedButton, so
            // nothing is selected.
            SetSelected(defaultSelectedButton as TogglableLootyButton);
        }
    }

    public void SetSelected(TogglableLootyButton button) {
        // Reselecting the current button is a no-op and raises no callback.
        if (button == selectedButton)
            return;

        int i = 0;
        int index = 0;
        // The index counts buttons in GetComponentsInChildren order.
        foreach (TogglableLootyButton lb in GetComponentsInChildren<TogglableLootyButton>()) {
            lb.Selected = lb == button;
            if (lb == button)
                index = i;
            i++;
        }
        selectedButton = button;
        if (onSelectedButtonChange != null)
            onSelectedButtonChange(button, index);
    }

    /// <summary>
    /// There is no early return here. An index matching no button deselects all of them and reports
    /// a null button with that index.
    /// </summary>
    public void SetSelected(int index) {
        int i = 0;
        TogglableLootyButton toSelect = null;
        foreach (TogglableLootyButton lb in GetComponentsInChildren<TogglableLootyButton>()) {
            lb.Selected = i == index;
            if (i == index)
                toSelect = lb;
            i++;
        }
        selectedButton = toSelect;
        if (onSelectedButtonChange != null)
            onSelectedButtonChange(toSelect, index);
    }
}
