using System;

/// <summary>
/// Marks a view field that refers to an object of the view's own hierarchy: the one at path (a
/// '*' ends in any name), or, with no path, the one named like the field.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AutoReferenceAttribute : Attribute
{
	public string path;

	public AutoReferenceAttribute()
	{
	}

	public AutoReferenceAttribute(string path)
	{
		this.path = path;
	}
}
