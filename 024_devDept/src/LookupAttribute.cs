/*
 * Attribute for properties, fields and parameters holding a key string from its only constructor;
 * AllowMultiple lets one target carry several.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
internal sealed class LookupAttribute : Attribute
{
	public LookupAttribute([NonLocalized] string key)
	{
		Key = key;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NonLocalized]
	public string Key { get; private set; }
}
