/*
 * An attribute for methods that carries an optional text label. The parameterless constructor
 * leaves Label null, and only a constructor can set it.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class LabelAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string label;

	[Display]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Label
	{
		get
		{
			return label;
		}
		private set
		{
			label = value;
		}
	}

	public LabelAttribute()
	{
	}

	public LabelAttribute([Preserve] string label)
	{
		Label = label;
	}
}
