/*
 * Holds the kind, texture coordinate dimension, format and length of a shape header and reads them
 * from a parameter block's buffer, where the block scale decides which fields are present.
 */
using System;

internal sealed class ShapeInfo
{
    int kind, texCoordDimension, format;
    long length;

    public ShapeInfo(int kind, int texCoordDimension, int format, long length)
    {
        this.kind = kind;
        this.texCoordDimension = texCoordDimension;
        this.format = format;
        this.length = length;
    }

    public int GetKind()
    {
        return kind;
    }

    public ShapeInfo Copy()
    {
        return new ShapeInfo(kind, texCoordDimension, format, length);
    }

    public static ShapeInfo Read(ParameterBlock block)
    {
        ByteBuffer buffer = block.GetSource();
        int readKind = buffer.ReadAlignedInt();
        int nTexCoordDim = -1;

        // From scale 9.0 a short dimension follows and must be 1, else the read throws; below 9.0
        // it stays -1. Below 9.5 two more bytes are skipped. Example: scale 9.2 reads int, short,
        // two bytes, byte, uint.
        if (block.GetScale() >= 9.0)
        {
            nTexCoordDim = buffer.ReadAlignedShort();
            if (nTexCoordDim != 1)
            {
                throw new ArgumentException("Unexpected value of nTexCoord " + nTexCoordDim);
            }

            if (block.GetScale() < 9.5)
            {
                // Unused old parameter
                buffer.ReadAlignedBytes(2);
            }
        }

        int readFormat = buffer.ReadAlignedByte();
        long readLength = buffer.ReadAlignedUInt();

        return new ShapeInfo(readKind, nTexCoordDim, readFormat, readLength);
    }

}
