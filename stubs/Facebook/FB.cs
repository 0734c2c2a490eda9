// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB init, read-permission login and the /me Graph call for a local user set in StandInUser.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	// The local user the stand-in signs in: FB_USER_ID / FB_USER_NAME in the environment, or set here; no id means login is cancelled.
	public static class StandInUser
	{
		public static string Id = Environment.GetEnvironmentVariable("FB_USER_ID");
		public static string Name = Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "Local User";
	}

	public class AccessToken
	{
		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}

		public string TokenString { get; }
		public string UserId { get; }
		public static AccessToken CurrentAccessToken { get; internal set; }
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult { }

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	sealed class Result : IGraphResult, ILoginResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		public string RawResult { get; set; } = "";
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		/// <summary>
		/// Marks the SDK ready and calls back at once, without reaching Facebook.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		// Answers on the next frame, as the real login page does.
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
			EngineHost.NextFrame(() => LogIn(callback));

		static void LogIn(FacebookDelegate<ILoginResult> callback)
		{
			// Permissions are ignored and the token is a local string, not one Facebook issued.
			var result = new Result();
			if (string.IsNullOrEmpty(StandInUser.Id))
			{
				result.Cancelled = true;
				result.RawResult = "{\"cancelled\":true}";
				Debug.Log("[Facebook] login cancelled: no local user is set");
			}
			else
			{
				AccessToken.CurrentAccessToken = new AccessToken("standin-fb-token-" + StandInUser.Id, StandInUser.Id);
				result.AccessToken = AccessToken.CurrentAccessToken;
				result.ResultDictionary["access_token"] = result.AccessToken.TokenString;
				result.ResultDictionary["user_id"] = result.AccessToken.UserId;
				result.RawResult = JsonConvert.SerializeObject(result.ResultDictionary);
			}
			if (callback != null) callback(result);
		}

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		// Answers "/me" (first_name, last_name, id of the local user); other queries get an error.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			// The method is ignored and no Graph request is sent; any query starting with /me,
			// fields included, gets the same id, first_name and last_name.
			var result = new Result();
			if (!IsLoggedIn)
				result.Error = "An active access token must be used to query information about the current user.";
			else if (query.StartsWith("/me"))
			{
				var name = StandInUser.Name ?? "";
				var space = name.IndexOf(' ');
				result.ResultDictionary["id"] = AccessToken.CurrentAccessToken.UserId;
				result.ResultDictionary["first_name"] = space < 0 ? name : name.Substring(0, space);
				result.ResultDictionary["last_name"] = space < 0 ? "" : name.Substring(space + 1);
				result.RawResult = JsonConvert.SerializeObject(result.ResultDictionary);
			}
			else
				result.Error = "Unsupported request: " + query;
			if (callback != null) callback(result);
		}
	}

	public static class Utilities
	{
		public static string ToStringNullOk(this object obj) => obj == null ? "null" : obj.ToString();
	}
}
