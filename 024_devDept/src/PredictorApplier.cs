/*
 * Reverses per-row prediction filters on packed image rows. Predictor 2 is TIFF-style horizontal
 * differencing over 8-bit, 16-bit, 1-bit single-colour or other packed samples. Predictors of 10
 * or more read a PNG filter byte before each row. Rows are read one at a time from a ByteSource,
 * decoded in place against the previous decoded row and appended to a memory stream whose bytes
 * are returned. ReadBits and WriteBits extract and replace sub-byte samples for the generic
 * bit-width case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal static class PredictorApplier
{
    public static byte[] Unfilter(byte[] data, int predictor, int colors, int bitsPerComponent, int columns)
    {
        if (data == null)
        {
            throw new ArgumentNullException(StringTable.GetString(873864318));
        }
        // Predictor 1 means no prediction, and the same array instance is returned, not a copy.
        if (predictor == 1)
        {
            return data;
        }
        int bitsPerPixel = colors * bitsPerComponent;
        // Sizes round up to whole bytes. Three 8-bit colours give 24 bits and 3 bytes per pixel,
        // one 1-bit colour still gives 1 byte per pixel, and 10 columns of 1 bit give a rowLength
        // of (10 + 7) / 8 = 2.
        int bytesPerPixel = (bitsPerPixel + 7) / 8;
        int rowLength = (columns * bitsPerPixel + 7) / 8;
        byte[] row = new byte[rowLength];
        // Starts as all zeros, so on the first row the Up, Average and Paeth cases see zeros
        // above.
        byte[] previousRow = new byte[rowLength];
        // Never filled, so the early return below yields an empty array and drops rows already
        // decoded.
        List<byte> emptyResult = new List<byte>();
        int filter;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
            {
                using (ByteSource source = new ByteSource(data))
                {
                    while (source.aaqc() > 0)
                    {
                        filter = predictor;
                        // For predictors of 10 or more, the row's own filter byte picks the case,
                        // whatever value from 10 upward was passed. Adding 10 maps filter bytes 0
                        // to 4 onto cases 10 to 14, and a byte above 4 matches no case, so that
                        // row is written unchanged. Predictors below 10 other than 1 and 2 also
                        // match no case.
                        if (predictor >= 10)
                        {
                            filter = source.aapt();
                            if (filter == -1)
                            {
                                return emptyResult.ToArray();
                            }
                            filter += 10;
                        }
                        int offset = 0;
                        int count;
                        // Keeps reading until the row is full, since one read may return fewer
                        // bytes than requested. A result of 0 or -1 ends the fill.
                        while (offset < rowLength && (count = source.aapt(row, offset, rowLength - offset)) != -1)
                        {
                            if (count == 0)
                            {
                                break;
                            }
                            offset += count;
                        }
                        switch (filter)
                        {
                            case 2:
                                if (bitsPerComponent == 8)
                                {
                                    // Adds the same byte of the pixel to the left, which is
                                    // already decoded, wrapping at 256. With 3 bytes per pixel,
                                    // [10,20,30,5,5,5] becomes [10,20,30,15,25,35].
                                    for (int j = bytesPerPixel; j < rowLength; j++)
                                    {
                                        int current = (int)row[j] & 255;
                                        int left = (int)row[j - bytesPerPixel] & 255;
                                        row[j] = (byte)(current + left);
                                    }
                                }
                                else if (bitsPerComponent == 16)
                                {
                                    for (int j = bytesPerPixel; j < rowLength; j += 2)
                                    {
                                        // Samples are big-endian byte pairs. Current 0x0001 plus
                                        // left 0x00FF gives 0x0100, written back as 0x01 then
                                        // 0x00, and a carry past 16 bits is dropped.
                                        int current = (((int)row[j] & 255) << 8) + (int)(row[j + 1] & byte.MaxValue);
                                        int left = (((int)row[j - bytesPerPixel] & 255) << 8) + (int)(row[j - bytesPerPixel + 1] & byte.MaxValue);
                                        row[j] = (byte)(current + left >> 8);
                                        row[j + 1] = (byte)(current + left);
                                    }
                                }
                                else if (bitsPerComponent == 1 && colors == 1)
                                {
                                    for (int j = 0; j < rowLength; j++)
                                    {
                                        for (int k = 7; k >= 0; k--)
                                        {
                                            int bit = (int)row[j] >> k & 1;
                                            // The row's first bit has no left neighbour and stays
                                            // as read. Every other bit becomes its XOR with the
                                            // already decoded bit to its left, which comes from
                                            // the previous byte's lowest bit when k is 7.
                                            if (j != 0 || k != 7)
                                            {
                                                int leftBit;
                                                if (k == 7)
                                                {
                                                    leftBit = ((int)row[j - 1] & 1);
                                                }
                                                else
                                                {
                                                    leftBit = ((int)row[j] >> k + 1 & 1);
                                                }
                                                if ((bit + leftBit & 1) == 0)
                                                {
                                                    row[j] = (byte)((int)row[j] & ~(1 << k));
                                                }
                                                else
                                                {
                                                    row[j] = (byte)((int)row[j] | 1 << k);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other widths are packed from the most significant bit. With
                                    // one 4-bit colour, sample 1 sits in byte 0 at shift 8 - 4 - 4
                                    // = 0, its left neighbour sample 0 sits at shift 4, and
                                    // WriteBits wraps the sum to 4 bits.
                                    int sampleCount = columns * colors;
                                    for (int k = colors; k < sampleCount; k++)
                                    {
                                        int targetIndex = k * bitsPerComponent / 8;
                                        int targetShift = 8 - k * bitsPerComponent % 8 - bitsPerComponent;
                                        int leftIndex = (k - colors) * bitsPerComponent / 8;
                                        int leftShift = 8 - (k - colors) * bitsPerComponent % 8 - bitsPerComponent;
                                        int current = ReadBits((int)row[targetIndex], targetShift, bitsPerComponent);
                                        int left = ReadBits((int)row[leftIndex], leftShift, bitsPerComponent);
                                        row[targetIndex] = (byte)WriteBits((int)row[targetIndex], targetShift, bitsPerComponent, current + left);
                                    }
                                }
                                break;
                            case 11:
                                // PNG Sub adds the decoded byte one pixel to the left and leaves
                                // the first pixel's bytes as read.
                                for (int k = bytesPerPixel; k < rowLength; k++)
                                {
                                    int current = (int)row[k];
                                    int left = (int)row[k - bytesPerPixel];
                                    row[k] = (byte)(current + left);
                                }
                                break;
                            case 12:
                                // PNG Up adds the decoded byte directly above it.
                                for (int k = 0; k < rowLength; k++)
                                {
                                    int current = (int)row[k] & 255;
                                    int up = (int)previousRow[k] & 255;
                                    row[k] = (byte)(current + up);
                                }
                                break;
                            case 13:
                                for (int k = 0; k < rowLength; k++)
                                {
                                    int current = (int)row[k] & 255;
                                    // PNG Average adds the floor of the mean of left and above,
                                    // using 0 for the missing left of the first pixel. Left 7 and
                                    // above 10 add 8.
                                    int left = (k - bytesPerPixel < 0) ? 0 : ((int)row[k - bytesPerPixel] & 255);
                                    int up = (int)previousRow[k] & 255;
                                    row[k] = (byte)(current + (left + up) / 2);
                                }
                                break;
                            case 14:
                                for (int l = 0; l < rowLength; l++)
                                {
                                    int current = (int)row[l] & 255;
                                    int left = (l - bytesPerPixel < 0) ? 0 : ((int)row[l - bytesPerPixel] & 255);
                                    int up = (int)previousRow[l] & 255;
                                    int upLeft = (l - bytesPerPixel < 0) ? 0 : ((int)previousRow[l - bytesPerPixel] & 255);
                                    // PNG Paeth predicts left + up - upLeft and adds the nearest
                                    // neighbour, preferring left and then up on ties. With left
                                    // 10, up 20 and upLeft 15, the estimate is 15 and the
                                    // distances are 5, 5 and 0, so upLeft is added.
                                    int estimate = left + up - upLeft;
                                    int leftDistance = Math.Abs(estimate - left);
                                    int upDistance = Math.Abs(estimate - up);
                                    int upLeftDistance = Math.Abs(estimate - upLeft);
                                    if (leftDistance <= upDistance && leftDistance <= upLeftDistance)
                                    {
                                        row[l] = (byte)(current + left);
                                    }
                                    else if (upDistance <= upLeftDistance)
                                    {
                                        row[l] = (byte)(current + up);
                                    }
                                    else
                                    {
                                        row[l] = (byte)(current + upLeft);
                                    }
                                }
                                break;
                            case 10:
                                break;
                        }
                        // Saves the decoded row before writing it, because the next row's Up,
                        // Average and Paeth cases must see decoded values. The filter byte is
                        // never written, so each output row is rowLength bytes.
                        Array.Copy(row, 0, previousRow, 0, rowLength);
                        binaryWriter.Write(row);
                    }
                    return memoryStream.ToArray();
                }
            }
        }
    }

    private static int ReadBits(int value, int shift, int width)
    {
        // Builds a mask of width low bits. Width 4 gives 0xF, so value 0xAB with shift 4 yields
        // 0xA.
        int mask = 1 << width;
        mask--;
        return value >> shift & mask;
    }

    private static int WriteBits(int value, int shift, int width, int bits)
    {
        int mask = 1 << width;
        mask--;
        // Truncates bits to width, clears that field in value and inserts the result. Value 0xAB,
        // shift 0, width 4 and bits 0x13 give 0xA3.
        int masked = bits & mask;
        mask = ~(mask << shift);
        return (value & mask) | (masked << shift);
    }
}
