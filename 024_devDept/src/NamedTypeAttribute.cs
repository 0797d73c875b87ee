using System;

/// <summary>
/// May be applied several times to one class, pairing each name with a target type.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
internal sealed class NamedTypeAttribute : Attribute
{
    public NamedTypeAttribute([BindingAttribute2] string name, [BindingAttribute2] Type targetType)
    {
        Name = name;
        TargetType = targetType;
    }

    [BindingAttribute2]
    public string Name { get; private set; }

    [BindingAttribute2]
    public Type TargetType { get; private set; }
}
