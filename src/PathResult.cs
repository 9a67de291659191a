/*
 * Holds the outcome of a path search (result kind, positions, cost and an optional blocker), with
 * extension methods that decide whether a result counts as success.
 */
using System.Collections.Generic;

public struct PathResult
{
    public PathResultType resultType;
    public List<IntVector2> positions;
    public GridObject lastBlocker;

    public int pathCost;

    public PathResult(PathResultType resultType, List<IntVector2> path, int pathCost, GridObject lastBlocker = null)
    {
        this.resultType = resultType;
        this.positions = path;
        this.lastBlocker = lastBlocker;
        this.pathCost = pathCost;
    }
}

public static class PathResultTypeExtensions
{
    public static bool IsSuccessful(this PathResultType result, bool includePartiallySuccessful = false)
    {
        // ReachedGoal and StartIsGoal always count as success. PartiallyReachedGoal counts only
        // when the flag is true, because && binds tighter than ||.
        return result == PathResultType.ReachedGoal || includePartiallySuccessful && result == PathResultType.PartiallyReachedGoal || result == PathResultType.StartIsGoal;
    }

    public static bool IsSuccessful(this PathResult result, bool includePartiallySuccessful = false)
    {
        return result.resultType.IsSuccessful(includePartiallySuccessful);
    }
}
