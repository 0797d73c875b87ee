/// <summary>
/// Gives an encoding format, ushort flags and an int code per index.
/// </summary>
internal interface IRecordSource
{
	EncodingFormat GetSource();

	ushort GetFlags();

	int GetCode(int index);
}
