/*
 * Writes [TypeRequired] objects by hand so that each one starts with a "$type" member naming its
 * class, which DerivedTypeConverterRead uses to rebuild that class. Each member is then checked
 * against the contract's ignore, ShouldSerialize, null and default rules before it is written.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Writes each object of a [TypeRequired] class with its type name first ("$type", in the form
/// Json.NET reads), then its members as usual, so lists of a base class keep the derived classes.
/// </summary>
public class DerivedTypeConverterWrite : JsonConverter
{
	public override bool CanRead
	{
		get { return false; }
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType.IsClass && objectType.IsDefined(typeof(TypeRequiredAttribute), true);
	}

	/// <summary>
	/// For a class Foo with no namespace in assembly Game, this gives "Foo, Game", which the reader
	/// splits at the last comma.
	/// </summary>
	public static string TypeName(Type type)
	{
		return type.FullName + ", " + type.Assembly.GetName().Name;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		// The contract is taken from the runtime type, so the derived class's members are written,
		// not only those of the declared base.
		var contract = (JsonObjectContract) serializer.ContractResolver.ResolveContract(value.GetType());
		writer.WriteStartObject();
		writer.WritePropertyName("$type");
		writer.WriteValue(TypeName(value.GetType()));
		foreach (var property in contract.Properties)
		{
			if (property.Ignored || !property.Readable)
				continue;
			if (property.ShouldSerialize != null && !property.ShouldSerialize(value))
				continue;
			var member = property.ValueProvider.GetValue(value);
			// A property's own null setting takes precedence over the serializer's; the default
			// handling check below works the same way.
			if (member == null && (property.NullValueHandling ?? serializer.NullValueHandling) == NullValueHandling.Ignore)
				continue;
			if ((property.DefaultValueHandling ?? serializer.DefaultValueHandling) == DefaultValueHandling.Ignore && IsDefault(member, property.PropertyType))
				continue;
			writer.WritePropertyName(property.PropertyName);
			// A property converter is skipped for a null member, so null goes through the
			// serializer instead.
			if (property.Converter != null && member != null)
				property.Converter.WriteJson(writer, member, serializer);
			else
				serializer.Serialize(writer, member, property.PropertyType);
		}
		writer.WriteEndObject();
	}

	static bool IsDefault(object member, Type type)
	{
		if (member == null)
			return true;
		// A reference type counts as default only when null; a value type is compared with a fresh
		// zero instance, such as int 0 or false.
		return type.IsValueType && member.Equals(Activator.CreateInstance(type));
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		throw new NotSupportedException("DerivedTypeConverterWrite only writes; read with DerivedTypeConverterRead.");
	}
}
