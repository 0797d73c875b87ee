using System;
using System.Diagnostics;

/// <summary>
/// AllowMultiple lets one member carry several keys.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
internal sealed class LookupAttribute : Attribute
{
	public LookupAttribute([BindingAttribute2] string key)
	{
		Key = key;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[BindingAttribute2]
	public string Key { get; private set; }
}
