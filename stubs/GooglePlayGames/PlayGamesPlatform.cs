// Stand-in for the Google Play Games plugin: PlayGamesPlatform signs in the local user set in StandInUser and hands out its auth code and ID token.
using System;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json;
using UnityEngine;

namespace GooglePlayGames
{
	// The local user the stand-in signs in: GP_USER_ID / GP_USER_NAME in the environment, or set here; no id means sign-in fails.
	public static class StandInUser
	{
		public static string Id = Environment.GetEnvironmentVariable("GP_USER_ID");
		public static string Name = Environment.GetEnvironmentVariable("GP_USER_NAME") ?? "Local User";
	}

	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;
		readonly PlayGamesClientConfiguration configuration;
		string userId;
		int authCodes;

		PlayGamesPlatform(PlayGamesClientConfiguration configuration) { this.configuration = configuration; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null) InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (instance == null) instance = new PlayGamesPlatform(configuration);
		}

		public bool IsAuthenticated() => userId != null;

		public void Authenticate(Action<bool> callback, bool silent) => Authenticate((ok, message) => callback(ok));

		// Answers on the next frame, as the real sign-in page does.
		public void Authenticate(Action<bool, string> callback) => EngineHost.NextFrame(() => SignIn(callback));

		void SignIn(Action<bool, string> callback)
		{
			if (string.IsNullOrEmpty(StandInUser.Id))
			{
				OurUtils.Logger.d("Authentication canceled: no local user is set");
				callback(false, "Authentication canceled");
				return;
			}
			userId = StandInUser.Id;
			callback(true, string.Empty);
		}

		public string GetUserDisplayName() => IsAuthenticated() ? StandInUser.Name : string.Empty;

		// A fresh one-time code for the signed-in user (null when nobody is signed in).
		public void GetAnotherServerAuthCode(bool reAuthenticate, Action<string> callback)
		{
			callback(IsAuthenticated() ? "standin-gp-authcode-" + userId + "-" + (++authCodes) : null);
		}

		// A compact HS256 JWT (signed with an empty key) whose sub claim is the user id; null unless the configuration asked for it.
		public string GetIdToken()
		{
			if (!IsAuthenticated() || !configuration.IsRequestingIdToken) return null;
			var header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
			var payload = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { iss = "accounts.google.com", sub = userId, name = StandInUser.Name })));
			byte[] signature;
			using (var hmac = new HMACSHA256(new byte[0]))
				signature = hmac.ComputeHash(Encoding.UTF8.GetBytes(header + "." + payload));
			return header + "." + payload + "." + Base64Url(signature);
		}

		static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

		public void SignOut() => userId = null;
	}

	public class PlayGamesUserProfile
	{
		public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
		{
			userName = displayName;
			id = playerId;
			AvatarURL = avatarUrl;
		}

		public string userName { get; }
		public string id { get; }
		public string AvatarURL { get; }
	}

	public interface TokenClient { }
}
