// The start's stand-in for the scene parts of the online account jobs: the login selector, the account choice, the overwrite and social-save confirmations and the friend invite list under the PopupController, and the friend cell prefab.
using UnityEngine;
using static Scenes;

public static class Accounts
{
	/// <summary>The account popups of the main scene, wired as the scene held them.</summary>
	public static void Popups(Transform windows)
	{
		Popup<ServerLoginSelector>(windows, PopupType.LoginSelector);
		Popup<ChooseAccountPopup>(windows, PopupType.ChooseAccount);
		Popup<ConfirmOverwritePopup>(windows, PopupType.ConfirmOverwrite).yes.interactable = false; // locked until the word is typed
		Popup<ConfirmSocialSaveLoad>(windows, PopupType.ConfirmSocialSaveLoad);
		Popup<SocialInviteList>(windows, PopupType.FriendList);
		Prefabs.Prefab<InviteFriendCellView>("Prefabs/UI/friendCell");
	}
}
