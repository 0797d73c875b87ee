/*
 * Attribute for methods and parameters that carries one optional label string, which only the
 * constructors can set.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
internal sealed class LabelAttribute4 : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [AllowNullAttribute]
    public string Label
    {
        get
        {
            return this.label;
        }
        private set
        {
            this.label = value;
        }
    }

    /// <summary>
    /// Leaves Label null, which AllowNull on the property permits.
    /// </summary>
    public LabelAttribute4()
    {
    }

    /// <summary>
    /// Stores the label as given, null included.
    /// </summary>
    public LabelAttribute4([NonLocalized] string label)
    {
        this.Label = label;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;
}
