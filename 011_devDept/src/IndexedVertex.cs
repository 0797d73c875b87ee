using MIConvexHull;

internal sealed class IndexedVertex : DefaultVertex
{
	/// <summary>
	/// Hidden from debugger displays; hull computation reads the position, not Index.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Index;
}
