using System.Diagnostics.CodeAnalysis;
using System;

/// <summary>
/// Assembly-only and repeatable; the secondary name may be null.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyTagAttribute : Attribute
{
    public AssemblyTagAttribute([BindingAttribute2] string primaryName)
    {
        PrimaryName = primaryName;
    }

    public AssemblyTagAttribute([BindingAttribute2] string primaryName, string secondaryName)
    {
        PrimaryName = primaryName;
        SecondaryName = secondaryName;
    }

    [BindingAttribute2]
    public string PrimaryName { get; private set; }

    [AllowNull]
    public string SecondaryName { get; private set; }
}
