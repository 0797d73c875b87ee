namespace devDept.Eyeshot
{
	/// <summary>
	/// Marks the extended items the DWG/DXF translators read and write (BlockEx, TextStyleEx),
	/// kept so files saved with them can still be read.
	/// </summary>
	internal interface IReadWriteDataEx
	{
	}
}
