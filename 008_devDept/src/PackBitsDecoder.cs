/*
 * Expands a PackBits-style run-length byte stream into a new array. It walks the input once with a
 * position index and writes the output into an in-memory stream. Output length comes only from the
 * header bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class PackBitsDecoder : IDecoder
{
    private readonly bool enabled = true;

    public PackBitsDecoder()
    {
    }

    [SpecialName]
    public bool IsEnabled()
    {
        return enabled;
    }

    public byte[] Decode(IReadOnlyList<byte> data, ValueDictionary parameters, int expectedLength)
    {
        using (var memoryStream = new MemoryStream())
        using (var binaryWriter = new BinaryWriter(memoryStream))
        {
            int position = 0;
            while (position < data.Count)
            {
                byte header = data[position];
                // A header of 128 ends decoding even when input bytes remain.
                if (header == 128)
                    break;

                if (header <= 127)
                {
                    // Headers 0 to 127 copy the next header+1 bytes as they are; a short tail is
                    // cut to what is left, e.g. header 5 with only 3 bytes after it copies 3.
                    int literalLength = header + 1;
                    int available = data.Count - position - 1;
                    if (literalLength > available)
                        literalLength = available;

                    // Pre-increment moves position onto each copied byte, so afterwards it rests
                    // on the last one and the next line steps past it.
                    for (int i = literalLength; i > 0; i--)
                        binaryWriter.Write(data[++position]);

                    position++;
                    continue;
                }

                // A repeat header as the last byte has no value to repeat, so decoding stops.
                if (position + 1 >= data.Count)
                    break;

                // Headers 129 to 255 repeat the next byte 257-header times, e.g. 254 gives 3
                // copies and 129 gives 128.
                int count = 257 - header;
                byte repeated = data[position + 1];
                for (int j = 0; j < count; j++)
                    binaryWriter.Write(repeated);

                position += 2;
            }

            binaryWriter.Flush();
            return memoryStream.ToArray();
        }
    }
}
