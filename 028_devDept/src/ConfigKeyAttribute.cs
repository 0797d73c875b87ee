/*
 * Attribute for fields, parameters and properties that holds an optional string key. The
 * parameterless constructor leaves Key null, and because the setter is private only a constructor
 * can set the key.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
internal sealed class ConfigKeyAttribute : Attribute
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string key;

    public ConfigKeyAttribute()
    {
    }

    public ConfigKeyAttribute([Bindable] string key)
    {
        this.Key = key;
    }

    [CacheHint]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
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
