/*
 * Attribute with no members that can be placed only on methods.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodMarkerAttribute3 : Attribute
{
}
