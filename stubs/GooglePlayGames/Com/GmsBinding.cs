// Stand-in for the Google Play Games plugin's Android binding (Com.Google.Android.Gms): the types the repo's Com/ files name.
namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient { }

	public class PendingResult<R> { }

	public class Status { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats { }

	public class Stats_LoadPlayerStatsResultObject { }
}
