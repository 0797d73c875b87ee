/*
 * Event arguments that carry one boolean. The constructor is private, so the two shared instances
 * are the only ones that exist, and callers can compare them by reference.
 */
using System;

internal sealed class BoolEventArgs : System.EventArgs
{
    #region Fields

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public readonly bool Value;

    #endregion

    #region Construction

    private BoolEventArgs(bool defaultValue)
    {
        this.Value = defaultValue;
    }

    #endregion

    #region Static Methods

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly BoolEventArgs False = new BoolEventArgs(false);

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly BoolEventArgs True = new BoolEventArgs(true);

    /// <summary>
    /// Returns the cached True or False instance instead of allocating a new object.
    /// </summary>
    public static BoolEventArgs FromBool(bool value)
    {
        return value ? True : False;
    }

    #endregion
}
