/*
 * Attribute with no data that only marks a method, at most once per method.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
sealed class MarkerAttribute2 : Attribute
{
    public MarkerAttribute2()
        : base()
    {
    }
}
