/*
 * Attribute that attaches a fixed tag string to an assembly, and one assembly may carry several of
 * them.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
sealed class AssemblyTagAttribute : Attribute
{
    #region Tag

    readonly string tag;

    [NonLocalized]
    public string Tag { get { return tag; } }

    #endregion

    public AssemblyTagAttribute([NonLocalized] String tag)
    {
        this.tag = tag;
    }
}
