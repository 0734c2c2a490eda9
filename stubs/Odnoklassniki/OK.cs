// Stand-in for the Odnoklassniki SDK: OK init, auth and current user for the local user set in StandInUser.
using System;
using UnityEngine;

namespace Odnoklassniki
{
	// The local user the stand-in signs in: OK_USER_ID / OK_USER_NAME in the environment, or set here; no id means auth fails.
	public static class StandInUser
	{
		public static string Id = Environment.GetEnvironmentVariable("OK_USER_ID");
		public static string Name = Environment.GetEnvironmentVariable("OK_USER_NAME") ?? "Local User";
	}

	public class OKUserInfo
	{
		public string uid;
		public string name;
	}

	public static class OK
	{
		public static bool IsInitialized { get; private set; }
		public static string AccessToken { get; private set; }
		public static bool IsLoggedIn => !string.IsNullOrEmpty(AccessToken);

		public static void Init(Action<bool> callback = null)
		{
			IsInitialized = true;
			if (callback != null) callback(true);
		}

		// Answers on the next frame, as the real login page does.
		public static void Auth(Action<bool> callback) => EngineHost.NextFrame(() => SignIn(callback));

		static void SignIn(Action<bool> callback)
		{
			if (string.IsNullOrEmpty(StandInUser.Id))
			{
				Debug.Log("[OK] auth failed: no local user is set");
				callback(false);
				return;
			}
			AccessToken = "standin-ok-token-" + StandInUser.Id;
			callback(true);
		}

		// Answers null when nobody is signed in.
		public static void GetCurrentUser(Action<OKUserInfo> callback)
		{
			callback(IsLoggedIn ? new OKUserInfo { uid = StandInUser.Id, name = StandInUser.Name } : null);
		}

		public static void Logout() => AccessToken = null;
	}
}
