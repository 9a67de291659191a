using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug menu oparator that controls a boolean element. Uses Func<bool> and Action<bool> to call data dynamically.
/// </summary>
public class DebugBoolElement : DebugUIElement
{
    /// <summary>
    /// Creates a new debug menu element for Boolean component.
    /// </summary>
    /// <param name="getter">A Func<bool> to get current value of variable.</param>
    /// <param name="setter">A Action<bool> that takes in a bool and sets the value.</param>
    /// <param name="boolName">The Name of variable to store in menu.</param>
    public DebugBoolElement(Func<bool> getter, Action<bool> setter, string boolName)
    {
        Getter = getter;
        _setter = setter;
        Caption = boolName;
    }

    /// <summary>
    /// The prefab path of the Debug Menu Behavior this Element uses.
    /// </summary>
    protected override string _resourcePath { get { return "DebugUI/DebugBoolBehavior (Toggle)"; } }

    public Func<bool> Getter { get; private set; } // Function for getting bool value

    private Action<bool> _setter; // Action for setting bool value
    private DebugBoolBehavior behavior; // Behavior of this Debug menu item

    /// <summary>
    /// Sets the bool value. Public method for Debug Menu system.
    /// </summary>
    public void OnSetBool(bool value)
    {
        _setter(value);
    }

    /// <summary>
    /// Creates and initializes a new DebugBoolBehavior.
    /// </summary>
    /// <returns>Returns a DebugBoolBehavior object.</returns>
    public override DebugUIBehavior InstantiateBehavior()
    {
        // Resources.Load returns null when no prefab exists at the path; the menu then receives
        // null and no behavior is built.
        var resource = Resources.Load(_resourcePath);
        if (!resource) return null;

        // If the loaded asset is not a GameObject, the cast gives null and GetComponent below
        // throws.
        var gameObject = UnityEngine.Object.Instantiate(resource) as GameObject;
        behavior = gameObject.GetComponent<DebugBoolBehavior>();

        // SetElement runs only when the prefab carries a DebugBoolBehavior; otherwise null is
        // returned and the spawned object stays without a behavior.
        if (behavior != null) behavior.SetElement(this);
        return behavior;
    }

    /// <summary>
    /// Relies on InstantiateBehavior having run first; before that, behavior is null and this
    /// throws.
    /// </summary>
    protected override void RefreshElement()
    {
        behavior.SetElement(this);
    }
}
