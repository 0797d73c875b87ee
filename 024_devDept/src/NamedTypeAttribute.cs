/*
 * Class attribute that pairs a non-localized name with a type. A class may carry several, one per
 * pair.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
internal sealed class NamedTypeAttribute : Attribute
{
    public NamedTypeAttribute([NonLocalized] string name, [NonLocalized] Type targetType)
    {
        Name = name;
        TargetType = targetType;
    }

    [NonLocalized]
    public string Name { get; private set; }

    [NonLocalized]
    public Type TargetType { get; private set; }
}
