/*
 * Marker attribute with no data, allowed once per delegate, method, property, field or parameter.
 */
using System;

[AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
internal sealed class UsageTagAttribute : Attribute
{
    public UsageTagAttribute()
    {
    }
}
