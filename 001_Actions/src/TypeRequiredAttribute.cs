using System;

/// <summary>
/// Marks a base class whose objects are saved with their own type name ($type), so a list of the
/// base type reads back each element as the derived class it was.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
public class TypeRequiredAttribute : Attribute
{
}
