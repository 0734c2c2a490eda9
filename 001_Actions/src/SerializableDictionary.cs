using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// A dictionary that can sit in the design data: BinaryFormatter needs the serialization
/// constructor of a Dictionary subclass.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
	public SerializableDictionary()
	{
	}

	protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
