using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

internal sealed class DataElement
{
    private int valueLength;

    private DeviceKey representation;

    private ByteBuffer stream;

    private int encryptedLength;

    public DataElement(int length, DeviceKey key, int representationCode, ByteBuffer buffer)
    {
        buffer.EnsureAvailable(length);
        valueLength = length;
        representation = key;
        stream = buffer;
    }

    /// <summary>
    /// For compressed input, the buffer must hold compressedLength bytes rather than the value
    /// length. The marker and flag are not stored.
    /// </summary>
    public DataElement(int length, DeviceKey key, int representationCode, long marker, int flag, int compressedLength, ByteBuffer buffer)
    {
        buffer.EnsureAvailable(compressedLength);
        valueLength = length;
        representation = key;
        encryptedLength = compressedLength;
        stream = buffer;
    }

    public DeviceKey GetRepresentation()
    {
        return representation;
    }

    public int GetValueLength()
    {
        return valueLength;
    }

    public int GetEncryptedLength()
    {
        return encryptedLength;
    }

    public ByteBuffer GetStream()
    {
        return stream;
    }

    public static DataElement ReadElement(EntitySnapshot snapshot, bool decompress)
    {
        ByteBuffer buffer = snapshot.GetSource();
        if (snapshot.GetStyle().mlm() && decompress)
        {
            int marker = buffer.ReadCount();
            // The stored count includes the flag byte read next, hence the minus one.
            int compressedLength = buffer.ReadCount() - 1;
            int flag = buffer.ReadByteValue();
            // Only marker 2 with flag 2 is inflated. Any other values fall through to the plain
            // read, with the three header fields already consumed.
            if (marker == 2 && flag == 2)
            {
                byte[] compressed = new byte[compressedLength];
                buffer.ReadBytes(compressed, 0, compressed.Length);
                byte[] data = DataConversion.Decompress(compressed);

                // The decompressed bytes get their own buffer with the same owner and byte order.
                // It is rewound so that parsing starts at the inflated header.
                ByteBuffer decompressedBuffer = ByteBuffer.CreateWithOwner(data.Length, buffer.owner);
                decompressedBuffer.WriteBytes(data, 0, data.Length);
                decompressedBuffer.Rewind();
                decompressedBuffer.SetEndianness(buffer.GetEndianness());
                // Works on a copy of the snapshot, so the caller's snapshot keeps reading from the
                // original buffer.
                EntitySnapshot copy = snapshot.__n53ddab3e537b1cb63cecc834();
                copy.SetSource(decompressedBuffer);
                int length = decompressedBuffer.ReadCount();
                DeviceKey key = DeviceKey.Read(copy);
                int representationCode = decompressedBuffer.ReadByteValue();
                return new DataElement(length, key, representationCode, marker, flag, compressedLength, decompressedBuffer);
            }
        }

        // Argument order is the read order: count, key, then the representation byte.
        return new DataElement(buffer.ReadCount(), DeviceKey.Read(snapshot), buffer.ReadByteValue(), buffer);
    }
}
