/*
 * Marker attribute with no data, applicable only to method parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterFlagAttribute : Attribute
{
    public ParameterFlagAttribute()
    { }
}
