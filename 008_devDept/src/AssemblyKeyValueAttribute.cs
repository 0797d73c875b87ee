using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

/// <summary>
/// May appear many times on one assembly. The one-argument constructor leaves SecondValue null.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyKeyValueAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string firstValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string secondValue;

	[Preserve]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string FirstValue
	{
		get
		{
			return firstValue;
		}
		private set
		{
			firstValue = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Display]
	public string SecondValue
	{
		get
		{
			return secondValue;
		}
		private set
		{
			secondValue = value;
		}
	}

	public AssemblyKeyValueAttribute([Preserve] string reason)
	{
		FirstValue = reason;
	}

	public AssemblyKeyValueAttribute([Preserve] string reason, string name)
	{
		FirstValue = reason;
		SecondValue = name;
	}
}
