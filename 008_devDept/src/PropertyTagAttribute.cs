/*
 * Property-only marker attribute that declares no members or data.
 */
using System;
[AttributeUsage(AttributeTargets.Property)]
internal sealed class PropertyTagAttribute : System.Attribute
{
}
