/*
 * Drives the settings popup of a booted game. Each test boots into its own fresh folder, then
 * opens the popup through the main menu's settings button. One test logs into Vk and checks that
 * joining the bear group sets its flag and pays joinReward once. The other logs out of Vk and
 * checks that the invite button opens the friend list and logs one friends error.
 */
using System;
using System.IO;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using Xunit;

/// <summary>The Settings popup, opened as the main menu's settings button opens it.</summary>
[Collection("Game")]
public class SettingsTests
{
	static void Boot()
	{
		// A fresh temp folder per boot keeps saves from earlier tests out.
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N")));
		MainScene.Build();
		Program.Run(5f);
	}

	static SettingsPopup Open()
	{
		// Closing all popups first makes Settings the current popup.
		PopupController.CloseAll();
		MainMenu.inst.settings.onClick.Invoke();
		Program.Run(0.5f);
		Assert.Equal(PopupType.Settings, PopupController.inst.current.value);
		return PopupController.inst.windows.OfType<SettingsPopup>().First();
	}

	[Fact]
	public void JoiningAVkGroupGivesItsRewardOnce()
	{
		Boot();
		var settings = Open();
		var body = GameController.instance.primalBody;
		StandInUser.Id = "1001";
		ServerController.instance.socialConnectors[LoginType.Vk].LoginInternal(ok => { });
		Program.Run(0.5f);
		// Acorns are read after login, so only the join reward is measured.
		var acorns = body.acorn.value;

		settings.bearGroup.onClick.Invoke();
		Program.Run(0.5f);
		Assert.True(body.isJoinBearGroup.value);
		Assert.False(body.isJoinSocialGroup.value);
		Assert.Equal(acorns + GameData.instance.battleDesign.joinReward, body.acorn.value);

		// A second join through a newly opened popup must not pay again.
		Open().bearGroup.onClick.Invoke();
		Program.Run(0.5f);
		Assert.Equal(acorns + GameData.instance.battleDesign.joinReward, body.acorn.value);
		// Clears the id so later tests in the Game collection start logged out.
		StandInUser.Id = null;
	}

	[Fact]
	public void InviteListWithoutVkAsksForTheFriendsOnce()
	{
		Boot();
		ServerController.instance.socialConnectors[LoginType.Vk].Logout();
		using (var log = new ProgressionTests.LogCapture())
		{
			Open().invite.onClick.Invoke();
			Program.Run(1f);
			Assert.Equal(PopupType.FriendList, PopupController.inst.current.value);
			Assert.Single(log.lines, l => l.StartsWith("friends received error"));
		}
		PopupController.CloseAll();
	}
}
