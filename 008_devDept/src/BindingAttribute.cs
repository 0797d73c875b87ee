using System;
using System.Diagnostics;

/// <summary>
/// AllowMultiple lets one class carry several name and type bindings.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
internal sealed class BindingAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type targetType;

    /// <summary>
    /// Both values are fixed here; the property setters are private, so they cannot change after
    /// construction.
    /// </summary>
    public BindingAttribute([Preserve] string name, [Preserve] Type targetType)
    {
        Name = name;
        TargetType = targetType;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Preserve]
    public string Name
    {
        get
        {
            return name;
        }
        private set
        {
            name = value;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Preserve]
    public Type TargetType
    {
        get
        {
            return targetType;
        }
        private set
        {
            targetType = value;
        }
    }
}
