using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug menu oparator that controls creates a button to run a method dynamically. Uses Action to call code dynamically.
/// </summary>
public class DebugMethodCallElement : DebugUIElement
{
    /// <summary>
    /// Creates a new debug menu element for calling a mehtod.
    /// </summary>
    /// <param name="action">A Action to execute on button press.</param>
    /// <param name="caption">The Text on the button and on of the element.</param>
    public DebugMethodCallElement(Action action, string caption)
    {
        _action = action;
        Caption = caption;
    }

    /// <summary>
    /// The prefab path of the Debug Menu Behavior this Element uses.
    /// </summary>
    protected override string _resourcePath { get { return "DebugUI/DebugMethodCallBehavior (Button)"; } }

    private Action _action; // Action to call when button pressed
    private DebugMethodCallBehavior behavior; // Behavior of this Debug menu item

    /// <summary>
    /// Execute method on button pressed. Public method for Debug Menu system.
    /// </summary>
    public virtual void OnCallMethod()
    {
        // Throws if the element was built with a null action.
        _action();
    }

    /// <summary>
    /// Creates and initializes a new DebugMethodCallBehavior.
    /// </summary>
    /// <returns>Returns a DebugMethodCallBehavior object.</returns>
    public override DebugUIBehavior InstantiateBehavior()
    {
        // A missing prefab makes this return null, so no button appears.
        var resource = Resources.Load(_resourcePath);
        if (!resource) return null;

        var gameObject = UnityEngine.Object.Instantiate(resource) as GameObject;
        behavior = gameObject.GetComponent<DebugMethodCallBehavior>();

        // SetElement is skipped when the prefab lacks a DebugMethodCallBehavior, leaving behavior
        // null.
        if (behavior != null) behavior.SetElement(this);

        return behavior;
    }

    /// <summary>
    /// Needs InstantiateBehavior to have run; otherwise behavior is null and this throws.
    /// </summary>
    protected override void RefreshElement()
    {
        behavior.SetElement(this);
    }
}
