/*
 * Marker attribute for parameters; it carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterTagAttribute3 : Attribute
{
    public ParameterTagAttribute3()
    {
    }
}
