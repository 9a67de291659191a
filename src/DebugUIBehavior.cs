/*
 * Empty MonoBehaviour base that lets DebugUI hold and parent rows of any type.
 */
using UnityEngine;

public class DebugUIBehavior : MonoBehaviour
{

}
