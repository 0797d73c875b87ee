/*
 * Assembly-level attribute that carries one string key. The setter is private, so the value is
 * fixed once the constructor runs, and AllowMultiple lets one assembly carry several keys.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyKeyAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string key;

    public AssemblyKeyAttribute([Bindable] string key)
    {
        this.Key = key;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Bindable]
    public string Key
    {
        get
        {
            return this.key;
        }
        private set
        {
            this.key = value;
        }
    }
}
