/*
 * A marker attribute with no data for many kinds of target; KeyAttribute puts it on its name
 * parameter and its Key property.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate | AttributeTargets.GenericParameter)]
internal sealed class NonLocalizedAttribute : Attribute
{
}
