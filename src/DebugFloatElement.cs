using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug menu oparator that controls a float element. Uses Func<float> and Action<float> to call data dynamically.
/// </summary>
public class DebugFloatElement : DebugUIElement
{
    private Action<float> _setter; // Action for setting float value
    private DebugFloatBehavior behavior; // Behavior of this Debug menu item

    /// <summary>
    /// Creates a new debug menu element for Float component.
    /// </summary>
    /// <param name="getter">A Func<float> to get current value of variable.</param>
    /// <param name="setter">A Action<float> that takes in a float and sets the value.</param>
    /// <param name="floatName">The Name of variable to store in menu.</param>
    /// <param name="min">The minimum value of the float slider.</param>
    /// <param name="max">The maximum value of the float slider.</param>
    public DebugFloatElement(Func<float> getter, Action<float> setter, string floatName, float min, float max)
    {
        Getter = getter;
        _setter = setter;
        Caption = floatName;
        // The range is kept as passed, with no check that min is below max.
        MinValue = min;
        MaxValue = max;
    }

    /// <summary>
    /// The prefab path of the Debug Menu Behavior this Element uses.
    /// </summary>
    protected override string _resourcePath { get { return "DebugUI/DebugFloatBehavior (Slider)"; } }

    /// <summary>
    /// Public so the slider behavior can poll the current value; only the constructor sets it.
    /// </summary>
    public Func<float> Getter { get; private set; } // Function for getting float value

    public float MinValue { get; private set; } // The minimum float value for Debug Sllider

    public float MaxValue { get; private set; } // The max float value for Debug Sllider

    /// <summary>
    /// Sets the float value. Public method for Debug Menu system.
    /// </summary>
    public void OnSetfloat(float value)
    {
        // Passes the slider value straight to the setter, without clamping it to MinValue and
        // MaxValue.
        _setter(value);
    }

    /// <summary>
    /// Creates and initializes a new DebugFloatBehavior.
    /// </summary>
    /// <returns>Returns a DebugFloatBehavior object.</returns>
    public override DebugUIBehavior InstantiateBehavior()
    {
        // A missing prefab yields null here and no slider is created.
        var resource = Resources.Load(_resourcePath);
        if (!resource) return null;

        var gameObject = UnityEngine.Object.Instantiate(resource) as GameObject;
        behavior = gameObject.GetComponent<DebugFloatBehavior>();

        // Binds only when the prefab has a DebugFloatBehavior; otherwise returns null.
        if (behavior != null) behavior.SetElement(this);
        return behavior;
    }

    /// <summary>
    /// Throws if called before InstantiateBehavior.
    /// </summary>
    protected override void RefreshElement()
    {
        behavior.SetElement(this);
    }
}
