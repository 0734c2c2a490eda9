/*
 * Wraps the Odnoklassniki SDK as a SocialConnector. Login authenticates, then fetches the current
 * user to fill token and userId before reporting success, and linking reuses that login before
 * sending the link request. ThreadSafeLog passes any object through the Play Games debug logger,
 * using Facebook's null-tolerant string conversion.
 */
using System;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using JWT;
using Newtonsoft.Json.Linq;
using Odnoklassniki;
using UnityEngine;

public class ThreadSafeLog
{
  public static void Say(object obj)
  {
    GooglePlayGames.OurUtils.Logger.d(Facebook.Unity.Utilities.ToStringNullOk(obj));
  }
}

public class OkConnector : SocialConnector
{
  public OkConnector() : base(LoginType.Ok, "ok", string.Empty)
  {
  }

  protected override LoginMessage GetMessage()
  {
    return new LoginMessageOk
    {
      token = token.value
    };
  }

  public override void Init()
  {
    OK.Init(success => { Debug.Log("ok: init success " + success); });
  }


  public override void LoginInternal(Action<bool> callback)
  {
    Debug.Log("ok: auth ");
    // Success is reported only from inside the GetCurrentUser callback, so callers see true only
    // after token and userId hold the new values.
    OK.Auth(success =>
    {
      Debug.Log("ok: auth success " + success);
      connected.value = success ? ConnectState.Connected : ConnectState.NotConnected;
      if (success)
      {
        Debug.Log("ok: success auth");
        OK.GetCurrentUser(info =>
        {
          Debug.Log("ok: get current user on login " + info.uid + OK.AccessToken);
          token.value = OK.AccessToken;
          userId.value = info.uid;
          connected.value = ConnectState.Connected;
          callback(true);
        });
      }
      else
      {
        connected.value = ConnectState.NotConnected;
        Debug.Log("ok: auth fail");
        callback(false);
      }
    });
  }

  public override void Logout()
  {
    Debug.Log("ok: logout");
    OK.Logout();
    connected.value = ConnectState.NotConnected;
    userId.value = string.Empty;
  }

  public override void Link(Action<LinkResponse> linkResponse, bool force)
  {
    Debug.Log("ok: link");
    // SendLink runs only when login succeeds; after a failed login it is not called.
    LoginInternal((b1) =>
    {
      if (b1)
        SendLink(linkResponse, force);
    });
  }

  public virtual bool IsAuthentificated()
  {
    return OK.IsLoggedIn;
  }

  public override object[] GetParams()
  {
    return new object[] {token.value};
  }
}
