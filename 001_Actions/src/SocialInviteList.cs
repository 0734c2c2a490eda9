/*
 * Popup that lists the connector's friends in a table, with each cell showing the friend's photo
 * and name. Tapping a cell opens a confirmation popup. Accepting sends an invite and reopens the
 * friend list, while declining only reopens the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialInviteList : PopupWindow<SocialConnector> {
	public Tacticsoft.TableView table;
	public Button cancel;

	public override void Fill(SocialConnector connector) {
		var dataSource = new GenericDataSource<SocialUser, InviteFriendCellView>();
		dataSource.dataReactive = connector.GetFriends();
		dataSource.cellPrefab = Resources.Load<GameObject>("Prefabs/UI/friendCell");
		dataSource.fillFactory = (user, view) => {
			// The photo binding is stored in the cell's own connections, so it is tied to the cell
			// and not to the popup.
			view.connections.add = user.photo.Bind(
										sprite => {
											view.icon.sprite = sprite;
		});
			view.text.text = user.userName;
			view.connections.add = view.BindClick( ()=>  {
				PopupController.Show<ConfirmData>(PopupType.Confirm, 
				                                  new ConfirmData(Localization.GetLocale("friendinviteAccept.title"),
				                                                  Localization.GetLocale("friendinviteAccept.text"),
																				 () => {
					// Sends the invite with localized text and title first, then shows the friend
					// list popup again.
					connector.FriendInvite(user, Localization.GetLocale("friendinvite.text"), Localization.GetLocale("friendinvite.title"), false);
					PopupController.Show<SocialConnector>(PopupType.FriendList, connector, true);
				}, 
																				 () => {
					PopupController.Show<SocialConnector>(PopupType.FriendList, connector, true);
				}),
				                                  true);
			});
		};
		table.dataSource = dataSource;
		// The cancel handler goes into the popup's collector, alongside its other connections.
		connectionCollector.add = cancel.BindClick(Hide);
	}
}
