/*
 * Drives a ranged enemy that moves onto a straight line from its target and fires along it.
 * HuntRoutine ticks at the movement cooldown, or 0.25 s without movement, drops hunting when
 * either side is dead or the target has left the room, and otherwise calls HuntTarget. HuntTarget
 * builds candidate cells on the target's cardinal lines between the min and max distance and picks
 * the cheapest reachable one. It then attacks, turns or steps toward that cell, or heads for the
 * nearer room exit when none is reachable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Movement))]
public class RangedAttacker : GridObjectHunter
{
    [Range(1, 15)]
    [Tooltip("Only fire when within this range")]
    public int projectileMaxDistance = 5;

    [Range(1, 15)]
    [Tooltip("Only fire when far engouh from the player")]
    public int projectileMinDistance = 2;

    protected override void Start()
    {
        if (GetComponent<Chaser>() != null)
            Debug.LogError("There is a Chaser component on this RangedAttacker! This is not currently supported.", this);
    }

    protected override IEnumerator HuntRoutine()
    {
        float interval = gridObject.movement != null ? gridObject.movement.Cooldown.DefaultDuration : 0.25f;

        while (true)
        {
            yield return new WaitForSeconds(interval);
            // When any of these holds, the loop still keeps ticking rather than exiting, so
            // hunting can resume on a later tick.
            if ((gridObject.health != null && gridObject.health.dead) || _target == null || _target.health.dead || _target.room != gridObject.room || _target.gridPos.y == -1)
            {
                SetIsHunting(false);
                continue;
            }
            CheckTargetProximity();
            if (_isHunting)
            {
                HuntTarget();
            }
        }
    }

    protected override void HuntTarget()
    {
        if (_target == null)
        {
            GetTarget();
        }
        if (_target == null)
        {
            return;
        }
        if (_target.health.dead || !_target.health.isActiveAndEnabled)
        {
            return;
        }
        if (gridObject.room == null)
        {
            return;
        }
        // Pathfind to a point that will cause us to shoot the player.
        PathResult? firePath = GetBestFirePositionFromPositions(GetPossibleFirePositions());
        if (firePath != null && firePath.Value.IsSuccessful())
        {
            if (firePath.Value.resultType == PathResultType.StartIsGoal) // We're in a firing position: attack if facing the player, otherwise rotate!
            {
                // Rotating and attacking never happen on the same tick. A turn uses this tick, and
                // the shot comes on a later one once the facing matches.
                if (gridObject.facingDirection == (_target.gridPos - gridObject.gridPos).normalized)
                {
                    if (_canAttack)
                        gridObject.attack.TryAttack();
                }
                else
                {
                    gridObject.movement.TryRotateTo((_target.gridPos - gridObject.gridPos).normalized);
                }
            }
            else // Otherwise, pathfind to a place w/ LoS of the player
            {
                // Only the first step is taken. The whole search reruns next tick, so the route
                // follows a target that moves.
                gridObject.movement.TryMoveTo(firePath.Value.positions.First());
            }
        }
        // Since can't find a shooting position, move towards an exit.
        else
        {
            // Move towards whichever exit is closer while we're not in fire position
            Vector3 roomPos = gridObject.room.transform.position;
            Vector3 roomEntrance = roomPos + gridObject.room.entrance.ToVector3X0Z();
            Vector3 roomDoor = roomPos + gridObject.room.door.gridObject.gridPos.ToVector3X0Z();
            // Distances are compared in world space, from the room's position plus grid offsets
            // laid out on X and Z.
            bool isCloserToEntrance = Vector3.Distance(transform.position, roomEntrance) < Vector3.Distance(transform.position, roomDoor);
            PathResult exitPath = gridObject.room.GetPathToGridPos(gridObject.gridPos, isCloserToEntrance ? gridObject.room.entrance : gridObject.room.door.gridObject.gridPos, gridObject);
            // IsSuccessful(true) is a looser test than the one used for fire positions. The
            // positions count is still checked because First would throw on an empty list.
            if (exitPath.IsSuccessful(true) && exitPath.positions.Count > 0)
                gridObject.movement.TryMoveTo(exitPath.positions.First());
        }
    }

    List<IntVector2> GetPossibleFirePositions()
    {
        // Get a list of all the possible positions to pathfind to
        List<IntVector2> possibilities = new List<IntVector2>();
        // With the defaults 2 and 5, distances 2, 3, 4 and 5 each add one cell per cardinal
        // direction. Blocked cells are not filtered here and are left to the path search.
        for (int k = projectileMinDistance; k <= projectileMaxDistance; k++)
        {
            foreach (IntVector2 dir in IntVector2.cardinalDirections)
            {
                possibilities.Add(_target.gridPos + dir * k);
            }
        }
        return possibilities;
    }

    PathResult? GetBestFirePositionFromPositions(List<IntVector2> possibilities)
    {
        Dictionary<IntVector2, PathResult> possiblePaths = new Dictionary<IntVector2, PathResult>();
        foreach (IntVector2 pos in possibilities)
        {
            if (gridObject.room == null)
            {
                return null;
            }
            // Cells outside the room's rectangle are dropped before any path is searched.
            if (!gridObject.room.dimensions.ToRect().Contains(pos))
                continue;
            PathResult result = gridObject.room.GetPathToGridPos(gridObject.gridPos, pos, gridObject);
            if (result.IsSuccessful())
            {
                possiblePaths.Add(pos, result);
            }  
        }
        // The successful path with the lowest pathCost wins. Null when none succeed, which sends
        // HuntTarget into the exit branch.
        return possiblePaths.Count == 0 ? (PathResult?)null : possiblePaths.OrderBy(x => x.Value.pathCost).Select(x => x.Value).First();
    }
}
