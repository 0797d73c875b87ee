/*
 * Assembly-level attribute that can be applied several times to one assembly. It records a
 * required primary name and an optional secondary name, which stays null under the one-argument
 * constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyTagAttribute : Attribute
{
    public AssemblyTagAttribute([NonLocalized] string primaryName)
    {
        PrimaryName = primaryName;
    }

    public AssemblyTagAttribute([NonLocalized] string primaryName, string secondaryName)
    {
        PrimaryName = primaryName;
        SecondaryName = secondaryName;
    }

    [NonLocalized]
    public string PrimaryName { get; private set; }

    [AllowNull]
    public string SecondaryName { get; private set; }
}
