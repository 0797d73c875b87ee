/*
 * Attribute that stores one integer version on a module, applied at most once and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute2 : Attribute
{
	public readonly int Version;

	public ModuleVersionAttribute2(int version)
	{
		Version = version;
	}
}
