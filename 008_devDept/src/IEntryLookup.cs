/// <summary>
/// Advance returns a bool; TryResolve maps a byte code and reader to an expression.
/// </summary>
internal interface IEntryLookup
{
	bool Advance();

	bool TryResolve(byte code, ByteReader reader, out Expression2 expression);
}
