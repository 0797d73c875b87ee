/*
 * Attribute holding one string tag, repeatable on assemblies, properties and fields; the tag is
 * set only by the constructor and is hidden from the debugger display.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class TagAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string tag;
    
    public TagAttribute([NonLocalized]string value)
    {
        Tag = value;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), NonLocalized]
    public string Tag
    {
        get => tag;
        private set => tag = value;
    }
}
