/*
 * Declares a Result that also exposes the loaded PlayerStats through getPlayerStats.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats_LoadPlayerStatsResult : Common.Api.Result
    {
        PlayerStats getPlayerStats();
    }
}
