using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

[AttributeUsage(
	AttributeTargets.Parameter |
	AttributeTargets.Field |
	AttributeTargets.Property)]
sealed class KeyedBindingAttribute : Attribute
{
	[DebuggerBrowsable(
		DebuggerBrowsableState.Never)]
	string key;
	public KeyedBindingAttribute() { }

	public KeyedBindingAttribute([NonLocalized] string key)
	{
		Key = key;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[AllowNull]
	public string Key
	{
		get { return
		key; }
		private set { key = value; }
	}
}
