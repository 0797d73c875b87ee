/*
 * Buffers and pads data for a block cipher, and supplies the byte-level helpers around it.
 * BlockPaddingStream collects input into a one-block buffer, passes full blocks to an
 * ICipherTransform, and adds or removes padding through an IStreamFlusher in FinishBlocks.
 * LengthPrefixedDecoder inverts data whose first four bytes hold a payload length.
 * CipherProviderFactory picks a verified file-backed store and falls back to memory. ResourceCache
 * reads length-prefixed blobs through reflected calls, and Ascii85Decoder turns Ascii85 text back
 * into bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
/// <summary>
/// Buffer always holds one cipher block, and BufferOffset is how many bytes of it are filled. Call
/// Configure before processing, then ProcessBlocks any number of times, then FinishBlocks once.
/// </summary>
internal sealed class BlockPaddingStream : BlockTransformBase {    private readonly IStreamFlusher padding;
    public BlockPaddingStream(ICipherTransform a, IStreamFlusher b) {        Cipher = a;        padding = b;        Buffer = new byte[a.GetBlockSize()];        BufferOffset = 0;    }
    /// <summary>
    /// Pkcs7Padding is the padding used when the caller gives none.
    /// </summary>
    public BlockPaddingStream(ICipherTransform a) : this(a, new Pkcs7Padding()) {
    }
    /// <summary>
    /// State is cleared before the cipher is reconfigured, so bytes left from an earlier run are
    /// not mixed into the next one.
    /// </summary>
    public override void Configure(bool a, CipherOptions b) {        ForEncryption = a;        Reset();        padding.Flush();        Cipher.Configure(a, b);    }
    /// <summary>
    /// Counts the buffered bytes too. With a 16-byte block, 5 buffered and 20 new give 25, which
    /// rounds up to 32. An exact multiple gains one extra block when encrypting, which is room for
    /// a full block of padding.
    /// </summary>
    public override int GetEncryptedLength(int a) {        int b = a + BufferOffset;        int c = b % Buffer.Length;        if (c == 0) {            if (ForEncryption) {                return b + Buffer.Length;            }            return b;        }        return b - c + Buffer.Length;    }
    /// <summary>
    /// This is the output ProcessBlocks can produce now. With 16-byte blocks, 25 gives 16. An exact
    /// 32 also gives 16, because one full block is always held back for FinishBlocks.
    /// </summary>
    public override int GetDecryptedLength(int a) {        int b = a + BufferOffset;        int c = b % Buffer.Length;        if (c == 0) {            return b - Buffer.Length;        }        return b - c;    }
    /// <summary>
    /// Returns the number of bytes written to d. A negative count is rejected.
    /// </summary>
    public override int ProcessBlocks(byte[] a, int b, int c, byte[] d, int e) {        if (c < 0) {
            throw new ArgumentException(StringResources.GetString(923161910));
        }
        // The output-space check uses the decrypted length in both directions, which is the most
        // this call writes.
        int f = GetBlockSize();        int g = GetDecryptedLength(c);        if (g > 0 && e + g > d.Length) {            throw new CryptoException(StringResources.GetString(923161868));
        }
        int h = 0;
        // The buffer is topped up and transformed first. After that, whole blocks go straight from
        // the input while more than one block remains. The strict comparison leaves the final full
        // block buffered, so decryption can strip its padding later.
        int i = Buffer.Length - BufferOffset;        if (c > i) {            Array.Copy(a, b, Buffer, BufferOffset, i);            h += Cipher.TransformBlock(Buffer, 0, d, e);            BufferOffset = 0;            c -= i;            b += i;            while (c > Buffer.Length) {                h += Cipher.TransformBlock(a, b, d, e + h);                c -= f;                b += f;            }        }
        // The remaining 1 to BlockSize bytes, or all of them when the input did not fill the
        // buffer, wait in Buffer for the next call.
        Array.Copy(a, b, Buffer, BufferOffset, c);        BufferOffset += c;        return h;    }
    /// <summary>
    /// Returns the bytes written at a[b]. Every path, thrown or not, ends by resetting the buffer
    /// state.
    /// </summary>
    public override int FinishBlocks(byte[] a, int b) {        int c = Cipher.GetBlockSize();        int d = 0;
        // When encrypting, a full buffer is flushed first and needs room for two blocks.
        // padding.WriteBlock then fills the buffer from BufferOffset, and that padded block is
        // transformed. An empty buffer therefore yields one whole block of padding.
        if (ForEncryption) {            if (BufferOffset == c) {                if (b + 2 * c > a.Length) {                    Reset();                    throw new CryptoException(StringResources.GetString(923161868));
                }                d = Cipher.TransformBlock(Buffer, 0, a, b);                BufferOffset = 0;            }            padding.WriteBlock(Buffer, BufferOffset);            d += Cipher.TransformBlock(Buffer, 0, a, b + d);            Reset();        }        else {            if (BufferOffset == c) {                d = Cipher.TransformBlock(Buffer, 0, Buffer, 0);                BufferOffset = 0;            }            else {                Reset();                throw new CryptoException(StringResources.GetString(923161059));
            }
            // Decrypting needs exactly one full block, which is decrypted in place. ReadBlock
            // returns how many padding bytes to drop, and only the rest is copied out.
            try {                d -= padding.ReadBlock(Buffer);                Array.Copy(Buffer, 0, a, b, d);            }            finally {                Reset();            }        }
        return d;    }
}
/// <summary>
/// An attribute with no members that carries itself as its own mark.
/// </summary>
[Marker]internal sealed class MarkerAttribute : global::System.Attribute {    public MarkerAttribute() {
    }
}
/// <summary>
/// The base stream that the decoder reads from. Seek takes an int origin where a .NET stream takes
/// an enum.
/// </summary>
internal abstract class ByteStream : IDisposable {    public abstract bool CanRead();
    public abstract bool CanSeek();
    public abstract bool CanWrite();
    public abstract long GetLength();
    public abstract long GetPosition();
    public abstract void SetLength(long p0);
    public abstract void Flush();
    public abstract long Seek(long p0, int p1);
    public abstract void SetPosition(long p0);
    public abstract int Read(byte[] p0, int p1, int p2);
    public abstract void Write(byte[] p0, int p1, int p2);
    protected ByteStream() {
    }
    /// <summary>
    /// Dispose and Close share one path, and both suppress finalization after release.
    /// </summary>
    public virtual void Close() {        ReleaseResources(true);        GC.SuppressFinalize(this);    }
    public void Dispose() {
        Close();
    }
    protected virtual void ReleaseResources(bool a) {    }
    /// <summary>
    /// Returns -1 when Read yields nothing, otherwise the byte as 0 to 255.
    /// </summary>
    public virtual int ReadByte() {        byte[] a = new byte[1];        if (Read(a, 0, 1) == 0) {            return -1;        }        return a[0];    }
    public virtual void WriteByte(byte a) {        byte[] b = new byte[1];        b[0] = a;        Write(b, 0, 1);    }
}
internal sealed class LengthPrefixedDecoder : SizedCodecBase {    public LengthPrefixedDecoder(byte[] a, long b) : base(a, b) {
    }
    /// <summary>
    /// Only the first four bytes are transformed at first to learn the payload length i, and
    /// GetPaddedLength gives the full record size. The rest is read in behind the raw header, and
    /// the whole record is transformed again so the payload can be cut from offset 4.
    /// </summary>
    public byte[] ReadDecrypted(ByteStream a, IBufferStreamReader b) {        byte[] c = new byte[4];        ReadFully(a, c, 0, new int?(c.Length));        int i = SizedCodecBase.ReadLength(Transform(c, false), 0);        int h = SizedCodecBase.GetPaddedLength(i);                byte[] d, e;        int f = h - 4;        d = new byte[h];        ReadFully(a, d, 4, new int?(f));        System.Buffer.BlockCopy(c, 0, d, 0, 4);            byte[] g = Transform(d, false);            e = new byte[i];            System.Buffer.BlockCopy(g, 4, e, 0, i);                return e;    }
    /// <summary>
    /// Expects a whole record already in memory: length at offset 0, payload from offset 4.
    /// </summary>
    public byte[] DecodeBytes(byte[] a) {        byte[] d = Transform(a, false);        int b = SizedCodecBase.ReadLength(d, 0);        byte[] c = new byte[b];        System.Buffer.BlockCopy(d, 4, c, 0, b);        return c;    }
    /// <summary>
    /// A null count means fill to the end of the buffer. The loop advances the offset by each read
    /// until Read returns zero.
    /// </summary>
    private static void ReadFully(ByteStream a, byte[] b, int c, int? d) {        int e = d ?? b.Length - c;        int f;        while ((f = a.Read(b, c, e)) > 0) {            c += f;            e -= f;        }    }
}
/// <summary>
/// Falls back to the in-memory store when the file store cannot be created or fails its check.
/// </summary>
internal static class CipherProviderFactory {    public static IBinaryStream CreateProvider() {        return TryCreateFileStore() ?? new MemoryByteStore();    }
    /// <summary>
    /// Any exception other than the thread abort or interrupt kinds is swallowed here and means the
    /// file store is not used.
    /// </summary>
    private static IBinaryStream TryCreateFileStore() {        try {            FileByteStore o = new FileByteStore();            if (!Verify(o)) {                o.Dispose();                return null;            }            return o;        }        catch (Exception e) when (!IsCritical(e)) {            return null;        }    }
    private static bool IsCritical(Exception a) {        return a is System.Threading.ThreadAbortException || a is System.Threading.ThreadInterruptedException;    }
    /// <summary>
    /// Passes a fixed three-byte pattern through ReadByteInto at indexes 0 to 2. The store is
    /// accepted only if its length is then 3, TryReadByte returns each byte back, and Flush leaves
    /// length 0.
    /// </summary>
    private static bool Verify(IBinaryStream a) {        byte[] m = { 0x00, 0x82, 0xFF };        for (int i = 0; i < m.Length; i++) {            byte b = m[i];            a.ReadByteInto(i, ref b);        }        if (a.GetLength() != m.Length) {            return false;        }        for (int i = 0; i < m.Length; i++) {            a.TryReadByte(i, out var b);            if (b != m[i]) {                return false;            }        }        a.Flush();        if (a.GetLength() != 0) {            return false;        }        return true;    }
}
internal sealed class ResourceCache {
    /// <summary>
    /// Each thread opens and keeps its own stream.
    /// </summary>
    [ThreadStatic]
    private static Stream resourceStream;
    public ResourceCache() {
    }
    private static Stream OpenStream() {        return (Stream)ResourceHelper.GetInvoker().Invoke(ResourceHelper.GetResourceStream(), "7DcmVa2Z)=", null);    }
    public static void WriteBlob(string a, byte[] b, int c, int d) {        if (resourceStream == null) {            resourceStream = OpenStream();        }        TransferRange(GetOffset(a), b, c, d);    }
    public static byte[] ReadBlob(string a) {        if (resourceStream == null) {            resourceStream = OpenStream();        }        long l = GetOffset(a);        byte[] b = new byte[0x04];
        // The blob starts with a four-byte length at the looked-up offset, and its data follows
        // right after that length.
        TransferRange(l, b, 0, 0x04);        int m = IntReader.ReadInt32(b, 0);        Array.Clear(b, 0, b.Length);        byte[] r = new byte[m];        TransferRange(l + 0x04, r, 0, m);        return r;    }
    private static void TransferRange(long a, byte[] b, int c, int d) {        object[] r = { a, b, c, d };        ResourceHelper.GetInvoker().InvokeVoid(ResourceHelper.GetResourceStream(), "^r!q'a2Z)C", r);    }
    private static long GetOffset(string a) {        object[] r = { a };        return (long)ResourceHelper.GetInvoker().Invoke(ResourceHelper.GetResourceStream(), "@`#ssa2Z'u", r);    }
}
internal static class Ascii85Decoder {
    /// <summary>
    /// Place values for the five digits of a group, most significant first.
    /// </summary>
    private static readonly uint[] Powers = { 85 * 85 * 85 * 85, 85 * 85 * 85, 85 * 85, 85, 1 };
    public static byte[] Decode(string a) {
        // The output capacity is only an estimate of four bytes per five characters.
        if (a == null) {            throw new Exception();        }        using (var stream = new MemoryStream(a.Length * 4 / 5)) {            int num = 0;
            // A 'z' stands for four zero bytes only at the start of a group. Other characters must
            // be '!' to 'u' and count as digits 0 to 84. Overflow throws because the sum is
            // checked. A final group of one character is invalid. Shorter groups are padded with
            // 84s, and 5 minus num bytes are dropped, so two characters give one byte.
            uint num2 = 0u;                foreach (char num3 in a) {                if (num3 == 'z'
                    && num == 0) {                    WriteGroup(stream, num2, 0);                    continue;                }                if (num3 < '!' || num3 > 'u') {                    throw new Exception();                }                num2 = checked(num2 + (uint)(Powers[num] * (num3 - 33)));                num++;                if (num == 5) {                    WriteGroup(stream, num2, 0);                    num = 0;                    num2 = 0u;                }            }            if (num == 1) {                throw new Exception();                }            if (num > 1) {                for (int i = num; i < 5; i++) {                    num2 = checked(num2 + 84 * Powers[i]);                    }                WriteGroup(stream, num2, 5 - num);                }            return stream.ToArray();            }
    }
    /// <summary>
    /// c is the number of padding digits, so 4 minus c bytes are written, high byte first.
    /// </summary>
    private static void WriteGroup(Stream a, uint b, int c) {        a.WriteByte((byte)(b >> 24));        if (c == 3) {            return;        }        a.WriteByte((byte)(b >> 16));        if (c == 2) {            return;        }        a.WriteByte((byte)(b >> 8));        if (c == 1) {            return;        }        a.WriteByte((byte)b);    }
}
