/*
 * Keeps the ordered list of debug elements that DebugUI turns into rows when its panel opens. Each
 * Add method builds one element from getter, setter or action delegates plus a caption, appends it
 * and returns it, so the caller can later remove it or change its caption.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//Factory for DebugUI elements
// Example use:
// DebugUI.Builder.AddEnum(() => Debugger.Filter, (v) => Debugger.Filter = v, "Logging Level Threshold");
// DebugUI.Builder.AddMethodCall(() => Debug.Log("Food!"), "Food (Test)");
// DebugUI.Builder.AddMethodCall(() => Debug.Log("More Food!"), "More Food (Test)");
public class DebugUIBuilder
{
	/// <summary>
	/// Rows are created in insertion order; the same element may appear more than once.
	/// </summary>
	private List<DebugUIElement> _elements = new List<DebugUIElement>();

	public List<DebugUIElement> Elements
	{
		get { return _elements; }
	}

	public void RemoveElement(DebugUIElement element)
	{
		// List.Remove drops only the first match and does nothing if the element is absent.
		_elements.Remove(element);
	}
	
	public void Add(DebugUIElement element)
	{
		_elements.Add(element);
	}
	
	/// <summary>
	/// The struct, IConvertible constraint is the closest C# allows here to limiting T to enum
	/// types.
	/// </summary>
	public DebugEnumElement<T> AddEnum<T>(Func<T> getter, Action<T> setter, string enumName) where T : struct, IConvertible
	{
	    DebugEnumElement<T> element = new DebugEnumElement<T>(getter, setter, enumName);
	    _elements.Add(element);
	    return element;
	}

    public DebugMethodCallElement AddMethodCall(Action action, string caption)
    {
        DebugMethodCallElement element = new DebugMethodCallElement(action, caption);
        _elements.Add(element);
        return element;
    }

    public DebugBoolElement AddBool(Func<bool> getter, Action<bool> setter, string boolName)
    {
        DebugBoolElement element = new DebugBoolElement(getter, setter, boolName);
        _elements.Add(element);
        return element;
    }

	public DebugFloatElement AddFloat(Func<float> getter, Action<float> setter, string floatName, float min, float max)
	{
        DebugFloatElement element = new DebugFloatElement(getter, setter, floatName, min, max);
        _elements.Add(element);
        return element;
	}

    public DebugIntElement AddInt(Func<int> getter, Action<int> setter, string intName, int min, int max)
    {
        DebugIntElement element = new DebugIntElement(getter, setter, intName, min, max);
        _elements.Add(element);
        return element;
    }
}
