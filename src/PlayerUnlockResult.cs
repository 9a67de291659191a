/// <summary>
/// Pairs a Player with the outcome type of an unlock attempt.
/// </summary>
public struct PlayerUnlockResult
{
	public PlayerUnlockResultType type;

	public Player player;

	public PlayerUnlockResult(PlayerUnlockResultType type, Player player)
	{
		this.type = type;
		this.player = player;
	}
}
