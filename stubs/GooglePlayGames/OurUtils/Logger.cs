// Stand-in for the Google Play Games plugin: OurUtils.Logger, the plugin's own debug log.
namespace GooglePlayGames.OurUtils
{
	public static class Logger
	{
		public static void d(string msg) => UnityEngine.Debug.Log("[Play Games Plugin] " + msg);
	}
}
