/*
 * Marker attribute with no data, for methods and properties.
 */
using System;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
internal sealed class NativeMemberAttribute : Attribute
{
    public NativeMemberAttribute()
    {
    }
}
