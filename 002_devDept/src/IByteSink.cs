/// <summary>
/// Named sink whose accumulated result is copied out into a byte array.
/// </summary>
internal interface IByteSink
{
	void Clear();
	string GetName();
	int CopyResult(byte[] output, int offset);
	int CopyResult(byte[] output);
}
