/*
 * Base for login providers. Subclasses supply the login message, parameters, login and logout.
 * This class keeps the user id in a persistent cell keyed by socialId plus "Id", holds connection,
 * token and profile cells, and implements linking. SendLink raises the lost-connection flag and
 * starts a coroutine. The coroutine waits for the server, sends a LinkMessage built from the
 * subclass's login message, and hands the first LinkResponse to the caller.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class SocialConnector
{
	public readonly LoginType loginType;

	public Cell<SocialProfile> socialInfo;

	public PersistentStringCell userId;

	public string session;

	public Cell<SocialUser> profile = new Cell<SocialUser>();

	public Cell<bool> isNewId = new BoolCell();

	public CellSafe<ConnectState> connected = new CellSafe<ConnectState>(ConnectState.NotConnected);

	public CellSafe<string> token = new CellSafe<string>();

	/// <summary>
	/// The parameter named deviceId is the login type. For example, socialId "uniq" gives the
	/// persistent key "uniqId", with defaultValue passed to the cell.
	/// </summary>
	protected SocialConnector(LoginType deviceId, string socialId, string defaultValue)
	{
		this.loginType = deviceId;
		this.socialId = socialId;
		string key = socialId + "Id";
		this.userId = new PersistentStringCell(key, defaultValue);
		this.userId.Bind(delegate(string s)
		{
			Debug.Log("social setted id " + socialId + " to " + s);
		});
		this.connected.Bind(delegate(ConnectState state)
		{
			Debug.Log(string.Concat(new object[]
			{
				"social connected ",
				socialId,
				" ",
				state,
				" ",
				Environment.StackTrace
			}));
		});
		// Any stored non-empty id counts as Connected without a login call; an empty id leaves
		// NotConnected.
		this.connected.value = (string.IsNullOrEmpty(this.userId.value) ? ConnectState.NotConnected : ConnectState.Connected);
		this.socialInfo = new Cell<SocialProfile>();
	}

	public string socialId
	{
		get;
		private set;
	}

	public virtual void Init()
	{
	}

	public string LinkedSocialId()
	{
		return this.socialId + "_" + this.userId;
	}

	/// <summary>
	/// A new message comes from GetMessage for each request, with the pending messages attached to
	/// it.
	/// </summary>
	public LoginMessage GetLoginRequest(NetMessage[] messages)
	{
		LoginMessage message = this.GetMessage();
		message.messages = messages;
		return message;
	}

	private IEnumerator WaitConnected(Action<LinkResponse> linkResponse, bool force)
	{
		// Waits a short delay and then for the server connection before sending. The response
		// listener is registered after Send and takes only the first LinkResponse.
		yield return new WaitForSeconds(0.3f);
		yield return new WaitWhile(() => !ServerController.instance.connected.value);
		new LinkMessage
		{
			force = force,
			verifier = this.GetMessage()
		}.Send();
		ServerController.instance.receavedMessages.Where(delegate(NetMessage message)
		{
			return message is LinkResponse;
		}).FirstOnly().Listen(delegate(NetMessage message)
		{
			// Clears the flag raised by SendLink and lets primalBody check for a social reward
			// before the caller sees the response.
			ServerController.instance.needShowLostConnection.value = false;
			LinkResponse linkResponse2 = (LinkResponse)message;
			GameController.instance.primalBody.CheckSocialReward(linkResponse2.linkResult);
			linkResponse(linkResponse2);
		});
		yield break;
	}

	protected void SendLink(Action<LinkResponse> linkResponse, bool force)
	{
		ServerController.instance.needShowLostConnection.value = true;
		// The coroutine runs on GameController, so linking needs that instance and
		// ServerController to exist.
		GameController.instance.StartCoroutine(this.WaitConnected(linkResponse, force));
	}

	public virtual InorganicCollection<SocialUser> GetFriends()
	{
		return new InorganicCollection<SocialUser>();
	}

	public virtual void FriendInvite(SocialUser user, string text, string title, bool onlyCheck = false)
	{
	}

	public void UseSession(string sessionId)
	{
		this.session = sessionId;
	}

	public abstract void LoginInternal(Action<bool> callback);

	public abstract object[] GetParams();

	public abstract void Logout();

	public abstract void Link(Action<LinkResponse> linkResponse, bool b = false);

	protected abstract LoginMessage GetMessage();
}
