/*
 * Attaches a string key, fixed by the constructor, to a property, field or parameter; one target
 * may carry several.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
internal sealed class KeyAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string key;

	public KeyAttribute([NonLocalized] string name)
	{
		this.Key = name;
	}

	[NonLocalized]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Key
	{
		get
		{
			return key;
		}
		private set
		{
			key = value;
		}
	}
}
