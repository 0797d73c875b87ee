using System.Diagnostics;

internal struct GenericArgumentScope
{
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value1;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public int Value2;
}
