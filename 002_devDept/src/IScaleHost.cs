/// <summary>
/// Reports a format kind, flag bits and an index for a length.
/// </summary>
internal interface IScaleHost
{
	FormatKind GetFormat();
	ushort GetFlags();
	int GetIndex(int length);
}
