/// <summary>
/// Keeps only the top byte of an int, so 0x12345678 becomes 0x12000000.
/// </summary>
internal static class ByteMaskHelper
{
	public static int MaskHighByte(int value)
	{
		return value & -16777216;
	}
}
