/*
 * A marker attribute with no members, allowed on classes, structs, enums and interfaces.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
internal sealed class TypeFlagAttribute : System.Attribute
{
}
