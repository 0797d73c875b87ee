/// <summary>
/// Read takes an aligned int count, then that many aligned bytes, and builds a header from them.
/// </summary>
internal sealed class ExtendedHeader
{
	public ExtendedHeader(int major, byte[] minor)
	{
	}

	public static ExtendedHeader Read(ParameterBlock execReader)
	{
		ByteBuffer source = execReader.GetSource();
		int major = source.ReadAlignedInt();
		byte[] minor = source.ReadAlignedBytes(major);
		return new ExtendedHeader(major, minor);
	}
}
