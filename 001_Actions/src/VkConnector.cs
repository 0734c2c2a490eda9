/*
 * Wraps the VK plugin as a SocialConnector. The constructor spawns the persistent VkApi prefab and
 * subscribes to its login, access-denied and logout events, which drive the connected, token,
 * userId and profile cells. LoginInternal starts a login and waits on connected. Once logged in,
 * the profile is fetched and its photo downloaded through a lazily created Downloader. Friends are
 * fetched once per login on the first GetFriends call, and a successful invite feeds
 * friendInvited, which triggers the invite reward sync.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using DG.Tweening;
using Facebook.Unity;
using GooglePlayGames;
using Odnoklassniki;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Json = com.playGenesis.VkUnityPlugin.MiniJSON.Json;
using User = Odnoklassniki.OKUserInfo;

public class VkConnector : SocialConnector
{
  /// <summary>
  /// Set when the friends request is sent; LoginInternal, Logout and a failed reply clear it.
  /// </summary>
  private bool friendsRequested;
  private Downloader _downloader;

  public VkConnector() : base(LoginType.Vk, "vk", string.Empty)
  {
    var gameObject = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("VkApi"));
    UnityEngine.Object.DontDestroyOnLoad(gameObject);
    // Shared by the LoggedIn event and the already-logged-in check below, so both paths fill the
    // same state.
    Action loginLogic = () =>
    {
      var vkapi = VkApi.VkApiInstance;
      connected.value = ConnectState.Connected;
      token.value = VkApi.CurrentToken.access_token;
      userId.value = VkApi.CurrentToken.user_id;
      VKRequest friendsRequest = new VKRequest
      {
        url = "users.get?user_id=" + VkApi.CurrentToken.user_id + "&fields=photo_100,sex,bdate,common_count",
        CallBackFunction = resp =>
        {
          // users.get answers with a list for the requested user id; only its first entry is used.
          var respDict = (Dictionary<string, object>) Json.Deserialize(resp.response);
          var list = (List<object>) respDict["response"];
          profile.value = SocialUser.DeserializeVk(list[0]);
          // socialInfo combines the profile id with the age and Gender that SocialUtils derives
          // from bdate and sex.
          socialInfo.value = new SocialProfile(profile.value.id.ToString(), loginType,
            SocialUtils.ParseVkBirthDateToAge(profile.value.bdate),
            SocialUtils.ParseVkSex(profile.value.sex, profile.value.id),
            profile.value.common_count);

          var photoDownload = new DownloadRequest
          {
            url = profile.value.photo_100,
              onFinished = downloadRequest =>
                {
                  var tex = downloadRequest.DownloadResult.texture;
                  profile.value.sprite.value = Sprite.Create(tex,
                    new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
          };
          // The profile sprite is set later, when the download finishes.
          downloader.download(photoDownload);
        }
      };
      vkapi.Call(friendsRequest);
    };
    VkApi.VkApiInstance.LoggedIn += loginLogic;
    VkApi.VkApiInstance.AccessDenied += (sender, error) =>
    {
      connected.value = ConnectState.NotConnected;
      token.value = string.Empty;
      profile.value = null;
    };
    VkApi.VkApiInstance.SubscribeToGlobalErrorEvent(
      (request) => { Debug.LogError("vk error " + request.error); });
    VkApi.VkApiInstance.LoggedOut += () =>
    {
      connected.value = ConnectState.NotConnected;
      token.value = string.Empty;
      userId.value = string.Empty;
      Debug.LogError("logged out");
      profile.value = null;
    };
    // Covers a session that is already active when the connector is built.
    if (VkApi.VkApiInstance.IsUserLoggedIn)
      loginLogic();

    // friendInvited is a field initializer, so it already exists here; each successful invite asks
    // the server for the invite reward.
    friendInvited.Listen(user =>
    {
      GetInviteReward(LoginType.Vk);
    });
  }

  private static void GetInviteReward(LoginType loginType)
  {
    GameController.instance.Sync(new SyncVkInviteReward
    {
      loginType = loginType.ToString()
    });
  }

  protected override LoginMessage GetMessage()
  {
    return new LoginMessageVk
    {
      id = long.Parse(VkApi.CurrentToken.user_id).ToString(),
      token = VkApi.CurrentToken.access_token
    };
  }

  public override void Logout()
  {
    // Resetting the flag and the list makes the next GetFriends call fetch fresh data after
    // another login.
    friendsRequested = false;
    friends.Clear();
    VkApi.VkApiInstance.KillAllReqeusts();
    VkApi.VkApiInstance.Logout();
  }


  public override void Link(Action<LinkResponse> linkResponse, bool force)
  {
    LoginInternal((b1) =>
    {
      if (b1)
        SendLink(linkResponse, force);
    });
  }

  public virtual bool IsAuthentificated()
  {
    return VkApi.VkApiInstance.IsUserLoggedIn;
  }

  private InorganicCollection<SocialUser> friends = new InorganicCollection<SocialUser>();

  public override InorganicCollection<SocialUser> GetFriends()
  {
    // The collection is returned at once and fills only when FriendsReceived runs, so it may still
    // be empty on return.
    if (!friendsRequested)
    {
      friendsRequested = true;
      RequestFriendList();
    }

    return friends;
  }

  private void RequestFriendList()
  {
    VKRequest friendsRequest = new VKRequest
    {
        url = "friends.get?user_id=" + VkApi.CurrentToken.user_id +
              "&type=invite&extended=1&count=101&fields=photo_100",
        CallBackFunction = FriendsReceived
    };
    VkApi.VkApiInstance.Call(friendsRequest);
  }

  private void FriendsReceived(VKRequest arg1)
  {
      // On error the flag is cleared, so the next GetFriends call requests the list again.
      friendsRequested = true;
      if (arg1.error != null)
      {
          Debug.Log("friends received error" + arg1.error);
          friendsRequested = false;
          return;
      }
    var respDict = Json.Deserialize(arg1.response) as Dictionary<string, object>;
    var userDict = (Dictionary<string, object>)respDict["response"];
    var list = (List<object>) userDict["items"];
    foreach (var user in list)
    {
      // Each item is reduced to id, full name and photo URL.
      var vkUser = SocialUser.DeserializeVk(user);
      friends.Add(new SocialUser()
      {
        userId = vkUser.id.ToString(),
        userName = vkUser.first_name + " " + vkUser.last_name,
        photo_100 = vkUser.photo_100
      });
    }

    // The loop covers every entry in friends. vkUser is declared inside it, so each download
    // callback sets the photo of its own friend.
    for (int i = 0; i < friends.Count; i++)
    {
      var vkUser = friends[i];

      var photoDownload = new DownloadRequest
      {
        url = vkUser.photo_100,
        onFinished = downloadRequest =>
        {
          var tex = downloadRequest.DownloadResult.texture;
          vkUser.photo.value = Sprite.Create(tex,
            new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
      };
      downloader.download(photoDownload);
    }
  }

  public Downloader downloader
  {
    get
    {
      if (_downloader != null)
      {
        return _downloader;
      }

      // Created once per connector on first use and kept across scene loads.
      GameObject go = new GameObject("downloader");
      MonoBehaviour.DontDestroyOnLoad(go);
      _downloader= go.AddComponent<Downloader>();
      return _downloader;
    }
  }

  public Stream<SocialUser> friendInvited = new Stream<SocialUser>();

  public override void FriendInvite(SocialUser user, string text, string title, bool onlyCheck = false)
  {
    var inviteRequest = new VKRequest()
    {
      url = string.Format("apps.sendRequest?user_id={0}&text={1}&type=invite&name={2}",
        user.userId, text, title),
      CallBackFunction = req =>
      {
        // Only a successful request notifies listeners, which in turn triggers the reward sync.
        if (req.error == null)
          friendInvited.Send(user);
        else
        {
          Debug.Log("friends invite error" + req.error + " onlyCheck " + onlyCheck);
          // The retry passes onlyCheck as true, so a second failure is logged without opening
          // another window.
          if (onlyCheck == true) return;

          try
          {
            // For error code 17 the response carries a redirect_uri. It is opened in a WebView
            // that closes on reaching the blank page, and when the app regains focus the invite is
            // sent again.
            if (req.error != null && req.error.error_code == "17")
            {
              var respDict = Json.Deserialize(req.response) as Dictionary<string, object>;

              var errorDict = (Dictionary<string, object>) respDict["error"];

              Debug.LogError("friend invite ff " + errorDict);
              var inviteFailWindow = new WebViewRequest()
              {
                NavigateToUrl = errorDict["redirect_uri"].ToString(),
                CloseWhenNavigatedToUrl = "https://oauth.vk.com/blank.html",
                CallbackAction = w => { Debug.LogError("friend invite callback"); }
              };
              WebView.Instance.Add(inviteFailWindow);
              VkApi.VkApiInstance.onPauseFocus = () =>
              {
                Debug.LogError("friend invite " + user + " " + text + " " + title);
                FriendInvite(user, text, title, true);
              };
            }
          }
          catch (Exception e)
          {
            // Missing keys or a malformed response end up here and are only logged.
            Debug.LogError(e.Message);
          }
        }

      }
    };
    VkApi.VkApiInstance.Call(inviteRequest);
  }

  public void GroupJoin(int groupId, Action<bool> onComplete)
  {
    var req = new VKRequest
    {
      url = "groups.join?group_id=" + groupId,
      CallBackFunction = res => { onComplete(res.error == null); }
    };
    VkApi.VkApiInstance.Call(req);
  }


  public override void LoginInternal(Action<bool> callback)
  {
    friends.Clear();
    friendsRequested = false;
    Debug.Log("vk: login");
    // Already connected: success is reported at once without a new login.
    if (connected.value == ConnectState.Connected)
    {
      Debug.Log("vk: connected");
      callback(true);
      return;
    }
    Debug.Log("vk: connecting");
    // Login is started only from NotConnected; a call made while Connecting just joins the wait
    // below.
    if (connected.value == ConnectState.NotConnected)
    {
      connected.value = ConnectState.Connecting;
      VkApi.VkApiInstance.Login();
    }

    // Waits for the first state other than Connecting. LoggedIn sets Connected, while AccessDenied
    // and LoggedOut set NotConnected.
    StreamAPI.Once(connected.Where(connectState => connectState != ConnectState.Connecting))
      .Listen(state => { callback(state == ConnectState.Connected); });
  }

  public override object[] GetParams()
  {
    // The token comes first, then the user id parsed to a number.
    return new object[]
    {
      VkApi.CurrentToken.access_token,
      long.Parse(VkApi.CurrentToken.user_id)
    };
  }
}
