using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class SaveJobsTests : GameTest
{
	// A save of the first layout (SaveDataV1), written plain as builds before the key wrote it.
	const string SaveV1 = "{\"version\":1,\"coins\":1234,\"charactersUnlocked\":{\"knight\":true,\"archer\":true},\"currentCharacter\":\"archer\"}";

	readonly List<string> log = new List<string>();

	/// <summary>Leaves a save.dat in the data folder before the first launch.</summary>
	void PutSave(string contents)
	{
		Directory.CreateDirectory(dataPath);
		File.WriteAllText(Path.Combine(dataPath, "save.dat"), contents);
		Listen();
	}

	void Listen()
	{
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
	}

	/// <summary>save.dat as SaveManager reads it: XORed with its key, or plain as a build without it writes it.</summary>
	static SaveDataV2 ReadSave(bool encrypted)
	{
		SaveManager save = SaveManager.Instance;
		string json = encrypted ? save.DecryptString(File.ReadAllBytes(save.SaveDataPath)) : File.ReadAllText(save.SaveDataPath, Encoding.UTF8);
		return JsonConvert.DeserializeObject<SaveDataV2>(json);
	}

	static string Quests()
	{
		return string.Join(";", QuestsManager.Instance.SortedQuests.Select(x => x.dataId + "/" + x.target + "/" + x.currentProgress + "/" + x.progressGoal));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CoinsHeroesOptionsAndQuestsAreSavedAndReadBackAtTheNextLaunch(bool encrypted)
	{
		Boot();
		SaveManager save = SaveManager.Instance;
		Assert.Equal(300, ReadSave(true).coins);
		// false: the file as a build with isEncrypt off writes it; the next launch reads it without the key.
		GameHost.Set(save, "isEncrypt", encrypted);
		int cloudRequests = Yodo1Manager.requests.Count(x => x.Contains("Cloud"));

		save.AddCoins(120, CoinSourceReason.Quest);
		save.UnlockSpecificCharacter("archer");
		save.SetSelectedPlayer("archer");
		save.SetQualitySetting(QualityOptionSetting.Fast);
		AudioManager.Instance.SetMutedByUser(true);
		save.setConfig("rounds", 3);
		save.ResaveOptions();
		string quests = Quests();
		Assert.NotEmpty(QuestsManager.Instance.SortedQuests);
		Assert.Equal(420, ReadSave(encrypted).coins);
		// The options screen's sync button merges with the cloud; with the sign-in refused the sync
		// stops before it starts, its callback hears that it failed and the save stays as it was.
		byte[] saved = File.ReadAllBytes(save.SaveDataPath);
		bool? synced = null;
		save.SyncData(success => synced = success, true, true);
		Frames(3);
		Assert.True(synced == false);
		Assert.Equal(saved, File.ReadAllBytes(save.SaveDataPath));
		// Neither it nor the unlock's cloud sync asks anything of the cloud.
		Assert.Equal(cloudRequests, Yodo1Manager.requests.Count(x => x.Contains("Cloud")));

		Reboot(Listen);
		save = SaveManager.Instance;
		Assert.Equal(420, save.Coins);
		Assert.True(save.IsHeroUnlocked("archer"));
		Assert.Equal("archer", save.SelectedPlayer.id);
		Assert.True(AudioManager.Instance.MutedByUser);
		Assert.Equal(QualityOptionSetting.Fast, save.optionSettings.quality);
		Assert.Equal(3, save.getConfig("rounds", 0));
		Assert.Equal(quests, Quests());
		Assert.DoesNotContain("Generating quests for the first time", log);
		Assert.DoesNotContain(log, x => x.StartsWith("Creating save data"));
		Assert.Equal(!encrypted, log.Contains("Load data failed, try to load without decrypt"));
		Assert.Equal(420, ReadSave(true).coins);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData(SaveV1)]
	// One with no unlock map.
	[InlineData("{\"version\":1,\"coins\":1234,\"currentCharacter\":\"archer\"}")]
	public void AnOldVersionSaveIsUpgradedToTheCurrentVersion(string save)
	{
		PutSave(save);
		Boot();

		Assert.Contains("Upgrading old save format to version 2", log);
		Assert.Contains("Upgrading old save format to version 3", log);
		Assert.DoesNotContain(log, x => x.StartsWith("Creating save data"));
		// Version 3 starts the save over (nothing of the old file is carried): no coins, the starting hero.
		SaveDataV2 upgraded = ReadSave(true);
		Assert.Equal(3, upgraded.version);
		Assert.Equal(0, upgraded.coins);
		Assert.True(upgraded.characters["knight"].unlocked);
		Assert.Equal(InterfaceScreenType.StartOfRun, Screen);
		AssertNoExceptions();
	}

	[Fact]
	public void AnUnreadableSaveFileIsReplacedByANewSave()
	{
		PutSave("not a save");
		Boot();

		Assert.Contains(log, x => x.StartsWith("SaveData was unrecoverable"));
		Assert.Contains(log, x => x.StartsWith("Creating save data"));
		Assert.Equal(300, SaveManager.Instance.Coins);
		Assert.Equal(300, ReadSave(true).coins);
		AssertNoExceptions();
	}
}
