/*
 * Marker attribute for parameters only, with no data or behavior.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterTagAttribute2 : Attribute
{
}
