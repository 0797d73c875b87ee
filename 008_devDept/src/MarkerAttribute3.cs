/*
 * Marker attribute for properties and parameters; it carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
internal sealed class MarkerAttribute3 : Attribute
{
	public MarkerAttribute3()
	{
	}
}
