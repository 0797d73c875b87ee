/// <summary>
/// Describes stream content by item count, raw bytes and total length.
/// </summary>
internal interface IStreamInfo
{
	int GetCount();
	byte[] GetData();
	long GetLength();
}
