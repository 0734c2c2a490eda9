/*
 * Loads GameData from a binary asset bundle and provides JSON serialize, deserialize and clone
 * helpers for game-data objects. getGameData reads the gd.asset bundle from StreamingAssets or
 * through WwwLoader, deserializes its gd text asset with BinaryFormatter limited by MyBinder, then
 * unloads the bundle. saveGameData writes the same binary form to Assets/Raw/gd.bytes.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;

public class GameDataLoader
{
	/// <summary>
	/// Round trip through JSON: members at their default value are omitted on write, so on read the
	/// field initializers stand; a List field set to null comes back as its initializer's new list.
	/// </summary>
	public static T Clone<T>(T obj, bool forceType = false)
	{
		return DeserialzeGameDataObject<T>(SerialzeGameDataObject(obj, forceType));
	}

	/// <summary>
	/// Keeps default values and drops nulls; writes type names only where the runtime type differs
	/// from the declared one.
	/// </summary>
	static readonly JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.Auto,
		Converters = new List<JsonConverter> { new DictionaryWithSpecialEnumKeyConverter() },
		DefaultValueHandling = DefaultValueHandling.Include,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		NullValueHandling = NullValueHandling.Ignore
	};

	/// <summary>
	/// Chosen when forceType is true: writes type names on every object.
	/// </summary>
	static readonly JsonSerializerSettings jsonSerializerSettingsPedantic = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.All,
		Converters = new DictionaryWithSpecialEnumKeyConverter[] { new DictionaryWithSpecialEnumKeyConverter() },
		DefaultValueHandling = DefaultValueHandling.Ignore,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore
	};

	static readonly JsonSerializerSettings jsonDeserializerSettings = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.All,
		Converters = new List<JsonConverter> { new DictionaryWithSpecialEnumKeyConverter() }
	};

	static readonly JsonSerializerSettings jsonSerializerSettingsTyped = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.Auto,
		Converters = new JsonConverter[]
		{
			new DictionaryWithSpecialEnumKeyConverter(),
			new DerivedTypeConverterWrite()
		},
		DefaultValueHandling = DefaultValueHandling.Ignore,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore
	};

	/// <summary>
	/// Used only when soft is true; adds DerivedTypeConverterRead.
	/// </summary>
	static readonly JsonSerializerSettings jsonDeserializerSettingsTyped = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.All,
		Converters = new List<JsonConverter>
		{
			new DictionaryWithSpecialEnumKeyConverter(),
			new DerivedTypeConverterRead()
		},
		PreserveReferencesHandling = Newtonsoft.Json.PreserveReferencesHandling.None,
		NullValueHandling = Newtonsoft.Json.NullValueHandling.Include
	};

	static public String SerialzeGameDataObject(object obj, bool forceType = false)
	{
		return Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, forceType ? jsonSerializerSettingsPedantic : jsonSerializerSettingsTyped);
	}

	static public T DeserialzeGameDataObject<T>(String obj, bool soft = false)
	{
		return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(obj, soft ? jsonDeserializerSettingsTyped : jsonDeserializerSettings);
	}

	static public GameData getGameData()
	{
		GameData res = null;
		byte[] data = null;

		AssetBundle bundle;

		// Remote bundles are used only when a ServerController exists and has useRemoteBundles
		// set.
		if(ServerController.instance == null || !ServerController.instance.useRemoteBundles)
		{
			bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/gd.asset");
		}
		else
		{
			bundle = WwwLoader.GetBundle("gd.asset");
		}

		var obj = bundle.LoadAsset<TextAsset>("gd");

		data = obj.bytes;

		if(data != null)
		{
			MemoryStream stream = new MemoryStream(data);
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			formatter.Binder = new MyBinder();
			// A payload of another type yields null through the as cast.
			res = formatter.Deserialize(stream) as GameData;
		}
		else
		{
			throw new Exception("game data load error");
		}

		// Unload(true) also destroys the loaded TextAsset, so it comes after deserialization.
		bundle.Unload(true);

		return res;
	}

	public static void saveGameData(GameData d)
	{
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
		using(FileStream fs = File.Create("Assets/Raw/gd.bytes"))
		{
			formatter.Serialize(fs, d);
		}
	}
}
