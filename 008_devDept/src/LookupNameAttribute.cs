/*
 * An attribute that can be applied several times to an assembly, property or field; each instance
 * records one name, and both the parameter and the property are marked Preserve.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
sealed class LookupNameAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string name;

	public LookupNameAttribute([Preserve] string name)
	{
		Name = name;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Preserve]
	public string Name
	{
		get { return name; }
		private set { name = value; }
	}
}
