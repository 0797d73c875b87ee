/*
 * Parameter-only attribute carrying an optional key; the parameterless constructor leaves Key
 * null, which its AllowNull marking permits.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class AliasAttribute : Attribute
{
	public AliasAttribute()
	{
	}

	public AliasAttribute([NonLocalized] string key)
	{
		Key = key;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[AllowNullAttribute]
	public string Key { get; private set; }
}
