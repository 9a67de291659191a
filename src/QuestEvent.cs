/// <summary>
/// Carries a quest event's type, an optional grid object, and a step count defaulting to one.
/// </summary>
public struct QuestEvent
{
	public QuestEventType type;

	public GridObject gridObject;

	public int step;

	public QuestEvent(QuestEventType type, GridObject gridObject = null, int step = 1)
	{
		this.type = type;
		this.gridObject = gridObject;
		this.step = step;
	}
}
