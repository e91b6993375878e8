using System;

/// <summary>
/// Marks a property that CloneObject does not copy (a computed view of other fields).
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class NonClonedPropertyAttribute : Attribute
{
}
