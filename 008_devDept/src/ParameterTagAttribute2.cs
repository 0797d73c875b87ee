/*
 * Parameter attribute carrying an optional string tag. The parameterless constructor leaves Tag
 * null; the other sets it once through the private setter.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterTagAttribute2 : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string tagValue;

	public ParameterTagAttribute2()
	{
	}

	public ParameterTagAttribute2([ParameterTagAttribute2] [Preserve] string tag)
	{
		Tag = tag;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Display]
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
