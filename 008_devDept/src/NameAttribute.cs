/*
 * Attribute for properties, fields and parameters carrying an optional name. Name is null when the
 * parameterless constructor is used.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
internal sealed class NameAttribute : Attribute
{
    public NameAttribute()
    {
    }

    public NameAttribute([Preserve] string name)
    {
        Name = name;
    }

    [Display]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name { get; private set; }
}
