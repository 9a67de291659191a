/*
 * Extension methods convert between the Direction enum, Unity world vectors and IntVector2 grid
 * steps. Grid y maps to world z, so UP and DOWN become forward and back in world space. An
 * undefined enum value logs an error and yields a zero vector.
 */
using UnityEngine;

public static class CardinalDirections
{
    /// <summary>
    /// UP and DOWN map to Vector3.forward and Vector3.back, not up and down.
    /// </summary>
    public static Vector3 ToVector3(this Direction direction)
    {
        switch (direction)
        {
            default:
                UnityEngine.Debug.LogError(string.Format("Illegal enum value '{0}'", direction.ToString()));
                return Vector3.zero;
            case Direction.NONE:
                return Vector3.zero;
            case Direction.LEFT:
                return Vector3.left;
            case Direction.RIGHT:
                return Vector3.right;
            case Direction.UP:
                return Vector3.forward;
            case Direction.DOWN:
                return Vector3.back;
        }
    }


    public static IntVector2 ToIntVector2(this Direction direction) {
        switch (direction)
        {
            default:
                UnityEngine.Debug.LogError(string.Format("Illegal enum value '{0}'", direction.ToString()));
                return IntVector2.zero;
            case Direction.NONE:
                return IntVector2.zero;
            case Direction.LEFT:
                // LEFT and DOWN are built by negating the right and up unit steps.
                return -IntVector2.right;
            case Direction.RIGHT:
                return IntVector2.right;
            case Direction.UP:
                return IntVector2.up;
            case Direction.DOWN:
                return -IntVector2.up;
        }
    }

    /// <summary>
    /// Equal magnitudes, such as (2,-2) or (0,0), give NONE. Otherwise the sign of x is tested
    /// before y, so (3,0) gives RIGHT and (0,-1) gives DOWN.
    /// </summary>
    public static Direction ToDirection(this IntVector2 vector)
    {
        if (Mathf.Abs(vector.x) == Mathf.Abs(vector.y)) {
            return Direction.NONE;
        }
        if (vector.x > 0) {
            return Direction.RIGHT;
        }
        else if (vector.x < 0) {
            return Direction.LEFT;
        }
        else if (vector.y > 0) {
            return Direction.UP;
        }
        else if (vector.y < 0) {
            return Direction.DOWN;
        }
        return Direction.NONE;
    }
}
