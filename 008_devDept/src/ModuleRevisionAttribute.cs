/*
 * Tags a module with one integer revision, at most once per module, hidden from debugger views.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Module, Inherited = false, AllowMultiple = false)]
internal sealed class ModuleRevisionAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int Revision;

	public ModuleRevisionAttribute(int revision)
	{
		Revision = revision;
	}
}
