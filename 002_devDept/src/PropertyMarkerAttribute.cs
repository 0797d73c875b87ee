/*
 * An empty marker attribute that may be applied only to properties.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class PropertyMarkerAttribute : Attribute
{
	public PropertyMarkerAttribute()
	{
	}
}
