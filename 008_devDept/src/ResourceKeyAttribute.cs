/*
 * An attribute for methods and parameters that carries an optional Key string. The parameterless
 * constructor leaves Key null, and only a constructor assigns it.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
internal sealed class ResourceKeyAttribute : Attribute
{
    public ResourceKeyAttribute()
    {
    }

    public ResourceKeyAttribute([Preserve] string key)
    {
        Key = key;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Display]
    public string Key { get; private set; }
}
