using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug menu oparator that controls an integer element. Uses Func<int> and Action<int> to call data dynamically.
/// </summary>
public class DebugIntElement : DebugUIElement
{
    /// <summary>
    /// Creates a new debug menu element for Int component.
    /// </summary>
    /// <param name="getter">A Func<int> to get current value of variable.</param>
    /// <param name="setter">A Action<int> that takes in a int and sets the value.</param>
    /// <param name="intName">The Text to store in menu.</param>
    /// <param name="min">The minimum value of the int slider.</param>
    /// <param name="max">The maximum value of the int slider.</param>
    public DebugIntElement(Func<int> getter, Action<int> setter, string intName, int min, int max)
    {
        Getter = getter;
        _setter = setter;
        Caption = intName;
        // Min and max are stored as given; nothing checks that min is not greater than max.
        MinValue = min;
        MaxValue = max;
    }

    /// <summary>
    /// The prefab path of the Debug Menu Behavior this Element uses.
    /// </summary>
    protected override string _resourcePath { get { return "DebugUI/DebugIntBehavior (Slider)"; } }

    /// <summary>
    /// The setter stays private, but Getter is exposed so the behavior can read the live value
    /// itself.
    /// </summary>
    public Func<int> Getter { get; private set; } // Function for getting integer value

    public int MinValue { get; private set; } // The minimum integer value for Debug Sllider

    public int MaxValue { get; private set; } // The maximum integer value for Debug Sllider

    private Action<int> _setter; // Action for setting integer value
    private DebugIntBehavior behavior; // Behavior of this Debug menu item

    /// <summary>
    /// Sets the integer value. Public method for Debug Menu system.
    /// </summary>
    public void OnSetInt(int value)
    {
        _setter(value);
    }

    /// <summary>
    /// Creates and initializes a new DebugIntBehavior.
    /// </summary>
    /// <returns>Returns a DebugIntBehavior object.</returns>
    public override DebugUIBehavior InstantiateBehavior()
    {
        // Resources.Load gives null for a missing path, and then no slider is built.
        var resource = Resources.Load(_resourcePath);
        if (!resource) return null;

        var gameObject = UnityEngine.Object.Instantiate(resource) as GameObject;
        behavior = gameObject.GetComponent<DebugIntBehavior>();

        // Only a prefab carrying DebugIntBehavior gets bound; otherwise null is returned.
        if (behavior != null) behavior.SetElement(this);
        return behavior;
    }

    /// <summary>
    /// Throws if InstantiateBehavior has not assigned behavior yet.
    /// </summary>
    protected override void RefreshElement()
    {
        behavior.SetElement(this);
    }
}
