using System;

/// <summary>
/// Marks an organism field that only refers to an organism living elsewhere, so it is not set up,
/// woken and put to sleep as a child of the object holding it.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class NotAChildAttribute : Attribute
{
}
