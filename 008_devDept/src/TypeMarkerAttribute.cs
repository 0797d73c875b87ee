/*
 * Declares a marker attribute, with no arguments, for classes, structs and interfaces.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
internal sealed class TypeMarkerAttribute : Attribute
{
	public TypeMarkerAttribute()
	{
	}
}
