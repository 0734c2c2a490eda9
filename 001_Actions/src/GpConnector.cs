/*
 * Wraps Google Play Games as a SocialConnector. Init configures the platform to request an id
 * token, which FillUserId decodes to get the user id. LoginInternal authenticates, interactively
 * when needed or silently when a session exists, then fetches a fresh server auth code as the
 * token. Login counts as successful only when that code is non-empty.
 */
using System;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using JWT;
using Newtonsoft.Json.Linq;

public class GpConnector : SocialConnector
{
  public GpConnector() : base(LoginType.Gp, "gp", string.Empty)
  {
  }

  protected override LoginMessage GetMessage()
  {
    return new LoginMessageGp
    {
      token = token.value
    };
  }

  public override void Init()
  {
    var config = new PlayGamesClientConfiguration.Builder()
      .RequestServerAuthCode(false)
      .RequestIdToken()
      .Build();
    PlayGamesPlatform.InitializeInstance(config);
  }


  public override void LoginInternal(Action<bool> callback)
  {
    var platform = PlayGamesPlatform.Instance;
    GooglePlayGames.OurUtils.Logger.d("gp: login");
    if (!platform.IsAuthenticated())
    {
      GooglePlayGames.OurUtils.Logger.d("gp: !Social.localUser.authenticated ");
      platform.Authenticate((b, str) =>
      {
        GooglePlayGames.OurUtils.Logger.d("gp: authen " + b + "  " + str);
        if (b)
        {
          // The display name fills first_name; last_name is left empty.
          profile.value = new SocialUser
          {
            first_name = platform.GetUserDisplayName(),
            last_name = string.Empty,
          };
          platform.GetAnotherServerAuthCode(true, s =>
          {
            GooglePlayGames.OurUtils.Logger.d("gp: get another server auth code " + s);
            token.value = s;
            FillUserId(platform);
            // An empty auth code means failure even when authentication itself succeeded.
            var result = !string.IsNullOrEmpty(token.value);
            connected.value = result ? ConnectState.Connected : ConnectState.NotConnected;
            callback(result);
          });
        }
        else
        {
          connected.value = ConnectState.NotConnected;
          callback(false);
        }
      });
    }
    else
    {
      GooglePlayGames.OurUtils.Logger.d("gp: currently loginned");
      // Already signed in, so authentication runs in silent mode and the auth code is requested in
      // its callback.
      PlayGamesPlatform.Instance.Authenticate(b => { platform.GetAnotherServerAuthCode(true, s =>
      {
        GooglePlayGames.OurUtils.Logger.d("gp: GetAnotherServerAuthCode " + s);
        token.value = s;
        FillUserId(platform);
        var result = !string.IsNullOrEmpty(token.value);
        connected.value = result ? ConnectState.Connected : ConnectState.NotConnected;
        callback(result);
      }); }, true);
    }
  }

  private void FillUserId(PlayGamesPlatform platform)
  {
    try
    {
      var sss = platform.GetIdToken();
      // Decode returns the JWT payload as JSON, and its sub claim becomes userId.
      var json = JsonWebToken.Decode(sss, string.Empty, false);
      var jObject = JObject.Parse(json);
      userId.value = jObject["sub"].ToString();
    }
    catch (Exception e)
    {
      // Any exception from decoding or parsing is only logged, and userId keeps its previous
      // value.
      GooglePlayGames.OurUtils.Logger.d("gp: GetTokenError " + e.Message);
    }
  }

  public override void Logout()
  {
    connected.value = ConnectState.NotConnected;
    userId.value = string.Empty;
    token.value = string.Empty;
    PlayGamesPlatform.Instance.SignOut();
  }

  public override void Link(Action<LinkResponse> linkResponse, bool force)
  {
    // Every link logs in again, which fetches a new server auth code before SendLink runs.
    LoginInternal((b1) =>
    {
      if (b1)
        SendLink(linkResponse, force);
    });
  }


  public override object[] GetParams()
  {
    return new object[] {token.value};
  }
}
