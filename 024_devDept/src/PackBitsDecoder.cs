/// <summary>
/// Expands run-length data. A control byte n from 0 to 127 copies the next n+1 bytes literally, n
/// from 129 to 255 repeats the following byte 257-n times, and 128 ends decoding. For example, the
/// bytes 2, 65, 66, 67, 253, 90 produce 65, 66, 67 followed by 90 four times.
/// </summary>
sealed class PackBitsDecoder : IDataTransform
{
    private readonly bool isComplete = true;
    public bool IsComplete()
    {
        return isComplete;
    }
    public byte[] Transform(System.Collections.Generic.IReadOnlyList<byte> encoding, PropertyMap extraProperties, int prologType)
    {
        using var outputStream = new System.IO.MemoryStream();
        using var writer = new System.IO.BinaryWriter(outputStream);
        int i = 0;
        while (i < encoding.Count)
        {
            byte value = encoding[i];
            if (value == 128)
            {
                break;
            }
            else if (value <= 127) // 0 through 127
            {
                // next n+1 bytes are data
                for (int j = value + 1; j > 0; j--)
                {
                    i++;
                    writer.Write(encoding[i]);
                }

                i++;
            }
            else // 129 through 255
            {
                // copy next byte 257-n times
                int j = 257 - value;
                byte b = encoding[i + 1];
                for (int k = 0; k < j; k++)
                {
                    writer.Write(b);
                }

                i += 2;
            }
        }

        writer.Flush();
        return outputStream.ToArray();
    }
}
