/*
 * Binds a Dropdown to a DebugEnumElement: SetElement fills the options from the element's names
 * and selects its current value, and later selections go to OnSetValue.
 */
using UnityEngine.UI;
using UnityEngine;

public class DebugEnumBehavior : DebugUIBehavior 
{

	private DebugEnumElement _element;
	private Dropdown _dropdown;


	void Awake()
	{
		_dropdown = GetComponent<Dropdown>();
	} 
	

	void Start () 
    {		
	}

    public void OnSelected(int value)
    {
        if (_element == null)
        {
            return;
        }
        
        _element.OnSetValue(value);
    }

	public void SetElement(DebugEnumElement element)
	{
        _element = element;
        _dropdown.captionText.text = element.Caption;

        string[] options = element.GetNames();
        for (int i = 0; i < options.Length; i++)
        {
            var data = new Dropdown.OptionData(options[i]);
            // Options are appended, not replaced, so each SetElement call adds to whatever the
            // dropdown already lists.
            _dropdown.options.Add(data);
        }

	    _dropdown.value = _element.GetCurrentValue();
	}
}
