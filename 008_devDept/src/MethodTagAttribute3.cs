/*
 * Marker attribute with no data, allowed on methods only.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodTagAttribute3 : Attribute
{
	public MethodTagAttribute3()
	{
	}
}
