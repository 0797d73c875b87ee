/*
 * Attribute that attaches a string tag to an assembly. Several may be applied, and each tag is
 * fixed at construction through the private setter.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyTagAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string tagValue;

	public AssemblyTagAttribute([Preserve] string tag)
	{
		Tag = tag;
	}

	[Preserve]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Tag
	{
		get
		{
			return tagValue;
		}
		private set
		{
			tagValue = value;
		}
	}
}
