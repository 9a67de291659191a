using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug menu oparator that controls a enum of type T. Uses Func<T> and Action<T> to call data dynamically.
/// </summary>
public class DebugEnumElement<T> : DebugEnumElement
    where T : struct, IConvertible
{
    /// <summary>
    /// Creates a new debug menu element for Enum component.
    /// </summary>
    /// <param name="getter">A Func<T> to get current value of variable.</param>
    /// <param name="setter">A Action<T> that takes in a T and sets the value.</param>
    /// <param name="fieldName">The Text to store in menu.</param>
    public DebugEnumElement(Func<T> getter, Action<T> setter, string fieldName)
    {
        _getter = getter;
        _setter = setter;
        Caption = fieldName;
    }

    private Func<T> _getter;
    private Action<T> _setter;
    /// <summary>
    /// Sets the enum value. Public method for Debug Menu system.
    /// </summary>
    public override void OnSetValue(int value)
    {
        // The dropdown index is the position in GetNames, and GetValues lists the members in the
        // same order.
        _setter((T)Enum.GetValues(typeof(T)).GetValue(value));
    }

    /// <summary>
    /// Returns the current value's position in GetNames, which is the dropdown index.
    /// </summary>
    public override int GetCurrentValue()
    {
        var enumType = typeof(T);
        if (enumType.IsEnum)
        {
            // Goes through the name string; a value that is no declared name, such as a flags
            // combination, is parsed as its number or, if it prints as a comma list, as the
            // combined flags, and then has no position (-1).
            Enum currentValue = Enum.Parse(typeof(T), _getter().ToString()) as Enum;
            return Array.IndexOf(Enum.GetValues(typeof(T)), currentValue);

        }
        Debug.LogError("Getter does not return a valid Enum.");
        return 0;
    }

    public override string[] GetNames()
    {
        // Names come in order of underlying value, which is the order the dropdown indices follow.
        return Enum.GetNames(typeof(T));
    }
}
