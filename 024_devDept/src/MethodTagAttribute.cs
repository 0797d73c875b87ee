/*
 * Marker attribute for methods only; it carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodTagAttribute : Attribute
{
}
