/*
 * Limits BinaryFormatter type resolution to an allow list. BindToType first finds a loaded
 * assembly whose short name matches and asks it for the type. If that fails, it falls back to
 * Type.GetType with the full assembly name. It throws SerializationException when nothing resolves
 * or IsAllowed rejects the type.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

public sealed class MyBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		Type typeToDeserialize = null;

		try
		{
			String assemblyShortName = assemblyName.Split(',')[0];
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach(var ass in assemblies)
			{
				if(ass.FullName.Split(',')[0] == assemblyShortName)
				{
					typeToDeserialize = ass.GetType(typeName);
					break;
				}
			}
		}
		catch(Exception e)
		{
			Logger.Say(e.Message);
		}

		if(typeToDeserialize == null)
		{
			typeToDeserialize = Type.GetType(typeName + ", " + assemblyName);
		}

		if(typeToDeserialize == null || !IsAllowed(typeToDeserialize))
		{
			throw new SerializationException("Type is not allowed: " + typeName);
		}

		return typeToDeserialize;
	}

	/// <summary>
	/// Checks arrays and generic arguments recursively, and delegates always fail. Otherwise the
	/// type passes if it comes from the assembly holding GameData or from UnityEngine, or is a
	/// primitive, enum, string, value type or System.Collections.Generic generic. So
	/// List&lt;Action&gt; fails on its argument.
	/// </summary>
	private static bool IsAllowed(Type type)
	{
		if(type.IsArray)
		{
			return IsAllowed(type.GetElementType());
		}

		if(typeof(Delegate).IsAssignableFrom(type))
		{
			return false;
		}

		if(type.IsGenericType)
		{
			foreach(var arg in type.GetGenericArguments())
			{
				if(!IsAllowed(arg))
				{
					return false;
				}
			}
		}

		var assembly = type.Assembly;
		if(assembly == typeof(GameData).Assembly || assembly == typeof(UnityEngine.Object).Assembly)
		{
			return true;
		}

		if(type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType)
		{
			return true;
		}

		return type.IsGenericType && type.Namespace == "System.Collections.Generic";
	}
}
