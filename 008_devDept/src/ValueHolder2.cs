using System.Diagnostics;

/// <summary>
/// Immutable wrapper around a single int code.
/// </summary>
[ObfuscatorMarker]
internal struct ValueHolder2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int Code;

	public ValueHolder2(int a)
	{
		this.Code = a;
	}
}
