/// <summary>
/// Tags an IdentityKey with an integer Serial and a one-byte Kind, so Kind ranges from 0 to 255.
/// </summary>
internal struct TaggedRecord
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public IdentityKey Key;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Serial;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public byte Kind;
}
