/*
 * Lets a GameObject register debug elements on the shared DebugUI.Builder and keeps its own list
 * of them, so that disabling the object removes them all from the builder. The factory methods
 * create each element through the builder and record it; Add only records an element built
 * elsewhere. Every public method does nothing, or returns null, in production builds. DebugUI's
 * Awake must have set Builder before these are called.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugUIComponent : MonoBehaviour
{
	private List<DebugUIElement> _debugElements = new List<DebugUIElement>();

    void Awake () 
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return;
        }
        
		if (DebugUI.Builder == null)
		{
		    Debug.LogError("No instance of DebugUI found.");
	    }
    }

    void OnEnable()
    {
    }
    
    void OnDisable()
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return;
        }

        // Clearing on disable means re-enabling does not bring the elements back, since OnEnable
        // adds nothing.
        Clear();
    }
    
    public DebugUIElement Add(DebugUIElement element)
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return null;
        }
        
    	// Unlike the factory methods, this does not add the element to the builder; it only makes
    	// the element subject to Remove and Clear.
    	_debugElements.Add(element);
    	return element;
    }
    
    public void Remove(DebugUIElement element)
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return;
        }
        
        DebugUI.Builder.RemoveElement(element);
    	_debugElements.Remove(element);
    }

    public void Clear()
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return;
        }
        
		foreach (DebugUIElement val in _debugElements)
		{
		    // The local list is replaced after the loop rather than edited inside it, since
		    // changing a List while enumerating it throws.
		    DebugUI.Builder.RemoveElement(val);   
		}

        _debugElements = new List<DebugUIElement>();
    }


//
// Factory methods on top of DebugUI.Builder
//
    public DebugUIElement AddEnum<T>(System.Func<T> getter, System.Action<T> setter, string enumName) where T : struct, System.IConvertible
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return null;
        }
        
    	// The element is stored both in the builder and in the local list, which Clear relies on
    	// to remove it later.
    	DebugEnumElement<T> element = DebugUI.Builder.AddEnum(getter, setter, enumName);
    	_debugElements.Add(element);
    	return element;
    }

    public DebugUIElement AddMethodCall(System.Action action, string caption)
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return null;
        }
        
    	DebugMethodCallElement element = DebugUI.Builder.AddMethodCall(action, caption);
    	_debugElements.Add(element);
    	return element;
    }

    public DebugUIElement AddBool(System.Func<bool> getter, System.Action<bool> setter, string boolName)
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return null;
        }
        
    	DebugBoolElement element = DebugUI.Builder.AddBool(getter, setter, boolName);
    	_debugElements.Add(element);
    	return element;
    }    

    public DebugUIElement AddFloatSlider(System.Func<float> getter, System.Action<float> setter, string floatName, float min, float max)
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return null;
        }
        
        
        DebugFloatElement element = DebugUI.Builder.AddFloat(getter, setter, floatName, min, max);
        _debugElements.Add(element);
        return element;
    }

    public DebugUIElement AddIntSlider(System.Func<int> getter, System.Action<int> setter, string intName, int min, int max)
    {
        if (LootyEnvironment.isProductionBuild)
        {
            return null;
        }
        
        
        DebugIntElement element = DebugUI.Builder.AddInt(getter, setter, intName, min, max);
        _debugElements.Add(element);
        return element;
    }
}
