using System;
using System.Diagnostics;

/// <summary>
/// Attaches a text note to an assembly, property or field.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class NoteAttribute2 : Attribute
{
    public NoteAttribute2([NonLocalized] string text)
    {
        // The private setter keeps the note fixed after construction.
        this.Text = text;
    }

    /// <summary>
    /// Gets the text of the note.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [NonLocalized]
    public string Text { get; private set; }
}
