using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads objects of [TypeRequired] classes written by DerivedTypeConverterWrite: the "$type"
/// names the class to create (the declared one when it is missing or unknown), and the other
/// members fill it.
/// </summary>
public class DerivedTypeConverterRead : JsonConverter
{
	public override bool CanWrite
	{
		get { return false; }
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType.IsClass && objectType.IsDefined(typeof(TypeRequiredAttribute), true);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
			return null;
		var obj = JObject.Load(reader);
		var type = objectType;
		var typeToken = obj["$type"];
		if (typeToken != null)
		{
			var named = Resolve((string) typeToken, serializer);
			if (named != null && objectType.IsAssignableFrom(named))
				type = named;
			obj.Remove("$type");
		}
		var target = existingValue;
		if (target == null || target.GetType() != type)
		{
			var creator = serializer.ContractResolver.ResolveContract(type).DefaultCreator;
			target = creator != null ? creator() : Activator.CreateInstance(type, true);
		}
		using (var objReader = obj.CreateReader())
			serializer.Populate(objReader, target);
		return target;
	}

	static Type Resolve(string name, JsonSerializer serializer)
	{
		var comma = name.LastIndexOf(", ", StringComparison.Ordinal);
		// The assembly is the part after the last comma outside the generic arguments.
		if (comma > name.LastIndexOf(']'))
		{
			try
			{
				return serializer.SerializationBinder.BindToType(name.Substring(comma + 2), name.Substring(0, comma));
			}
			catch (JsonSerializationException)
			{
			}
		}
		return Type.GetType(name, false);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException("DerivedTypeConverterRead only reads; write with DerivedTypeConverterWrite.");
	}
}
