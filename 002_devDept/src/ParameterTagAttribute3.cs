/*
 * A parameter-only attribute that carries an optional string Key. The parameterless constructor
 * leaves Key null, and because the setter is private, Key can be set only through the constructor.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterTagAttribute3 : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string key;

    public ParameterTagAttribute3()
    {
    }

    public ParameterTagAttribute3([NonLocalized, ParameterTagAttribute3] string key)
    {
        Key = key;
    }

    [DebugHidden]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Key
    {
        get { return key; }
        private set { key = value; }
    }
}
