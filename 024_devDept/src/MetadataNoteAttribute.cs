/*
 * Attribute that attaches a free-text note to an assembly, property or field, and can be applied
 * several times to one target.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class MetadataNoteAttribute : Attribute
{
    public MetadataNoteAttribute([NonLocalized] string note)
    {
        Note = note;
    }

    [NonLocalized]
    public string Note { get; private set; }
}
