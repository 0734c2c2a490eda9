// Stand-in for the Unity engine: Application, SystemInfo, QualitySettings, Screen and Input, all plain settings the host sets.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum TextureFormat { RGBA32 = 4, ETC2_RGBA8 = 47, ATC_RGBA8 = 36 }

	public static class Application
	{
		public static string persistentDataPath { get; set; } = ".";
		public static string streamingAssetsPath { get; set; } = "Assets/StreamingAssets";
		public static string dataPath { get; set; } = "Assets";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get; set; }
		public static bool isMobilePlatform { get; set; } = true;
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.example.game";
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		/// <summary>
		/// Only logs the address here, where Unity opens it in the device's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "device-0001";
		public static int systemMemorySize { get; set; } = 2048;
		/// <summary>
		/// A fixed answer here, whatever the device: only these two formats report support, where
		/// Unity asks the graphics device.
		/// </summary>
		public static bool SupportsTextureFormat(TextureFormat format) => format == TextureFormat.ETC2_RGBA8 || format == TextureFormat.RGBA32;
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static string[] names { get; set; } = { "Low", "Medium", "High" };
		public static int vSyncCount { get; set; }
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => level = Math.Max(0, Math.Min(index, names.Length - 1));
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class Input
	{
		public static bool anyKey { get; set; }
		public static int touchCount { get; set; }
	}
}
