/*
 * An attribute carrying one optional string tag, allowed several times on assemblies, properties
 * and fields. The tag can be set only through the constructor, because the setter is private.
 */
using System;
using System.Diagnostics;

[System.AttributeUsage(System.AttributeTargets.Assembly | System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple = true)]
internal sealed class TagAttribute3 : System.Attribute
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string tagValue;
    /// <summary>
    /// A null tag is stored as given. Both the field and the property are hidden from debugger
    /// views.
    /// </summary>
    public TagAttribute3([NonLocalized] string? tag)
    {
        Tag = tag;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [NonLocalized]
    public string? Tag
    {
        get
        {
            return tagValue;
        }

        private set
        {
            tagValue = value;
        }
    }
}
