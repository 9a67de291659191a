using UnityEngine;

/// <summary>
/// Converts between world vectors and grid cells, where grid x is world x and grid y is world z,
/// and turns grid directions between world space and a facing.
/// </summary>
public static class IntVectorsExtensions
{
	/// <summary>
	/// Rounds x and z to the nearest cell and drops y, so (2.9999, 0.5, -1.0001) gives (3, -1).
	/// </summary>
	public static IntVector2 ToIntVector2XZ(this Vector3 vector)
	{
		return new IntVector2(Mathf.RoundToInt(vector.x), Mathf.RoundToInt(vector.z));
	}

	/// <summary>
	/// The cell as a world offset on the ground plane, so (2, 3) gives (2, 0, 3).
	/// </summary>
	public static Vector3 ToVector3X0Z(this IntVector2 vector)
	{
		return new Vector3(vector.x, 0f, vector.y);
	}

	/// <summary>
	/// Expresses a world grid direction as seen from facing: up is ahead, right is to the right.
	/// For example, facing right (1, 0), the direction down (0, -1) gives right (1, 0).
	/// </summary>
	public static IntVector2 RelativeTo(this IntVector2 direction, IntVector2 facing)
	{
		return new IntVector2(direction.x * facing.y - direction.y * facing.x, direction.x * facing.x + direction.y * facing.y);
	}

	/// <summary>
	/// The inverse of RelativeTo: turns a direction given relative to facing into world grid
	/// space. For example, (0, 2) facing right (1, 0) gives (2, 0).
	/// </summary>
	public static IntVector2 TransformDirection(this IntVector2 direction, IntVector2 facing)
	{
		return new IntVector2(direction.x * facing.y + direction.y * facing.x, direction.y * facing.y - direction.x * facing.x);
	}
}
