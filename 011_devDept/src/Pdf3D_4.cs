using System;
using System.IO;
using System.Security.Cryptography;
/// <summary>
/// Buffers input one cipher block at a time and applies the padding scheme on finish. Buffer always
/// holds exactly one block, and BufferOffset counts the bytes still waiting in it.
/// </summary>
internal sealed class BlockPaddingStream : BlockTransformBase {    private readonly IStreamFlusher padding;
    /// <summary>
    /// The buffer is sized from the cipher, so the cipher's block size must be fixed before
    /// construction.
    /// </summary>
    public BlockPaddingStream(ICipherTransform a, IStreamFlusher b) {        Cipher = a;        padding = b;        Buffer = new byte[a.GetBlockSize()];        BufferOffset = 0;    }
    public BlockPaddingStream(ICipherTransform a) : this(a, new Pkcs7Padding()) {
    }
    /// <summary>
    /// Reset runs before the cipher is configured, so bytes left from an earlier run are never
    /// mixed into the new one. Flush is then called on the padding as well.
    /// </summary>
    public override void Configure(bool a, DataBuffer b) {        ForEncryption = a;        Reset();        padding.Flush();        Cipher.Configure(a, b);    }
    /// <summary>
    /// Output size including the bytes already buffered. With a 16-byte block, 5 buffered bytes and
    /// 20 new ones, the total is 25, which rounds up to 32. When encrypting an exact multiple such
    /// as 32, a whole extra block of padding is added, giving 48.
    /// </summary>
    public override int GetEncryptedLength(int a) {        int b = a + BufferOffset;        int c = b % Buffer.Length;        if (c == 0) {            if (ForEncryption) {                return b + Buffer.Length;            }            return b;        }        return b - c + Buffer.Length;    }
    /// <summary>
    /// On decryption the last full block is always held back for padding removal, so an exact
    /// multiple loses one block: 32 gives 16. A partial tail is dropped: 25 gives 16.
    /// </summary>
    public override int GetDecryptedLength(int a) {        int b = a + BufferOffset;        int c = b % Buffer.Length;        if (c == 0) {            return b - Buffer.Length;        }        return b - c;    }
    /// <summary>
    /// Returns the number of bytes written to d. Input that does not complete a block is only
    /// buffered, so the result can be 0.
    /// </summary>
    public override int ProcessBlocks(byte[] a, int b, int c, byte[] d, int e) {        if (c < 0) {
            throw new ArgumentException(StringResources.GetString(923161910));
        }
        // The output check uses the decrypted length, which is never more than what this call can
        // actually emit.
        int f = GetBlockSize();        int g = GetDecryptedLength(c);        if (g > 0 && e + g > d.Length) {            throw new CryptoException(StringResources.GetString(923161868));
        }
        int h = 0;
        // First the buffered block is topped up and transformed, then whole blocks are taken
        // straight from the input. The strict "greater than" keeps a final full block in the
        // buffer instead of transforming it, so FinishBlocks always has a block to pad or unpad.
        // Input that exactly fills the buffer is also left buffered.
        int i = Buffer.Length - BufferOffset;        if (c > i) {            Array.Copy(a, b, Buffer, BufferOffset, i);            h += Cipher.TransformBlock(Buffer, 0, d, e);            BufferOffset = 0;            c -= i;            b += i;            while (c > Buffer.Length) {                h += Cipher.TransformBlock(a, b, d, e + h);                c -= f;                b += f;            }        }
        // The remainder is always at least 1 and at most one block here, so BufferOffset stays
        // within the buffer.
        Array.Copy(a, b, Buffer, BufferOffset, c);        BufferOffset += c;        return h;    }
    /// <summary>
    /// Completes the stream and returns the number of bytes written at a[b..]. The state is reset
    /// on every path, including the error paths.
    /// </summary>
    public override int FinishBlocks(byte[] a, int b) {        int c = Cipher.GetBlockSize();        int d = 0;
        // When encrypting a full buffer, that block is emitted first and a new block made only of
        // padding follows. The output must then hold two blocks, which is why 2 * c is checked. A
        // partial buffer is padded in place and emitted as one block.
        if (ForEncryption) {            if (BufferOffset == c) {                if (b + 2 * c > a.Length) {                    Reset();                    throw new CryptoException(StringResources.GetString(923161868));
                }                d = Cipher.TransformBlock(Buffer, 0, a, b);                BufferOffset = 0;            }            padding.WriteBlock(Buffer, BufferOffset);            d += Cipher.TransformBlock(Buffer, 0, a, b + d);            Reset();        }        else {            if (BufferOffset == c) {                d = Cipher.TransformBlock(Buffer, 0, Buffer, 0);                BufferOffset = 0;            }            else {                Reset();                throw new CryptoException(StringResources.GetString(923161059));
            }
            // The last block is decrypted in place, and the padding count is then subtracted from
            // the block length. With a 16-byte block and a padding value of 3, 13 bytes are copied
            // out. The finally block clears the state even when the padding is rejected.
            try {                d -= padding.ReadBlock(Buffer);                Array.Copy(Buffer, 0, a, b, d);            }            finally {                Reset();            }        }
        return d;    }
}
[Marker]internal sealed class MarkerAttribute : global::System.Attribute {    public MarkerAttribute() {
    }
}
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
    /// Dispose routes through Close, and the finalizer is then suppressed, so
    /// ReleaseResources(true) is the only cleanup call.
    /// </summary>
    public virtual void Close() {        ReleaseResources(true);        GC.SuppressFinalize(this);    }
    public void Dispose() {
        Close();
    }
    protected virtual void ReleaseResources(bool a) {    }
    /// <summary>
    /// Returns -1 when Read yields nothing, which marks the end of the stream. Otherwise it returns
    /// the byte as a value from 0 to 255.
    /// </summary>
    public virtual int ReadByte() {        byte[] a = new byte[1];        if (Read(a, 0, 1) == 0) {            return -1;        }        return a[0];    }
    public virtual void WriteByte(byte a) {        byte[] b = new byte[1];        b[0] = a;        Write(b, 0, 1);    }
}
internal sealed class LengthPrefixedDecoder : SizedCodecBase {    public LengthPrefixedDecoder(byte[] a, long b) : base(a, b) {
    }
    /// <summary>
    /// The first 4 bytes are read and transformed alone, just to learn the payload length i. The
    /// full padded record of h bytes is then read, the 4 raw prefix bytes are put back in front,
    /// and the whole record is transformed again. The 4-byte length field is dropped from the
    /// result, so exactly i bytes are returned.
    /// </summary>
    public byte[] ReadDecrypted(ByteStream a, IBufferStreamReader b) {        byte[] c = new byte[4];        ReadFully(a, c, 0, new int?(c.Length));        int i = SizedCodecBase.ReadLength(Transform(c, false), 0);        int h = SizedCodecBase.GetPaddedLength(i);                byte[] d, e;        int f = h - 4;        d = new byte[h];        ReadFully(a, d, 4, new int?(f));        System.Buffer.BlockCopy(c, 0, d, 0, 4);            byte[] g = Transform(d, false);            e = new byte[i];            System.Buffer.BlockCopy(g, 4, e, 0, i);                return e;    }
    /// <summary>
    /// Same record layout as ReadDecrypted: a 4-byte length, then the payload starting at offset 4.
    /// </summary>
    public byte[] DecodeBytes(byte[] a) {        byte[] d = Transform(a, false);        int b = SizedCodecBase.ReadLength(d, 0);        byte[] c = new byte[b];        System.Buffer.BlockCopy(d, 4, c, 0, b);        return c;    }
    /// <summary>
    /// Reads until Read returns 0. Reading stops early at the end of the stream, and any bytes not
    /// filled keep their prior values, which are zero for a new array. When d is null, everything
    /// from c to the end of the buffer is requested.
    /// </summary>
    private static void ReadFully(ByteStream a, byte[] b, int c, int? d) {        int e = d ?? b.Length - c;        int f;        while ((f = a.Read(b, c, e)) > 0) {            c += f;            e -= f;        }    }
}
/// <summary>
/// The file-backed store is preferred. The in-memory store is used whenever the file store cannot
/// be created or fails its self-test.
/// </summary>
internal static class CipherProviderFactory {    public static IBinaryStream CreateProvider() {        return TryCreateFileStore() ?? new MemoryByteStore();    }
    /// <summary>
    /// A store that fails the check is disposed before null is returned, so it is not left open.
    /// Only thread abort and thread interrupt exceptions escape. Every other exception just means
    /// the fallback is used.
    /// </summary>
    private static IBinaryStream TryCreateFileStore() {        try {            FileByteStore o = new FileByteStore();            if (!Verify(o)) {                o.Dispose();                return null;            }            return o;        }        catch (Exception e) when (!IsCritical(e)) {            return null;        }    }
    /// <summary>
    /// These two exceptions are let through so that thread control is not swallowed by the fallback
    /// logic.
    /// </summary>
    private static bool IsCritical(Exception a) {        return a is System.Threading.ThreadAbortException || a is System.Threading.ThreadInterruptedException;    }
    /// <summary>
    /// Self-test: three bytes are stored at positions 0 to 2 through ReadByteInto. The length must
    /// then be exactly 3, and each byte must read back unchanged. After Flush the length must be 0.
    /// Any mismatch rejects the store.
    /// </summary>
    private static bool Verify(IBinaryStream a) {        byte[] m = { 0x00, 0x82, 0xFF };        for (int i = 0; i < m.Length; i++) {            byte b = m[i];            a.ReadByteInto(i, ref b);        }        if (a.GetLength() != m.Length) {            return false;        }        for (int i = 0; i < m.Length; i++) {            a.TryReadByte(i, out var b);            if (b != m[i]) {                return false;            }        }        a.Flush();        if (a.GetLength() != 0) {            return false;        }        return true;    }
}
/// <summary>
/// Holds a fixed set of field handles, each built from an int and a small kind value. The fields
/// are readonly, so they are set only in the constructor. The order of assignment there does not
/// follow the field numbering.
/// </summary>
internal sealed class TokenTable {
    public readonly FieldHandle Token001;
    public readonly FieldHandle Token002;
    public readonly FieldHandle Token003;
    public readonly FieldHandle Token004;
    public readonly FieldHandle Token005;
    public readonly FieldHandle Token006;
    public readonly FieldHandle Token007;
    public readonly FieldHandle Token008;
    public readonly FieldHandle Token009;
    public readonly FieldHandle Token010;
    public readonly FieldHandle Token011;
    public readonly FieldHandle Token012;
    public readonly FieldHandle Token013;
    public readonly FieldHandle Token014;
    public readonly FieldHandle Token015;
    public readonly FieldHandle Token016;
    public readonly FieldHandle Token017;
    public readonly FieldHandle Token018;
    public readonly FieldHandle Token019;
    public readonly FieldHandle Token020;
    public readonly FieldHandle Token021;
    public readonly FieldHandle Token022;
    public readonly FieldHandle Token023;
    public readonly FieldHandle Token024;
    public readonly FieldHandle Token025;
    public readonly FieldHandle Token026;
    public readonly FieldHandle Token027;
    public readonly FieldHandle Token028;
    public readonly FieldHandle Token029;
    public readonly FieldHandle Token030;
    public readonly FieldHandle Token031;
    public readonly FieldHandle Token032;
    public readonly FieldHandle Token033;
    public readonly FieldHandle Token034;
    public readonly FieldHandle Token035;
    public readonly FieldHandle Token036;
    public readonly FieldHandle Token037;
    public readonly FieldHandle Token038;
    public readonly FieldHandle Token039;
    public readonly FieldHandle Token040;
    public readonly FieldHandle Token041;
    public readonly FieldHandle Token042;
    public readonly FieldHandle Token043;
    public readonly FieldHandle Token044;
    public readonly FieldHandle Token045;
    public readonly FieldHandle Token046;
    public readonly FieldHandle Token047;
    public readonly FieldHandle Token048;
    public readonly FieldHandle Token049;
    public readonly FieldHandle Token050;
    public readonly FieldHandle Token051;
    public readonly FieldHandle Token052;
    public readonly FieldHandle Token053;
    public readonly FieldHandle Token054;
    public readonly FieldHandle Token055;
    public readonly FieldHandle Token056;
    public readonly FieldHandle Token057;
    public readonly FieldHandle Token058;
    public readonly FieldHandle Token059;
    public readonly FieldHandle Token060;
    public readonly FieldHandle Token061;
    public readonly FieldHandle Token062;
    public readonly FieldHandle Token063;
    public readonly FieldHandle Token064;
    public readonly FieldHandle Token065;
    public readonly FieldHandle Token066;
    public readonly FieldHandle Token067;
    public readonly FieldHandle Token068;
    public readonly FieldHandle Token069;
    public readonly FieldHandle Token070;
    public readonly FieldHandle Token071;
    public readonly FieldHandle Token072;
    public readonly FieldHandle Token073;
    public readonly FieldHandle Token074;
    public readonly FieldHandle Token075;
    public readonly FieldHandle Token076;
    public readonly FieldHandle Token077;
    public readonly FieldHandle Token078;
    public readonly FieldHandle Token079;
    public readonly FieldHandle Token080;
    public readonly FieldHandle Token081;
    public readonly FieldHandle Token082;
    public readonly FieldHandle Token083;
    public readonly FieldHandle Token084;
    public readonly FieldHandle Token085;
    public readonly FieldHandle Token086;
    public readonly FieldHandle Token087;
    public readonly FieldHandle Token088;
    public readonly FieldHandle Token089;
    public readonly FieldHandle Token090;
    public readonly FieldHandle Token091;
    public readonly FieldHandle Token092;
    public readonly FieldHandle Token093;
    public readonly FieldHandle Token094;
    public readonly FieldHandle Token095;
    public readonly FieldHandle Token096;
    public readonly FieldHandle Token097;
    public readonly FieldHandle Token098;
    public readonly FieldHandle Token099;
    public readonly FieldHandle Token100;
    public readonly FieldHandle Token101;
    public readonly FieldHandle Token102;
    public readonly FieldHandle Token103;
    public readonly FieldHandle Token104;
    public readonly FieldHandle Token105;
    public readonly FieldHandle Token106;
    public readonly FieldHandle Token107;
    public readonly FieldHandle Token108;
    public readonly FieldHandle Token109;
    public readonly FieldHandle Token110;
    public readonly FieldHandle Token111;
    public readonly FieldHandle Token112;
    public readonly FieldHandle Token113;
    public readonly FieldHandle Token114;
    public readonly FieldHandle Token115;
    public readonly FieldHandle Token116;
    public readonly FieldHandle Token117;
    public readonly FieldHandle Token118;
    public readonly FieldHandle Token119;
    public readonly FieldHandle Token120;
    public readonly FieldHandle Token121;
    public readonly FieldHandle Token122;
    public readonly FieldHandle Token123;
    public readonly FieldHandle Token124;
    public readonly FieldHandle Token125;
    public readonly FieldHandle Token126;
    public readonly FieldHandle Token127;
    public readonly FieldHandle Token128;
    public readonly FieldHandle Token129;
    public readonly FieldHandle Token130;
    public readonly FieldHandle Token131;
    public readonly FieldHandle Token132;
    public readonly FieldHandle Token133;
    public readonly FieldHandle Token134;
    public readonly FieldHandle Token135;
    public readonly FieldHandle Token136;
    public readonly FieldHandle Token137;
    public readonly FieldHandle Token138;
    public readonly FieldHandle Token139;
    public readonly FieldHandle Token140;
    public readonly FieldHandle Token141;
    /// <summary>
    /// Starts as false and changes only through SetEnabledFlag.
    /// </summary>
    private bool enabled;
    public readonly FieldHandle Token142;
    public readonly FieldHandle Token143;
    public readonly FieldHandle Token144;
    public readonly FieldHandle Token145;
    public readonly FieldHandle Token146;
    public readonly FieldHandle Token147;
    public readonly FieldHandle Token148;
    public readonly FieldHandle Token149;
    public readonly FieldHandle Token150;
    public readonly FieldHandle Token151;
    public readonly FieldHandle Token152;
    public readonly FieldHandle Token153;
    public readonly FieldHandle Token154;
    public readonly FieldHandle Token155;
    public readonly FieldHandle Token156;
    public readonly FieldHandle Token157;
    public readonly FieldHandle Token158;
    public readonly FieldHandle Token159;
    public readonly FieldHandle Token160;
    public readonly FieldHandle Token161;
    public readonly FieldHandle Token162;
    public readonly FieldHandle Token163;
    public readonly FieldHandle Token164;
    public readonly FieldHandle Token165;
    public readonly FieldHandle Token166;
    public readonly FieldHandle Token167;
    public readonly FieldHandle Token168;
    public readonly FieldHandle Token169;
    public readonly FieldHandle Token170;
    public readonly FieldHandle Token171;
    public readonly FieldHandle Token172;
    public readonly FieldHandle Token173;
    public readonly FieldHandle Token174;
    public readonly FieldHandle Token175;
    public readonly FieldHandle Token176;
    public readonly FieldHandle Token177;
    public readonly FieldHandle Token178;
    public readonly FieldHandle Token179;
    public readonly FieldHandle Token180;
    public readonly FieldHandle Token181;
    public readonly FieldHandle Token182;
    public readonly FieldHandle Token183;
    public readonly FieldHandle Token184;
    public readonly FieldHandle Token185;
    public readonly FieldHandle Token186;
    public readonly FieldHandle Token187;
    public readonly FieldHandle Token188;
    public readonly FieldHandle Token189;
    public readonly FieldHandle Token190;
    public readonly FieldHandle Token191;
    public readonly FieldHandle Token192;
    public readonly FieldHandle Token193;
    public readonly FieldHandle Token194;
    public readonly FieldHandle Token195;
    public readonly FieldHandle Token196;
    public readonly FieldHandle Token197;
    public readonly FieldHandle Token198;
    public readonly FieldHandle Token199;
    public readonly FieldHandle Token200;
    public readonly FieldHandle Token201;
    public readonly FieldHandle Token202;
    public readonly FieldHandle Token203;
    public readonly FieldHandle Token204;
    public readonly FieldHandle Token205;
    public readonly FieldHandle Token206;
    public readonly FieldHandle Token207;
    public readonly FieldHandle Token208;
    public readonly FieldHandle Token209;
    public readonly FieldHandle Token210;
    public readonly FieldHandle Token211;
    public readonly FieldHandle Token212;
    public readonly FieldHandle Token213;
    public readonly FieldHandle Token214;
    public readonly FieldHandle Token215;
    public TokenTable() {
        Token072 = new FieldHandle(1897116546, 11);
        Token039 = new FieldHandle(1007249036, 11);
        Token123 = new FieldHandle(553389461, 0);
        Token011 = new FieldHandle(-188989141, 11);
        Token041 = new FieldHandle(-332394176, 11);
        Token199 = new FieldHandle(-1928929912, 11);
        Token122 = new FieldHandle(482851370, 11);
        Token019 = new FieldHandle(-206873213, 11);
        Token126 = new FieldHandle(1315204621, 11);
        Token141 = new FieldHandle(-136527976, 12);
        Token040 = new FieldHandle(312374562, 2);
        Token026 = new FieldHandle(2117596246, 10);
        Token115 = new FieldHandle(-186143217, 3);
        Token130 = new FieldHandle(273467700, 11);
        Token038 = new FieldHandle(222939237, 11);
        Token073 = new FieldHandle(-1072240295, 1);
        Token118 = new FieldHandle(-1195861813, 11);
        Token075 = new FieldHandle(965387560, 11);
        Token078 = new FieldHandle(-1269240056, 11);
        Token135 = new FieldHandle(134185875, 2);
        Token024 = new FieldHandle(801048239, 11);
        Token139 = new FieldHandle(-1989631927, 11);
        Token156 = new FieldHandle(-751521433, 2);
        Token064 = new FieldHandle(969437936, 11);
        Token212 = new FieldHandle(2008750505, 1);
        Token060 = new FieldHandle(792214759, 11);
        Token030 = new FieldHandle(876526289, 11);
        Token137 = new FieldHandle(-982416391, 11);
        Token110 = new FieldHandle(-1056768519, 11);
        Token067 = new FieldHandle(1646911882, 12);
        Token167 = new FieldHandle(-1833063911, 11);
        Token109 = new FieldHandle(-1600785567, 11);
        Token203 = new FieldHandle(-246379897, 11);
        Token132 = new FieldHandle(-1667109768, 11);
        Token215 = new FieldHandle(1235060237, 11);
        Token189 = new FieldHandle(690874191, 11);
        Token002 = new FieldHandle(1235863215, 11);
        Token018 = new FieldHandle(1512422671, 2);
        Token183 = new FieldHandle(1627475030, 1);
        Token147 = new FieldHandle(993041518, 11);
        Token178 = new FieldHandle(-322479114, 1);
        Token080 = new FieldHandle(-113702193, 11);
        Token144 = new FieldHandle(1577512716, 11);
        Token164 = new FieldHandle(285517025, 11);
        Token077 = new FieldHandle(-658090524, 11);
        Token152 = new FieldHandle(-1854997084, 11);
        Token043 = new FieldHandle(2003426366, 1);
        Token076 = new FieldHandle(853405793, 11);
        Token208 = new FieldHandle(-92371484, 11);
        Token131 = new FieldHandle(-202736919, 2);
        Token095 = new FieldHandle(495303316, 11);
        Token046 = new FieldHandle(552799841, 11);
        Token035 = new FieldHandle(1089659211, 1);
        Token185 = new FieldHandle(1930505657, 11);
        Token153 = new FieldHandle(-1493010774, 3);
        Token091 = new FieldHandle(-812166623, 11);
        Token090 = new FieldHandle(1741464348, 11);
        Token207 = new FieldHandle(655187479, 11);
        Token134 = new FieldHandle(-487442811, 11);
        Token023 = new FieldHandle(-823362995, 11);
        Token213 = new FieldHandle(1287980064, 11);
        Token168 = new FieldHandle(1684454315, 11);
        Token065 = new FieldHandle(-630310557, 11);
        Token200 = new FieldHandle(405031286, 11);
        Token083 = new FieldHandle(-672336078, 2);
        Token111 = new FieldHandle(761664759, 4);
        Token108 = new FieldHandle(-1581154490, 11);
        Token052 = new FieldHandle(-715466928, 1);
        Token190 = new FieldHandle(-879456008, 11);
        Token013 = new FieldHandle(-865195695, 2);
        Token162 = new FieldHandle(-1416765054, 2);
        Token146 = new FieldHandle(-1821642504, 11);
        Token136 = new FieldHandle(945104032, 11);
        Token070 = new FieldHandle(1449932127, 11);
        Token017 = new FieldHandle(477630022, 11);
        Token101 = new FieldHandle(1916179518, 11);
        Token044 = new FieldHandle(-2067501676, 11);
        Token103 = new FieldHandle(1774327405, 1);
        Token210 = new FieldHandle(566063125, 11);
        Token055 = new FieldHandle(-890372137, 11);
        Token079 = new FieldHandle(601210978, 11);
        Token150 = new FieldHandle(1539253075, 11);
        Token106 = new FieldHandle(884072929, 3);
        Token006 = new FieldHandle(-2113110792, 2);
        Token089 = new FieldHandle(69483380, 2);
        Token160 = new FieldHandle(-368437186, 11);
        Token102 = new FieldHandle(1124212765, 2);
        Token209 = new FieldHandle(-760951430, 11);
        Token088 = new FieldHandle(749320377, 11);
        Token009 = new FieldHandle(1400042433, 11);
        Token204 = new FieldHandle(1350738657, 11);
        Token186 = new FieldHandle(681475628, 2);
        Token128 = new FieldHandle(1884152577, 11);
        Token016 = new FieldHandle(1652317538, 11);
        Token066 = new FieldHandle(-309974119, 2);
        Token158 = new FieldHandle(-556324780, 11);
        Token180 = new FieldHandle(-1449000134, 11);
        Token138 = new FieldHandle(-495595111, 8);
        Token031 = new FieldHandle(813647609, 2);
        Token184 = new FieldHandle(456303010, 2);
        Token021 = new FieldHandle(2106136721, 11);
        Token175 = new FieldHandle(-45990652, 11);
        Token182 = new FieldHandle(-1111015284, 11);
        Token100 = new FieldHandle(35598054, 2);
        Token093 = new FieldHandle(2030200541, 2);
        Token015 = new FieldHandle(1279421672, 11);
        Token020 = new FieldHandle(829440537, 2);
        Token174 = new FieldHandle(-1166735479, 1);
        Token145 = new FieldHandle(-2084862828, 11);
        Token170 = new FieldHandle(1855186176, 11);
        Token008 = new FieldHandle(1440386146, 11);
        Token047 = new FieldHandle(-395674686, 2);
        Token191 = new FieldHandle(-673845904, 11);
        Token127 = new FieldHandle(-1885375004, 2);
        Token084 = new FieldHandle(-877149242, 11);
        Token034 = new FieldHandle(-168880136, 11);
        Token087 = new FieldHandle(-18181245, 11);
        Token119 = new FieldHandle(285593999, 11);
        Token151 = new FieldHandle(-950714414, 11);
        Token197 = new FieldHandle(-765583424, 11);
        Token058 = new FieldHandle(-391873655, 0);
        Token096 = new FieldHandle(109045617, 11);
        Token214 = new FieldHandle(-2123736076, 11);
        Token045 = new FieldHandle(2030227064, 3);
        Token028 = new FieldHandle(-1590703358, 11);
        Token022 = new FieldHandle(-1875863134, 11);
        Token125 = new FieldHandle(1562999173, 3);
        Token176 = new FieldHandle(-1489212710, 6);
        Token193 = new FieldHandle(-868389448, 12);
        Token050 = new FieldHandle(203232036, 2);
        Token155 = new FieldHandle(1417627824, 11);
        Token129 = new FieldHandle(-1212160847, 11);
        Token192 = new FieldHandle(-959193730, 11);
        Token071 = new FieldHandle(-670735012, 11);
        Token113 = new FieldHandle(-1966488098, 11);
        Token179 = new FieldHandle(-1501193479, 2);
        Token171 = new FieldHandle(2086755305, 11);
        Token062 = new FieldHandle(-1760220297, 11);
        Token059 = new FieldHandle(429352100, 2);
        Token037 = new FieldHandle(1565768422, 2);
        Token098 = new FieldHandle(310067357, 11);
        Token201 = new FieldHandle(-1886528613, 11);
        Token121 = new FieldHandle(1942377330, 11);
        Token003 = new FieldHandle(-1269314684, 11);
        Token048 = new FieldHandle(-1602058899, 1);
        Token057 = new FieldHandle(2070541397, 11);
        Token068 = new FieldHandle(1579665799, 2);
        Token198 = new FieldHandle(914626783, 11);
        Token051 = new FieldHandle(1027767430, 11);
        Token107 = new FieldHandle(1905468362, 2);
        Token114 = new FieldHandle(250486071, 11);
        Token169 = new FieldHandle(816351851, 11);
        Token032 = new FieldHandle(-393928240, 11);
        Token004 = new FieldHandle(103725841, 11);
        Token063 = new FieldHandle(508951610, 11);
        Token117 = new FieldHandle(-981437791, 11);
        Token081 = new FieldHandle(1037501833, 11);
        Token082 = new FieldHandle(-498689961, 11);
        Token194 = new FieldHandle(-617929424, 11);
        Token133 = new FieldHandle(-309942796, 11);
        Token163 = new FieldHandle(1396175464, 11);
        Token159 = new FieldHandle(1810176523, 3);
        Token027 = new FieldHandle(634142453, 11);
        Token005 = new FieldHandle(202055553, 1);
        Token099 = new FieldHandle(1757423152, 11);
        Token001 = new FieldHandle(1579095192, 11);
        Token124 = new FieldHandle(41278258, 11);
        Token014 = new FieldHandle(-21218883, 11);
        Token033 = new FieldHandle(-2016408863, 11);
        Token188 = new FieldHandle(1058827305, 11);
        Token181 = new FieldHandle(772380946, 11);
        Token029 = new FieldHandle(-1530218744, 11);
        Token202 = new FieldHandle(16570745, 11);
        Token172 = new FieldHandle(980123754, 11);
        Token049 = new FieldHandle(-138540918, 11);
        Token007 = new FieldHandle(-1056248470, 2);
        Token085 = new FieldHandle(987206877, 11);
        Token061 = new FieldHandle(-164157613, 11);
        Token025 = new FieldHandle(-1414971364, 2);
        Token196 = new FieldHandle(1254088105, 2);
        Token149 = new FieldHandle(995484039, 11);
        Token092 = new FieldHandle(-519960785, 6);
        Token120 = new FieldHandle(558192620, 2);
        Token012 = new FieldHandle(-1958866789, 11);
        Token143 = new FieldHandle(435510280, 9);
        Token195 = new FieldHandle(-1351046107, 11);
        Token069 = new FieldHandle(-953212902, 11);
        Token094 = new FieldHandle(1961651391, 12);
        Token074 = new FieldHandle(2116272293, 11);
        Token166 = new FieldHandle(-2069803790, 11);
        Token104 = new FieldHandle(554971757, 11);
        Token056 = new FieldHandle(-406670011, 11);
        Token036 = new FieldHandle(-995446639, 11);
        Token154 = new FieldHandle(-1577119714, 11);
        Token053 = new FieldHandle(-948899077, 2);
        Token205 = new FieldHandle(954761087, 11);
        Token140 = new FieldHandle(791603043, 11);
        Token173 = new FieldHandle(574153825, 11);
        Token054 = new FieldHandle(208212316, 12);
        Token042 = new FieldHandle(-588157134, 1);
        Token165 = new FieldHandle(-179860339, 11);
        Token097 = new FieldHandle(-428897067, 11);
        Token010 = new FieldHandle(1208280710, 11);
        Token086 = new FieldHandle(-414877464, 11);
        Token187 = new FieldHandle(1771930611, 11);
        Token112 = new FieldHandle(-496629314, 2);
        Token157 = new FieldHandle(-1054621460, 1);
        Token161 = new FieldHandle(717286646, 11);
        Token142 = new FieldHandle(-1882515013, 12);
        Token148 = new FieldHandle(-469909943, 11);
        Token206 = new FieldHandle(-616106476, 11);
        Token211 = new FieldHandle(1470604691, 11);
        Token116 = new FieldHandle(-237844082, 11);
        Token177 = new FieldHandle(-299666170, 11);
        Token105 = new FieldHandle(-1287799219, 1);
    }
    public bool GetEnabledFlag() {        return enabled;    }
    public void SetEnabledFlag(bool a) {        enabled = a;    }
}
/// <summary>
/// Reads length-prefixed blobs from a resource stream. The stream is opened on first use.
/// </summary>
internal sealed class ResourceCache {
    /// <summary>
    /// Each thread opens and keeps its own stream, so positioned reads on one thread never move the
    /// stream used by another.
    /// </summary>
    [ThreadStatic]
    private static Stream resourceStream;
    public ResourceCache() {
    }
    private static Stream OpenStream() {        return (Stream)ResourceHelper.GetInvoker().Invoke(ResourceHelper.GetResourceStream(), "7DcmVa2Z)=", null);    }
    public static void WriteBlob(string a, byte[] b, int c, int d) {        if (resourceStream == null) {            resourceStream = OpenStream();        }        TransferRange(GetOffset(a), b, c, d);    }
    /// <summary>
    /// A blob is a 4-byte length at the resolved offset, followed by that many bytes at offset + 4.
    /// The length bytes are cleared once they are read. A negative length makes the array
    /// allocation throw.
    /// </summary>
    public static byte[] ReadBlob(string a) {        if (resourceStream == null) {            resourceStream = OpenStream();        }        long l = GetOffset(a);        byte[] b = new byte[0x04];
        TransferRange(l, b, 0, 0x04);        int m = IntReader.ReadInt32(b, 0);        Array.Clear(b, 0, b.Length);        byte[] r = new byte[m];        TransferRange(l + 0x04, r, 0, m);        return r;    }
    private static void TransferRange(long a, byte[] b, int c, int d) {        object[] r = { a, b, c, d };        ResourceHelper.GetInvoker().InvokeVoid(ResourceHelper.GetResourceStream(), "^r!q'a2Z)C", r);    }
    private static long GetOffset(string a) {        object[] r = { a };        return (long)ResourceHelper.GetInvoker().Invoke(ResourceHelper.GetResourceStream(), "@`#ssa2Z'u", r);    }
}
internal static class Ascii85Decoder {
    /// <summary>
    /// Place values of the five base-85 digits in a group, highest first.
    /// </summary>
    private static readonly uint[] Powers = { 85 * 85 * 85 * 85, 85 * 85 * 85, 85 * 85, 85, 1 };
    public static byte[] Decode(string a) {
        // The capacity is only an estimate, because four bytes are produced per five characters. A
        // null input throws.
        if (a == null) {            throw new Exception();        }        using (var stream = new MemoryStream(a.Length * 4 / 5)) {            int num = 0;
            // Characters '!' to 'u' are digits 0 to 84. A 'z' counts only at the start of a group,
            // where it stands for four zero bytes. Anywhere else it is rejected along with every
            // other character outside that range. Whitespace is not skipped. The checked addition
            // throws OverflowException when a five-digit group exceeds uint.MaxValue.
            uint num2 = 0u;                foreach (char num3 in a) {                if (num3 == 'z'
                    && num == 0) {                    WriteGroup(stream, num2, 0);                    continue;                }                if (num3 < '!' || num3 > 'u') {                    throw new Exception();                }                num2 = checked(num2 + (uint)(Powers[num] * (num3 - 33)));                num++;                if (num == 5) {                    WriteGroup(stream, num2, 0);                    num = 0;                    num2 = 0u;                }            }            if (num == 1) {                throw new Exception();                }            if (num > 1) {                for (int i = num; i < 5; i++) {                    num2 = checked(num2 + 84 * Powers[i]);                    }                WriteGroup(stream, num2, 5 - num);                }            return stream.ToArray();            }
    }
    /// <summary>
    /// Writes the big-endian bytes of b, leaving out the last c of them. With c = 0 it writes 4
    /// bytes, and with c = 3 only the top byte.
    /// </summary>
    private static void WriteGroup(Stream a, uint b, int c) {        a.WriteByte((byte)(b >> 24));        if (c == 3) {            return;        }        a.WriteByte((byte)(b >> 16));        if (c == 2) {            return;        }        a.WriteByte((byte)(b >> 8));        if (c == 1) {            return;        }        a.WriteByte((byte)b);    }
}
