using UnityEngine;

/// Makes a variable not editable in the inspector
public class ReadOnlyAttribute : PropertyAttribute
{

}
