/*
 * Attribute that can sit on any target and carries one string, set by the constructor and read
 * back through GetTag.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.All)]
internal sealed class InitTagAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string tag;

    public InitTagAttribute(string value)
    {
        SetTag(value);
    }

    public string GetTag()
    {
        return tag;
    }

    private void SetTag(string value)
    {
        tag = value;
    }
}
