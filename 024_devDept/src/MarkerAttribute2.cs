/*
 * Attribute with no data, usable only on methods and parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
internal sealed class MarkerAttribute2 : Attribute
{
    public MarkerAttribute2()
    {
    }
}
