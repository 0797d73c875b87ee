/*
 * A marker attribute with no data, allowed only on methods and properties.
 */
using System;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
internal sealed class TrackedAttribute : Attribute
{
    public TrackedAttribute()
    {
    }
}
