internal static class SharedScratch
{
	private static volatile int zero = 0;

	private static volatile int sink = 0;

	public static void WipeByte(ref byte value)
	{
		value = (byte)zero;
		sink = value;
	}

	public static void WipeInt(ref int value)
	{
		value = zero;
		sink = value;
	}

	public static void WipeLong(ref long value)
	{
		value = zero;
		sink = (int)value;
	}

	public static void WipeChar(ref char value)
	{
		value = (char)zero;
		sink = value;
	}

	public static void ClearRange(System.Array array, int index, int length)
	{
		System.Array.Clear(array, index, length);
	}

	public static void ClearArray(System.Array array)
	{
		ClearRange(array, 0, array.GetLength(0));
	}
}
