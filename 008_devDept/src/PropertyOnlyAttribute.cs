/*
 * Marker attribute with no members that may be applied only to properties.
 */
using System;
[AttributeUsage(AttributeTargets.Property)]
internal sealed class PropertyOnlyAttribute : System.Attribute
{
}
