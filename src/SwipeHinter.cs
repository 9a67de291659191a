using UnityEngine;

/// <summary>
/// Counts taps that failed to move the hero in a row. After badMovesBeforeHint of them the touch
/// hinter shows a swipe, since the way ahead is blocked and only a sideways move helps.
/// </summary>
public static class SwipeHinter
{
	private const int badMovesBeforeHint = 3;

	private static int badMoves;

	public static void IncrementBadMoves()
	{
		badMoves++;
		if (badMoves >= badMovesBeforeHint)
		{
			// Either side may be the open one, so the hint picks a side at random; the count
			// starts over so the hint shows again only after another run of bad taps.
			badMoves = 0;
			Singleton<TouchHinter>.Instance.AnimateHint(Random.value < 0.5f ? TouchControlHintType.SWIPE_LEFT : TouchControlHintType.SWIPE_RIGHT);
		}
	}

	public static void ResetBadTapMoves()
	{
		badMoves = 0;
	}
}
