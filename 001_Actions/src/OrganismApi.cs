using System;
using System.Collections.Generic;
using System.Reflection;

public static class OrganismApi
{
	static readonly Dictionary<Type, FieldInfo[]> childFields = new Dictionary<Type, FieldInfo[]>();

	/// <summary>
	/// Brings a whole tree to life from its top: links it (carrier null for a body of its own),
	/// then wakes it and lets it spread.
	/// </summary>
	public static void Arise(this IOrganism organism, IOrganism carrier, IRoot root)
	{
		organism.Setup(carrier, root);
		organism.WakeUp();
		organism.Spread();
	}

	/// <summary>
	/// The organisms the owner's fields hold now, in field order (base class fields first). A
	/// field counts when its declared type is an organism (BioCollection and BioCell included) and
	/// it is not marked [NotAChild]; the framework's own links (carrier, root) never count.
	/// </summary>
	public static List<IOrganism> Children(object owner)
	{
		FieldInfo[] fields;
		var type = owner.GetType();
		if (!childFields.TryGetValue(type, out fields))
		{
			var found = new List<FieldInfo>();
			for (var t = type; t != null && !IsFramework(t); t = t.BaseType)
			{
				var own = new List<FieldInfo>();
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(IOrganism).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(NotAChildAttribute), true))
						own.Add(f);
				}
				found.InsertRange(0, own);
			}
			fields = found.ToArray();
			childFields[type] = fields;
		}
		var children = new List<IOrganism>();
		foreach (var f in fields)
		{
			var child = f.GetValue(owner) as IOrganism;
			if (child != null)
				children.Add(child);
		}
		return children;
	}

	static bool IsFramework(Type t)
	{
		if (!t.IsGenericType)
			return false;
		var def = t.GetGenericTypeDefinition();
		return def == typeof(Organism<,>) || def == typeof(Astray<>);
	}
}
