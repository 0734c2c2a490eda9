/*
 * Declares loadPlayerStats, which takes an API client and a bool and returns a pending stats
 * result.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);

    }
}
