/*
 * Declares an empty attribute that can be applied only to methods.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodMarkerAttribute : Attribute
{
}
