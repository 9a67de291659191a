using System;

/// <summary>
/// A boss and the environment its room is built in; the boss room's fragments are those of that
/// environment.
/// </summary>
[Serializable]
public class BossInfo
{
	public GridObject boss;
	public EnvironmentTheme environment;
}
