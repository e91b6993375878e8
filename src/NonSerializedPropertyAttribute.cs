using System;

/// <summary>
/// Marks a property that the save files leave out (a computed view of other fields).
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class NonSerializedPropertyAttribute : Attribute
{
}
