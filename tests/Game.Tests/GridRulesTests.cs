using UnityEngine;
using Xunit;

// The grid arithmetic that movement rests on.
public class GridRulesTests
{
	[Fact]
	public void DirectionsMapToGridStepsAndBack()
	{
		Assert.Equal(new IntVector2(0, 1), Direction.UP.ToIntVector2());
		Assert.Equal(new IntVector2(-1, 0), Direction.LEFT.ToIntVector2());
		Assert.Equal(Vector3.forward, Direction.UP.ToVector3());
		// The larger side decides, so (3, -1) is RIGHT; equal sides, as with (2, 2), give NONE.
		Assert.Equal(Direction.RIGHT, new IntVector2(3, -1).ToDirection());
		Assert.Equal(Direction.NONE, new IntVector2(2, 2).ToDirection());
		Assert.Equal(Direction.DOWN, new IntVector2(0, -4).ToDirection());
	}

	[Fact]
	public void GridDistanceCountsStepsAndFlooringRoundsDown()
	{
		// Steps along each axis are added: 2 + 3 = 5.
		Assert.Equal(5, IntVector2.GridDistance(new IntVector2(0, 0), new IntVector2(2, -3)));
		// Flooring means -0.5 becomes -1.
		Assert.Equal(new IntVector2(-1, 1), new IntVector2(new Vector2(-0.5f, 1.9f)));
		Assert.Equal(new IntVector2(3, 3), new IntVector2(1, 2) + new IntVector2(2, 1));
	}
}
