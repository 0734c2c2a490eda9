// Stand-in for the Unity engine: PlayerPrefs, kept as a JSON file ("PlayerPrefs.json") in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JToken> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, JToken> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(loadedFrom)) ?? new Dictionary<string, JToken>()
						: new Dictionary<string, JToken>();
				}
				return values;
			}
		}

		static void Set(string key, JToken value)
		{
			Values[key] = value;
			// Every set rewrites the whole file at once here; Unity keeps changes in memory until
			// Save is called or the application quits normally.
			Save();
		}

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out JToken v) && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? (float)v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? (string)v : defaultValue;

		public static void Save()
		{
			Dictionary<string, JToken> v = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedFrom)));
			File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(v, Formatting.Indented));
		}
	}
}
