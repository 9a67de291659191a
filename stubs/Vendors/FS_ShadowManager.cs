// Stand-in for the FS shadow system's manager: it only remembers whether shadows are on.
public class FS_ShadowManager
{
	private static FS_ShadowManager manager = new FS_ShadowManager();

	public bool Enabled { get; set; } = true;

	public static FS_ShadowManager Manager()
	{
		return manager;
	}
}
