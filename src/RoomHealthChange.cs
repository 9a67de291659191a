/// <summary>
/// Pairs a room number with the damage taken in that room.
/// </summary>
internal struct RoomHealthChange
{
	public int room;

	public int damageTaken;

	public RoomHealthChange(int room, int damageTaken)
	{
		this.room = room;
		this.damageTaken = damageTaken;
	}
}
