	/// <summary>
	/// Wraps a TypedDataWriter built from the source's reader, a name and a reserved byte count,
	/// with one constructor per element type. The data array serves only to pick the element type
	/// through data[0], so it must hold at least one element; an empty array throws
	/// IndexOutOfRangeException. The default character width matches each type's size in bytes: 4
	/// for float and int, 1 for byte, 2 for ushort and 8 for double. GetDescription returns the
	/// writer's name.
	/// </summary>
	internal sealed class BufferAttribute
    {
        public TypedDataWriter Data;
        public BufferAttribute(TextSource source, string name, float[] data, ulong bytesReserved, bool isLineElement = false, bool isPatchElement = false, ulong  dataCharacterWidth = 4)
        {
            Data = new TypedDataWriter(source.GetReader(), name, bytesReserved, isLineElement, isPatchElement);
            // The type comes from the first element's runtime type, which for a float[] is always
            // float.
            Data.SetType(data[0].GetType(), dataCharacterWidth);
        }
        public BufferAttribute(TextSource source, string name, byte[] data, ulong bytesReserved, bool isLineElement = false, bool isPatchElement = false, ulong dataCharacterWidth = 1)
        {
            Data = new TypedDataWriter(source.GetReader(), name, bytesReserved, isLineElement, isPatchElement);
            Data.SetType(data[0].GetType(), dataCharacterWidth);
        }
        public BufferAttribute(TextSource source, string name, int[] data, ulong bytesReserved, bool isLineElement = false, bool isPatchElement = false, ulong  dataCharacterWidth = 4)
        {
            Data = new TypedDataWriter(source.GetReader(), name, bytesReserved, isLineElement, isPatchElement);
            Data.SetType(data[0].GetType(), dataCharacterWidth);
        }
        public BufferAttribute(TextSource source, string name, double[] data, ulong bytesReserved, bool isLineElement = false, bool isPatchElement = false, ulong dataCharacterWidth = 8)
        {
            Data = new TypedDataWriter(source.GetReader(), name, bytesReserved, isLineElement, isPatchElement);
            Data.SetType(data[0].GetType(), dataCharacterWidth);
        }
        public BufferAttribute(TextSource source, string name, ushort[] data, ulong bytesReserved, bool isLineElement = false, bool isPatchElement = false, ulong dataCharacterWidth = 2)
        {
            Data = new TypedDataWriter(source.GetReader(), name, bytesReserved, isLineElement, isPatchElement);
            Data.SetType(data[0].GetType(), dataCharacterWidth);
        }
        public TypedDataWriter GetBuffer()
        {
            return Data;
        }
        public string GetDescription()
        {
            return Data.GetName();
        }
    }
