// Stand-in for the Google Play Games plugin: Native.PInvoke.PlatformConfiguration, named by the repo's IClientImpl.
namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration { }
}
