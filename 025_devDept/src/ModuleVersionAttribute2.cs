/*
 * Tags a module with one integer version, set once by the constructor and hidden from the
 * debugger's variable display.
 */
using System;
using System.Diagnostics;

/// <summary>
/// At most one instance per module, and it is not inherited.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleFlag]
internal sealed class ModuleVersionAttribute2 : Attribute
{
    #region Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public readonly int Version;
    #endregion

    #region Constructors and Destructors
    public ModuleVersionAttribute2(int version)
    {
        this.Version = version;
    }
    #endregion
}
