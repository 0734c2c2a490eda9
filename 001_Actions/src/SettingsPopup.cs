using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings popup (PopupType.Settings), opened from the main menu, the pause window and ConfirmSocialSaveLoad:
/// the frame rate, linking the account to a social network or to the device, and the VK rewards (friend invites,
/// group joins).
/// </summary>
public class SettingsPopup : PopupWindow<string>
{
	public Text header;
	public Text frameRateText;
	public Toggle frameRate;
	public Text linkText;
	public Button Google;
	public Button Odnoklasniki;
	public Button Vkontakte;
	public Button Fb;
	public Button DeviceId;
	public Text inviteText;
	public Button invite;
	public Text vkGroupText;
	public Button vkGroup;
	public Text bearGroupText;
	public Button bearGroup;
	public Button close;

	public void Awake()
	{
		Localization.Localize(header, "settings.header");
		Localization.Localize(frameRateText, "settings.frameRate");
		Localization.Localize(linkText, "settings.link");
		Localization.Localize(inviteText, "settings.invite");
		Localization.Localize(vkGroupText, "settings.joinGroupVk");
		Localization.Localize(bearGroupText, "settings.joinGroupUs");
		close.ClickStream("TapButton").Listen(AnimationClose);
	}

	public override void Fill(string data)
	{
		var server = ServerController.instance;
		// The toggle is on for the high frame rate; each change applies and saves the rate.
		frameRate.isOn = !InstanceLoader.FpsSettings.IsLowFrameRate();
		connectionCollector.add = frameRate.ToggleStream().Listen(InstanceLoader.FpsSettings.SetFrameRate);

		// Fill runs before the first activation's Awake, so the buttons are paired here.
		var buttonBinding = new Dictionary<LoginType, Button>
		{
			{ LoginType.Gp, Google }, { LoginType.Ok, Odnoklasniki }, { LoginType.Vk, Vkontakte }, { LoginType.Fb, Fb }
		};
		foreach (var pair in buttonBinding)
		{
			SocialConnector connector;
			if (server.socialConnectors.TryGetValue(pair.Key, out connector))
				connectionCollector.add = pair.Value.BindClick(() => server.LinkToSocial(connector, primalBody));
		}
		connectionCollector.add = DeviceId.BindClick(() => server.LinkToDevice(primalBody));

		var vk = (VkConnector)server.socialConnectors[LoginType.Vk];
		connectionCollector.add = invite.BindClick(() => PopupController.Show<SocialConnector>(PopupType.FriendList, vk, true));
		connectionCollector.add = vkGroup.BindClick(() => JoinGroup(vk, SyncVkJoinGroupReward.VK_GROUP_ID));
		connectionCollector.add = bearGroup.BindClick(() => JoinGroup(vk, SyncVkJoinGroupReward.BEAR_GROUP_ID));
	}

	static void JoinGroup(VkConnector vk, int groupId)
	{
		vk.GroupJoin(groupId, ok =>
		{
			if (ok)
				GameController.instance.Sync(new SyncVkJoinGroupReward { groupId = groupId, loginType = vk.loginType.ToString() });
		});
	}
}
