/*
 * An empty attribute with no data, allowed once per target on classes, structs, methods,
 * properties, fields, interfaces, parameters and generic parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
sealed class MarkerAttribute2 : Attribute
{
}
