using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Property |
                AttributeTargets.Field |
                AttributeTargets.Parameter)]
internal sealed class LabelAttribute5 : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string label;

	/// <summary>
	/// The label is fixed at construction because the setter is private.
	/// </summary>
	public LabelAttribute5([Preserve] string that)
	{
		Label = that;
	}

	[Preserve]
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
}
