using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using devDept;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Serialization;
using LicenseManager = devDept.LicenseManager;

/// <summary>
/// Buffers incoming bytes and feeds them, bit by bit and one block at a time, to TransformBlock.
/// The buffer always starts on a block boundary after each trim.
/// </summary>
internal abstract class BlockTransform : ColumnSource
{
    protected ulong Total;

    protected ulong Limit;

    protected TypedDataWriter Source;

    protected byte[] buffer;

    protected ulong processedBits;

    protected ulong bufferedBytes;

    protected uint BlockSize;

    protected uint BlockBits;

    protected uint BlockBytes;

    /// <summary>
    /// Receives bytes starting on a block boundary and returns how many bits it consumed, starting
    /// from bitOffset. The count must not exceed bitCount minus bitOffset.
    /// </summary>
    public abstract ulong TransformBlock(byte[] data, ulong bitOffset, ulong bitCount);

    protected BlockTransform(uint elementClass, BufferAttribute attribute, uint blockSize, ulong limit) : base(elementClass)
    {
        this.Limit = limit;
        this.Source = attribute.GetBuffer();
        this.buffer = new byte[1024];
        this.BlockSize = blockSize;
        // BlockBits and BlockBytes describe the same block in bits and bytes; all trimming in this
        // class relies on BlockBits being 8 times BlockBytes.
        this.BlockBits = 8 * blockSize;
        this.BlockBytes = blockSize;
    }

    public override ulong GetProcessedLength()
    {
        return this.Total;
    }

    public override ulong ReadBlock(byte[] data, ulong length)
    {
        ulong remaining = length;
        ulong consumed = 0UL;
        int sourceOffset = 0;
        do
        {
            // The buffer has a fixed 1024 bytes, so one call may need several rounds of fill,
            // transform and trim.
            ulong free = (ulong)(this.buffer.Length - (int)this.bufferedBytes);
            ulong count = Math.Min(remaining, free);
            // A null data array still runs one transform pass over bytes already buffered, which
            // lets pending bits be drained without new input.
            if (count > 0UL && data != null)
            {
                Buffer.BlockCopy(data, sourceOffset, this.buffer, (int)this.bufferedBytes, (int)count);
                this.bufferedBytes += count;
                remaining -= count;
                sourceOffset += (int)count;
            }
            // processedBits is kept below one block by TrimBuffer, so this is normally 0 and the
            // view starts at the buffer head.
            ulong blocks = this.processedBits / this.BlockBits;
            ulong blockStartBits = blocks * this.BlockBits;
            ulong availableBits = this.bufferedBytes * 8UL;
            int start = (int)(blocks * this.BlockBytes);
            int size = this.buffer.Length - start;
            Span<byte> bytes = new Span<byte>(this.buffer, start, size);
            ulong bitOffset = this.processedBits - blockStartBits;
            // Counts bits from the block start, not from processedBits, because the view handed to
            // TransformBlock begins at that block boundary.
            ulong bitCount = availableBits - blockStartBits;
            // ToArray copies the span, so the transform works on a snapshot and cannot write back
            // into the buffer.
            consumed = this.TransformBlock(bytes.ToArray(), bitOffset, bitCount);
            // A transform may never report more bits than are buffered past the current position.
            // Otherwise processedBits would run ahead of bufferedBytes and the trim would compute
            // a negative remainder.
            bool overrun = consumed > availableBits - this.processedBits;
            if (overrun)
            {
                throw new Exception("SHOULD NOT HAPPEN, bitLength exceeds the buffered bits");
            }
            this.processedBits += consumed;
            this.TrimBuffer();
        }
        while (remaining > 0UL && consumed > 0UL);
        // Returns how many input bytes were accepted into the buffer, which can be less than
        // length when the buffer fills and no bits are consumed.
        return length - remaining;
    }

    protected void TrimBuffer()
    {
        // Byte offset of the first block not yet fully consumed; bytes before it are dropped.
        // Example: BlockSize 4 (32 bits), processedBits 70 gives 2 whole blocks, so offset 8.
        int offset = (int)((int)(this.processedBits / this.BlockBits) * (long)this.BlockBytes);
        ulong remaining = this.bufferedBytes - (ulong)offset;
        bool hasRemaining = remaining > 0UL;
        if (hasRemaining)
        {
            Buffer.BlockCopy(this.buffer, offset, this.buffer, 0, (int)remaining);
        }
        this.bufferedBytes = remaining;
        // After the shift the buffer starts on a block boundary, so only the bit position inside
        // the current block is kept. With BlockBits 32, 70 becomes 6.
        this.processedBits %= this.BlockBits;
    }

    public override void WriteDiagnostics(int indent = 0, TextWriter writer = null)
    {
        // Writes to writer without a null check, so callers must pass a writer despite the default
        // value.
        writer.WriteLine(string.Format("{0}eClass:{1,8} ", BlockTransform.Indent(indent), this.ueh));
        writer.WriteLine(string.Format("{0}uRelativeAddress:{1,16} ", BlockTransform.Indent(indent), this.Total));
        writer.WriteLine(string.Format("{0}nStreamSize:{1,16} ", BlockTransform.Indent(indent), this.Limit));
        writer.WriteLine(string.Format("{0}nBitOffset:{1,17} ", BlockTransform.Indent(indent), this.processedBits));
        writer.WriteLine(string.Format("{0}nBitAvail:{1,18} ", BlockTransform.Indent(indent), this.bufferedBytes));
        writer.WriteLine(string.Format("{0}nBitValid:{1,18} ", BlockTransform.Indent(indent), this.BlockSize));
        writer.WriteLine(string.Format("{0}nBitValidSffset:{1,11} ", BlockTransform.Indent(indent), this.BlockBits));
        writer.WriteLine(string.Format("{0}nBitValidAlien4B12Bit0:{1,5} ", BlockTransform.Indent(indent), this.BlockBytes));
        writer.WriteLine(BlockTransform.Indent(indent) + "}");
    }

    public static string Indent(int count)
    {
        return new string(' ', count);
    }
}
