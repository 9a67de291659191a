using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is a base class. Don't use it.
/// </summary>
public class DebugEnumElement : DebugUIElement
{
    /// <summary>
    /// Shared by every DebugEnumElement&lt;T&gt;; the generic subclass does not override the path.
    /// </summary>
    protected override string _resourcePath { get { return "DebugUI/DebugEnumBehavior (Dropdown)"; } }

    private DebugEnumBehavior behavior; // Behavior of this Debug menu item
    /// <summary>
    /// The base versions only log an error and return neutral values, so a plain DebugEnumElement
    /// shows an empty dropdown.
    /// </summary>
    public virtual void OnSetValue(int value)
    {
        Debug.LogError("No enum type defined. Declare an enum type T by constructing DebugEnumElement<T>");
    }

    public virtual int GetCurrentValue()
    {
        Debug.LogError("No enum type defined. Declare an enum type T by constructing DebugEnumElement<T>");
        return 0;
    }

    public virtual string[] GetNames()
    {
        Debug.LogError("No enum type defined. Declare an enum type T by constructing DebugEnumElement<T>");
        return new string[0];
    }

    /// <summary>
    /// Creates and initializes a new DebugEnumBehavior.
    /// </summary>
    /// <returns>Returns a DebugEnumBehavior object.</returns>
    public override DebugUIBehavior InstantiateBehavior()
    {
        var resource = Resources.Load(_resourcePath);
        if (!resource) return null;

        var gameObject = UnityEngine.Object.Instantiate(resource) as GameObject;
        behavior = gameObject.GetComponent<DebugEnumBehavior>();

        // SetElement is called only when the prefab has a DebugEnumBehavior; the value may still
        // be null.
        if (behavior != null) behavior.SetElement(this);

        return behavior;
    }

    /// <summary>
    /// Throws if called before InstantiateBehavior has assigned behavior.
    /// </summary>
    protected override void RefreshElement()
    {
        behavior.SetElement(this);
    }

}
