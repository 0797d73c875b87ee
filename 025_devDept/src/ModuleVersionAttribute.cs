using System;
using System.Collections.Generic;

/// <summary>
/// At most one per module, and not inherited.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
sealed class ModuleVersionAttribute : Attribute
{
#pragma warning disable 1591
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public readonly int Version;
#pragma warning restore 1591

	public ModuleVersionAttribute(int versionNumber)
	{
		Version = versionNumber;
	}
}
