/// <summary>
/// Byte enum where None is 0 and Adam7 is 1.
/// </summary>
internal enum InterlaceMethod : byte
{
	None,
	Adam7
}
