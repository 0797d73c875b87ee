/*
 * Marker attribute for parameters that carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class DiscardAttribute : Attribute
{
	public DiscardAttribute()
	{
	}
}
