/*
 * A repeatable attribute for methods that carries a text label and an on/off flag; both are fixed
 * at construction because their setters are private.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Method,AllowMultiple = true)]
internal sealed class TagAttribute2 : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool enabled;

    /// <summary>
    /// The one-argument form chains with false, so the flag starts off.
    /// </summary>
    public TagAttribute2([NonLocalized] string text)
        : this(text, false)
    {
    }

    public TagAttribute2([NonLocalized] string text, bool isEnabled)
    {
        Label = text;
        SetEnabled(isEnabled);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [NonLocalized]
    public string Label
    {
        get
        {
            return label;
        }

        private set
        {
            label = value;
        }
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    private void SetEnabled(bool value)
    {
        enabled = value;
    }
}
