// Stand-in for the Unity engine: the small namespaces the files import (Assertions, Playables, Profiling, Rendering, Networking, Serialization, SocialPlatforms); only these few names.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition)
		{
			if (!condition) Debug.LogError("Assertion failed");
		}
	}
}

namespace UnityEngine.Playables
{
	public class PlayableDirector : Behaviour { }
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		/// <summary>
		/// Both calls do nothing in this stub; Unity records a named profiler sample between
		/// BeginSample and EndSample.
		/// </summary>
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine.Networking
{
	public class UnityWebRequest { }
}

namespace UnityEngine.Serialization
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class FormerlySerializedAsAttribute : System.Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class UserProfile : IUserProfile
	{
		public string userName { get; set; } = "";
		public string id { get; set; } = "";
	}
}
