/*
 * Binds a Toggle to a DebugBoolElement: SetElement shows the caption and the current value, and
 * later toggle changes are passed to the element's OnSetBool.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugBoolBehavior : DebugUIBehavior
{
    public Text Label;

	private DebugBoolElement _element;
    private Toggle _toggle;  

    // Use this for initialization
    void Awake ()
    {
        _toggle = GetComponent<Toggle>();
    }
    
    void Start()
    {

    }

    public void OnToggled(bool toggle)
    {
        if (_element == null)
        {
            return;
        }
    
        _element.OnSetBool(toggle);
    }    
    
    public void SetElement(DebugBoolElement element)
    {
        _element = element;
        Label.text = element.Caption;
        
        // _element is already assigned, so any toggle change raised by this assignment passes the
        // same value back to the element.
        _toggle.isOn = element.Getter();
    }
}
