/*
 * Marker attribute with no members, allowed on classes, methods, properties, fields, events,
 * interfaces, parameters, delegates and generic parameters.
 */
using System;
using System.Runtime.CompilerServices;

[global::System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate | AttributeTargets.GenericParameter)]
internal sealed class PreserveAttribute : System.Attribute
{
    public PreserveAttribute()
    {
    }
}
