/*
 * Signs in with a device identifier and needs no external login. LoginInternal always reports
 * success, and both GetParams and the login message carry the stored id.
 */
using System;
using UnityEngine;

public class DeviceConnector : SocialConnector
{
	public DeviceConnector() : base(LoginType.DeviceId, "uniq", SystemInfo.deviceUniqueIdentifier)
	{
		// In the editor, a non-empty deviceId on ServerController replaces the device's own
		// identifier. Otherwise the identifier is written again, over whatever the persistent cell
		// loaded.
		if (Application.isEditor && !string.IsNullOrEmpty(ServerController.instance.deviceId))
		{
			this.userId.value = ServerController.instance.deviceId;
		}
		else
		{
			this.userId.value = SystemInfo.deviceUniqueIdentifier;
		}
	}

	public override void LoginInternal(Action<bool> callback)
	{
		callback(true);
	}

	public override object[] GetParams()
	{
		return new object[] { this.userId.value };
	}

	public override void Logout()
	{
	}

	protected override LoginMessage GetMessage()
	{
		return new LoginMessageDevice
		{
			id = this.userId.value
		};
	}

	public override void Link(Action<LinkResponse> linkResponse, bool b)
	{
		this.SendLink(linkResponse, b);
	}

	public virtual bool IsAuthentificated()
	{
		return true;
	}
}
