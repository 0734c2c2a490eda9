using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Writes a dictionary with enum keys as an object keyed by the enum names, and reads it back
/// taking names (in any case) or numbers; a key that names no member of the enum (one renamed or
/// removed since the data was written) is skipped instead of failing the whole read.
/// </summary>
public class DictionaryWithSpecialEnumKeyConverter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		var types = DictionaryTypes(objectType);
		return types != null && types[0].IsEnum;
	}

	static Type[] DictionaryTypes(Type type)
	{
		var dictionary = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>)
			? type
			: type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
		return dictionary == null ? null : dictionary.GetGenericArguments();
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		writer.WriteStartObject();
		foreach (DictionaryEntry entry in (IDictionary) value)
		{
			writer.WritePropertyName(entry.Key.ToString());
			serializer.Serialize(writer, entry.Value);
		}
		writer.WriteEndObject();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
			return null;
		var types = DictionaryTypes(objectType);
		var dictionary = existingValue as IDictionary;
		if (dictionary == null)
		{
			var type = objectType.IsInterface ? typeof(Dictionary<,>).MakeGenericType(types) : objectType;
			dictionary = (IDictionary) Activator.CreateInstance(type);
		}
		var obj = JObject.Load(reader);
		foreach (var property in obj.Properties())
		{
			object key;
			try
			{
				key = Enum.Parse(types[0], property.Name, true);
			}
			catch (ArgumentException)
			{
				continue;
			}
			dictionary[key] = property.Value.ToObject(types[1], serializer);
		}
		return dictionary;
	}
}
