using System;

/// <summary>
/// May be repeated on assemblies, properties and fields.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class MetadataNoteAttribute : Attribute
{
    public MetadataNoteAttribute([BindingAttribute2] string note)
    {
        Note = note;
    }

    [BindingAttribute2]
    public string Note { get; private set; }
}
