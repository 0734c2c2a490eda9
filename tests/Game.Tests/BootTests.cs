using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Boots the game through the start's own scene code, offline (once a process: other boots share it).</summary>
[Collection("Game")]
public class BootTests
{
	[Fact]
	public void BootBuildsTheBodyFromDesignDataAndSaves()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		Program.Run(5f);

		var body = GameController.instance.primalBody;
		var gd = GameData.instance;
		Assert.NotNull(body);
		Assert.Equal(Math.Min(gd.locations.Count, gd.battleDesign.chapterCount), body.chapters.Count);
		Assert.Equal("TutorNode1", body.chapters[0].markers[0].id);
		Assert.Subset(body.availableCards.Select(c => c.id).ToHashSet(), gd.battleDesign.initialCardSet.Concat(gd.battleDesign.initialPetSet).ToHashSet());
		Assert.True(GameController.instance.loader.loadedScene);

		// Quitting writes the save; the game's own reader (LoadBear's) gives back the same player.
		EngineHost.SendApplicationQuit();
		var saved = PrimalBody.stringToPrimalBody(File.ReadAllText(Path.Combine(Application.persistentDataPath, "bearView.dat")));
		Assert.Equal(body.registerDate.value, saved.registerDate.value);
		Assert.Equal(body.acorn.value, saved.acorn.value);
	}

	[Fact]
	public void OldSaveWithFewerChaptersAndNoTutorialTriggerLoads()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		Program.Run(5f);

		// A save from before version 137: the first chapter done, the second not yet there, no tutorial trigger.
		var save = JObject.Parse(PrimalBody.primalBodyToString(GameController.instance.primalBody));
		save["currentVersion"] = 100;
		((JArray) save["chapters"]).RemoveAt(1);
		foreach (var marker in save["chapters"][0]["markers"])
			marker["progress"]["value"] = (int) MarkerProgress.Complete;
		save.Remove("tutorialCustomTrigger");
		var path = Path.Combine(Application.persistentDataPath, "bearView.dat");
		var kept = File.Exists(path) ? File.ReadAllText(path) : null;
		File.WriteAllText(path, save.ToString());
		try
		{
			MainScene.Build();
			Program.Run(5f);
			var body = GameController.instance.primalBody;
			Assert.Equal(2, body.chapters.Count);
			Assert.All(body.chapters, chapter => Assert.NotNull(chapter.info));
			Assert.True(body.chapters[0].completed.value);
			Assert.True(body.tutorialCustomTrigger.randomExploreTutorial.value);
		}
		finally
		{
			if (kept != null)
				File.WriteAllText(path, kept);
			else
				File.Delete(path);
		}
	}
}

/// <summary>The tests that boot the game or set its statics run one after another, apart from the rest.</summary>
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection
{
}
