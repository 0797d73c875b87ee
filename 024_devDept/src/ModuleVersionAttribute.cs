using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

/// <summary>
/// A module may carry this only once.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute: Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int version;

	public ModuleVersionAttribute(int version)
	{
		this.version = version;
	}
}
