using System;

/// <summary>
/// Puts an ItemProperty member in one or more ItemPropertyType groups.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ItemPropertyAttribute : Attribute
{
	public ItemPropertyType Type;

	public ItemPropertyAttribute(ItemPropertyType type)
	{
		Type = type;
	}
}
