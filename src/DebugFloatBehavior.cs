using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel row with a float slider and a label showing its value to two decimals.
/// </summary>
public class DebugFloatBehavior : DebugUIBehavior {

	public Slider Slider;
	public Text Label;
    public Text Value;

	private DebugFloatElement _element;

	private bool _initialized;

	// Use this for initialization
	void Awake ()
	{	
	}
	
	void Start () 
    {		
	}

    public void OnSetValue(float value)
    {
        // The slider fires while its min and max are being set; this guard keeps those events from
        // reaching the setter.
        if(!_initialized) return;
        
        if (_element == null)
		{
			return;
		}
		
        _element.OnSetfloat(value);
        
        Value.text = value.ToString("N2");
    }

	public void SetElement(DebugFloatElement element)
	{
		_element = element;
    	Label.text = element.Caption;
    	Slider.minValue = element.MinValue;
    	Slider.maxValue = element.MaxValue;

    	// Set after assigning the value, so the slider's clamping does not reach the setter; the
    	// label shows the variable's own value.
    	Slider.value = element.Getter();
    	_initialized = true;
    	Value.text = element.Getter().ToString("N2");
	}

}
