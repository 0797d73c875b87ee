/*
 * An attribute for classes and generic parameters that records an access level and an
 * implementation mode. Constructors that leave one out default it to Public or All. Both values
 * are fixed after construction because their setters are private.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.GenericParameter)]
internal sealed class OptionsAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private AccessModifier level;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ImplementationType mode;

    /// <summary>
    /// With no arguments the attribute means Public with All.
    /// </summary>
    public OptionsAttribute() : this(AccessModifier.Public, ImplementationType.All)
    {
    }

    public OptionsAttribute(AccessModifier a) : this(a, ImplementationType.All)
    {
    }

    public OptionsAttribute(ImplementationType b) : this(AccessModifier.Public, b)
    {
    }

    public OptionsAttribute(AccessModifier a, ImplementationType b)
    {
        this.Level = a;
        this.Mode = b;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Exposed]
    public AccessModifier Level
    {
        get { return level; }
        private set { level = value; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Exposed]
    public ImplementationType Mode
    {
        get { return mode; }
        private set { mode = value; }
    }
}
