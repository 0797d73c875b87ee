/*
 * Marker attribute with no members that can be placed on types, members, parameters and generic
 * parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
internal sealed class AnnotationAttribute : Attribute
{
}
