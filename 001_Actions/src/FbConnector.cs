/*
 * Wraps the Facebook SDK as a SocialConnector. Init restores the first and last name into profile
 * when a session already exists. LoginInternal asks for the read permissions, stores the access
 * token and user id, and then requests the name in the background. Link either sends the link
 * straight away with the stored token when forced, or logs in first and sends it once an access
 * token arrives.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FbConnector : SocialConnector
{
  public FbConnector() : base(LoginType.Fb, "fb", string.Empty)
  {
  }

  protected override LoginMessage GetMessage()
  {
    return new LoginMessageFb
    {
      token = token.value
    };
  }

  public override void Init()
  {
    FB.Init(() =>
    {
      if (FB.IsLoggedIn)
      {
        // The name is stored only if the session is still logged in when the Graph reply comes
        // back.
        FB.API("/me?fields=first_name,last_name", HttpMethod.GET, result =>
        {
          if (result.Error == null && FB.IsLoggedIn)
            profile.value = new SocialUser
            {
              first_name = result.ResultDictionary["first_name"].ToString(),
              last_name = result.ResultDictionary["last_name"].ToString()
            };
        });
      }
    });
  }


  public override void LoginInternal(Action<bool> callback)
  {
    var permissions = new List<string>
    {
      "public_profile",
      "email",
      "user_friends",
    };
    FB.LogInWithReadPermissions(permissions, result =>
    {
      // A cancelled dialog or any error string counts as failure and leaves the connector
      // NotConnected.
      if (FB.IsLoggedIn && !result.Cancelled && string.IsNullOrEmpty(result.Error))
      {
        connected.value = ConnectState.Connected;
        token.value = result.AccessToken.TokenString;
        userId.value = result.AccessToken.UserId;
        FB.API("/me?fields=first_name,last_name", HttpMethod.GET, graphResult =>
        {
          Debug.LogError("graph result " + graphResult.Error + " " + FB.IsLoggedIn + graphResult.RawResult +
                         "  ~~" + graphResult.ResultDictionary.FormatEach(pair => pair.Key + ":" + pair.Value));
          if (graphResult.Error == null && FB.IsLoggedIn)
          {
            profile.value = new SocialUser
            {
              first_name = graphResult.ResultDictionary["first_name"].ToString(),
              last_name = graphResult.ResultDictionary["last_name"].ToString()
            };
            Debug.LogError("logged with " + profile.value.first_name + " " + profile.value.last_name);
          }
        });
      }
      else
      {
        connected.value = ConnectState.NotConnected;
      }

      // The callback fires right after the Graph request is sent, so profile may still be empty
      // when callers run; it fills in later.
      callback(connected.value == ConnectState.Connected);
    });
  }


  public override void Logout()
  {
    FB.LogOut();
    token.value = string.Empty;
    userId.value = string.Empty;
    connected.value = ConnectState.NotConnected;
  }

  public override void Link(Action<LinkResponse> linkResponse, bool force)
  {
    // With force set, the dialog is skipped and SendLink uses whatever token is already stored.
    if (force)
    {
      SendLink(linkResponse, force);
      return;
    }
    var permissions = new List<string>
    {
      "public_profile",
      "email",
      "user_friends",
    };
    FB.LogInWithReadPermissions(permissions, result =>
    {
      Debug.Log("fb link cancelled:" + result.Cancelled + " error:'" + result.Error + "'");
      // Without a logged-in session, an empty error and an access token, nothing is sent and
      // linkResponse is not called.
      if (FB.IsLoggedIn && string.IsNullOrEmpty(result.Error) && result.AccessToken != null)
      {
        connected.value = ConnectState.Connected;
        var accessToken = result.AccessToken.TokenString;
        token.value = accessToken;
        userId.value = result.AccessToken.UserId;
        SendLink(linkResponse, force);
      }
    
    });
  }

  public virtual bool IsAuthentificated()
  {
    return FB.IsLoggedIn;
  }

  public override object[] GetParams()
  {
    return new object[] {token.value};
  }
}
