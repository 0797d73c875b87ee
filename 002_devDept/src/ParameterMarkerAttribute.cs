/*
 * Declares an empty attribute that can be applied only to parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterMarkerAttribute : System.Attribute
{
    public ParameterMarkerAttribute()
    {
    }
}
