/*
 * Marker attribute with no members that may be placed only on classes.
 */
using System;
[AttributeUsage(AttributeTargets.Class)]
internal sealed class ClassOnlyAttribute : System.Attribute
{
}
