/*
 * Marks a property with one boolean fixed at construction; the setter is private, so the flag can
 * be read but not changed.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class ToggleAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool enabled;

    public ToggleAttribute(bool enabled)
    {
        SetEnabledFlag(enabled);
    }

    public bool GetEnabledFlag()
    {
        return this.enabled;
    }

    private void SetEnabledFlag(bool value)
    {
        this.enabled = value;
    }
}
