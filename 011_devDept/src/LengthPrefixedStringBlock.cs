/*
 * Decodes a stream of UTF-8 strings, each preceded by a length prefix. Every completed string is
 * pushed to Source.udo and counted in Total until Limit is reached. The prefix bytes, the partly
 * built string and the byte counts live in fields, so a prefix or string split across several
 * TransformBlock calls resumes where the previous call stopped.
 */
using System;
using System.Text;
using devDept.Geometry;

internal sealed class LengthPrefixedStringBlock : BlockTransform
{
    protected Boolean readingLength = true;
    protected int lengthBytes = 1;
    protected int lengthBytesRead;
    protected byte[] lengthBuffer = new byte[8];
    protected ulong stringLength;
    protected String currentString;
    protected ulong bytesRead;

    public LengthPrefixedStringBlock(uint u_size, BufferAttribute parent, ulong db)
        : base(u_size, parent, 2, db)
    { }

    public override ulong TransformBlock(byte[] abits, ulong currByte, ulong finalByte)
    {
        // The span between currByte and finalByte is divided by 8 to get whole bytes, and the
        // return value multiplies consumed bytes by 8 back into that unit. A span of 80 gives 10
        // bytes.
        ulong available_length = (finalByte - currByte) / 8;
        ulong bitsHandled = 0;
        // Once Total reaches Limit the loop ends; the remaining bytes are left unconsumed and are
        // not counted in the return value.
        while ((this.Total < this.Limit) && (bitsHandled < available_length))
        {
            if (this.readingLength)
            {
                for (;
                     bitsHandled < available_length && (this.lengthBytesRead == 0 || this.lengthBytesRead < this.lengthBytes);
                     bitsHandled++)
                {
                    int byte_off = (int)bitsHandled;

                    if (this.lengthBytesRead == 0)
                    {
                        // see how many bytes to read for the string length
                        if ((abits[ byte_off ] & 0x01) != 0)
                        {
                            // 2^56 will be enough for string length encoding
                            this.lengthBytes = 8;
                        }
                        else
                        {
                            // one byte encoding (length < 128)
                            this.lengthBytes = 1;
                        }
                    }

                    this.lengthBuffer[ this.lengthBytesRead ] = abits[ byte_off ];
                    byte_off++;
                    this.lengthBytesRead++;
                }

                // we read the length
                if ((this.lengthBytesRead > 0) && (this.lengthBytesRead == this.lengthBytes))
                {
                    // calculate string length
                    switch (this.lengthBytes)
                    {
                        case 1:
                            // A one-byte prefix drops its flag bit, so 0x0A gives length 5, and
                            // lengths run from 0 to 127.
                            this.stringLength = (ulong)(this.lengthBuffer[ 0 ] >> 1);
                            break;

                        default:
                            // An eight-byte prefix is little-endian with the flag bit removed:
                            // bytes 0x03 and 0x01 followed by zeros give 1 + 128 = 129.
                            this.stringLength = ((ulong)this.lengthBuffer[ 0 ] >> 1) +
                                        ((ulong)this.lengthBuffer[ 1 ] << 7) +
                                        ((ulong)this.lengthBuffer[ 2 ] << 15) +
                                        ((ulong)this.lengthBuffer[ 3 ] << 23) +
                                        ((ulong)this.lengthBuffer[ 4 ] << 31) +
                                        ((ulong)this.lengthBuffer[ 5 ] << 39) +
                                        ((ulong)this.lengthBuffer[ 6 ] << 47) +
                                        ((ulong)this.lengthBuffer[ 7 ] << 55);
                            break;
                    }

                    // Leaving the prefix phase clears all prefix state, so the next prefix starts
                    // from an empty buffer with a one-byte width.
                    this.readingLength = false;
                    this.lengthBytes = 1;
                    Array.Clear(this.lengthBuffer, 0, this.lengthBuffer.Length);
                    this.lengthBytesRead = 0;
                    this.currentString = String.Empty;
                    this.bytesRead = 0;
                }
            }

            if (!this.readingLength)
            {
                // A zero-length string still reaches this point, adds nothing, and is emitted at
                // once as an empty string.
                ulong remaining = this.stringLength - this.bytesRead;
                // At most the bytes left in this block are taken, so a long string is built up
                // over several calls.
                ulong length = available_length - bitsHandled;
                if (remaining < length)
                {
                    length = remaining;
                }

                this.currentString += Encoding.UTF8.GetString(abits, (int)bitsHandled, (int)length);
                bitsHandled += length;
                this.bytesRead += length;

                if (this.bytesRead == this.stringLength)
                {
                    // string read complete
                    this.Source.udo(this.currentString);
                    this.Total++;
                    this.readingLength = true;
                    this.lengthBytes = 1;
                    Array.Clear(this.lengthBuffer, 0, this.lengthBuffer.Length);
                    this.lengthBytesRead = 0;
                    this.stringLength = 0;
                    this.currentString = String.Empty;
                    this.bytesRead = 0;
                }
            }
        }

        // The return value counts prefix bytes and string bytes together, times 8.
        return bitsHandled * 8;
    }
}
