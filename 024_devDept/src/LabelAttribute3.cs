using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

[System.AttributeUsage(System.AttributeTargets.Parameter)]
internal sealed class LabelAttribute3 : System.Attribute
{
	public LabelAttribute3() : this(null)
	{
	}

	// This is a positional argument
	public LabelAttribute3([NonLocalized] [LabelAttribute3] string text)
	{
		this.Text = text;
	}

	[AllowNull]
	public string Text { get; private set; }
}
