/*
 * Reverses this player's movement input. Drag directions are negated. A tap with no drag moves
 * opposite the facing direction, or returns IntVector2.down.
 */
using UnityEngine;

public class BucketmanPlayer : Player
{
    protected override IntVector2 GetDefaultMoveDirection()
    {
        switch (Singleton<PlayerManager>.Instance.tapMoveDirection)
        {
            case TapMoveDirection.AlwaysNorth:
            // Unknown tap settings return the same value as AlwaysNorth.
            default:
                return IntVector2.down;

            case TapMoveDirection.FaceDirection:
                return -this.facingDirection;
        }
    }
    protected override IntVector2 GetDirectionFromDragVector(TouchData touch)
    {
        return -base.GetDirectionFromDragVector(touch);
    }
}
