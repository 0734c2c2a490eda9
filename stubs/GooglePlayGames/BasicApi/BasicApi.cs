// Stand-in for the Google Play Games plugin: the BasicApi types the game and the repo's plugin files name (client configuration, status codes, stats, events, multiplayer).
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public bool IsRequestingAuthCode { get; private set; }
		public bool IsForcingRefresh { get; private set; }
		public bool IsRequestingIdToken { get; private set; }

		public class Builder
		{
			bool requestAuthCode;
			bool forceRefresh;
			bool requestIdToken;

			public Builder RequestServerAuthCode(bool forceRefresh)
			{
				requestAuthCode = true;
				this.forceRefresh = forceRefresh;
				return this;
			}

			public Builder RequestIdToken()
			{
				requestIdToken = true;
				return this;
			}

			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration
			{
				IsRequestingAuthCode = requestAuthCode,
				IsForcingRefresh = forceRefresh,
				IsRequestingIdToken = requestIdToken
			};
		}
	}

	/// <summary>
	/// Only two of the plugin's status codes exist here; the plugin's enum defines further codes,
	/// and these two keep its values.
	/// </summary>
	public enum CommonStatusCodes { Success = 0, InternalError = 8 }

	public enum ResponseStatus { Success = 1, InternalError = -2 }

	public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }

	public class TurnBasedMatch { }
}
