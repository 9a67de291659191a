/*
 * Boots the game, runs 30 frames, then checks that the pool is populated and lists the knight,
 * save.dat exists under dataPath, and the start-of-run screen shows.
 */
using System.IO;
using System.Linq;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void IntroLoadsTheGameWhichFillsThePoolCreatesTheSaveAndShowsTheFirstScreen()
	{
		Boot();
		Frames(30);

		Assert.True(ResourcesManager.Instance.Populated);
		Assert.Contains(ResourcesManager.GetAllPlayers(), x => x.id == "knight");
		Assert.True(File.Exists(Path.Combine(dataPath, "save.dat")));
		Assert.Equal(InterfaceScreenType.StartOfRun, Screen);
		Assert.True(InterfaceManager.Instance.CurrentScreen.gameObject.activeSelf);
		AssertNoExceptions();
	}
}
