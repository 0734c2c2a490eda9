// Stand-in for the VK Unity plugin (com.playGenesis.VkUnityPlugin): VkApi logs in the local user set in StandInUser, keeps its token across starts as the plugin does (in PlayerPrefs), and answers the API methods the game calls.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
	// The local user the stand-in logs in: VK_USER_ID (a number) / VK_USER_NAME in the environment, or set here; no id means access is denied.
	// Friends: VK_FRIENDS, "id:First Last" entries separated by commas (friends.get answers them).
	public static class StandInUser
	{
		public static string Id = Environment.GetEnvironmentVariable("VK_USER_ID");
		public static string Name = Environment.GetEnvironmentVariable("VK_USER_NAME") ?? "Local User";
		public static string Friends = Environment.GetEnvironmentVariable("VK_FRIENDS") ?? "";
	}

	public class VKToken
	{
		public string access_token;
		public string user_id;
	}

	public class Error
	{
		public string error_code;
		public string error_msg;

		public override string ToString() => error_code + ": " + error_msg;
	}

	public class VKRequest
	{
		public string url;
		public Action<VKRequest> CallBackFunction;
		public string response;
		public Error error;
	}

	public class VkApi : MonoBehaviour
	{
		static VkApi instance;
		readonly List<Action> pending = new List<Action>();
		Action<VKRequest> globalError;

		// The token of the last login, kept in PlayerPrefs until Logout, so a later start has the session.
		public static VKToken CurrentToken
		{
			get { return new VKToken { access_token = PlayerPrefs.GetString("vk_access_token", null), user_id = PlayerPrefs.GetString("vk_user_id", null) }; }
			private set
			{
				PlayerPrefs.SetString("vk_access_token", value.access_token);
				PlayerPrefs.SetString("vk_user_id", value.user_id);
			}
		}

		public static VkApi VkApiInstance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("VkApi");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<VkApi>();
				}
				return instance;
			}
		}

		public event Action LoggedIn;
		public event Action LoggedOut;
		public event EventHandler<Error> AccessDenied;
		public Action onPauseFocus;

		public bool IsUserLoggedIn => !string.IsNullOrEmpty(CurrentToken.access_token);

		public void SubscribeToGlobalErrorEvent(Action<VKRequest> handler) => globalError += handler;

		// Answers on the next frame, as the real login page does.
		public void Login()
		{
			pending.Add(() =>
			{
				if (string.IsNullOrEmpty(StandInUser.Id))
				{
					if (AccessDenied != null) AccessDenied(this, new Error { error_code = "access_denied", error_msg = "User denied your request" });
					return;
				}
				CurrentToken = new VKToken { access_token = "standin-vk-token-" + StandInUser.Id, user_id = StandInUser.Id };
				if (LoggedIn != null) LoggedIn();
			});
		}

		public void Logout()
		{
			CurrentToken = new VKToken();
			if (LoggedOut != null) LoggedOut();
		}

		public void KillAllReqeusts() => pending.Clear();

		public void Call(VKRequest request) => pending.Add(() => Answer(request));

		/// <summary>
		/// Only four methods get an answer, and the query after '?' is ignored. users.get always
		/// returns the logged-in user and friends.get the VK_FRIENDS list. The VK API, by contrast,
		/// serves any method and honours parameters such as user_ids.
		/// </summary>
		void Answer(VKRequest request)
		{
			var method = request.url.Split('?')[0];
			object response = null;
			if (!IsUserLoggedIn)
				request.error = new Error { error_code = "5", error_msg = "User authorization failed" };
			else if (method == "users.get")
			{
				var name = StandInUser.Name ?? "";
				var space = name.IndexOf(' ');
				// photo_100 is an empty string and sex, bdate and common_count are fixed in this
				// stub. The VK API returns the user's own values for these fields.
				response = new[] { new Dictionary<string, object>
				{
					{ "id", long.Parse(CurrentToken.user_id) },
					{ "first_name", space < 0 ? name : name.Substring(0, space) },
					{ "last_name", space < 0 ? "" : name.Substring(space + 1) },
					{ "photo_100", "" }, { "sex", 0 }, { "bdate", "" }, { "common_count", 0 }
				} };
			}
			else if (method == "friends.get")
			{
				var items = new List<Dictionary<string, object>>();
				foreach (var friend in StandInUser.Friends.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					var parts = friend.Trim().Split(new[] { ':' }, 2);
					var name = parts.Length > 1 ? parts[1].Trim() : "";
					var space = name.IndexOf(' ');
					items.Add(new Dictionary<string, object>
					{
						{ "id", long.Parse(parts[0]) },
						{ "first_name", space < 0 ? name : name.Substring(0, space) },
						{ "last_name", space < 0 ? "" : name.Substring(space + 1) },
						{ "photo_100", "" }
					});
				}
				response = new Dictionary<string, object> { { "count", items.Count }, { "items", items } };
			}
			else if (method == "apps.sendRequest" || method == "groups.join")
				response = 1;
			else
				request.error = new Error { error_code = "3", error_msg = "Unknown method passed" };
			request.response = request.error == null
				? JsonConvert.SerializeObject(new Dictionary<string, object> { { "response", response } })
				: JsonConvert.SerializeObject(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "error_code", int.Parse(request.error.error_code) }, { "error_msg", request.error.error_msg } } } });
			if (request.error != null && globalError != null) globalError(request);
			if (request.CallBackFunction != null) request.CallBackFunction(request);
		}

		void Update()
		{
			var now = pending.ToArray();
			pending.Clear();
			foreach (var a in now) a();
		}

		void OnApplicationFocus(bool focus)
		{
			if (focus && onPauseFocus != null) onPauseFocus();
		}
	}
}
