/*
 * Marker attribute with no data that can be applied only to methods.
 */
using System;

[global::System.AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodTagAttribute : System.Attribute
{
    public MethodTagAttribute()
    {
    }
}
