/*
 * A labelled button row for a DebugMethodCallElement: SetElement shows the caption, and
 * OnTriggered runs the element's OnCallMethod once an element is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMethodCallBehavior : DebugUIBehavior {

	public Text Label;

	private DebugMethodCallElement _element;


	// Use this for initialization
	void Awake ()
	{	
	}
	
	void Start () 
    {	
    	
	}
	
    public void OnTriggered()
    {
        if (_element == null)
        {
            return;
        }

        _element.OnCallMethod();        
    }
	
	public void SetElement(DebugMethodCallElement element)
	{
		_element = element;      
        Label.text = element.Caption;
	}

}
