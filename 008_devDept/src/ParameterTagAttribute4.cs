/*
 * Marker attribute with no data, allowed on parameters only.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterTagAttribute4 : Attribute
{
	public ParameterTagAttribute4()
	{
	}
}
