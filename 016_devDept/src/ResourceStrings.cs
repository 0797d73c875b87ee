internal static partial class ResourceStrings
{
    /// <summary>
    /// The length of the key stored in each record, used when no shared key exists. -1 means each
    /// record stores its own length.
    /// </summary>
    private static short keyLength;
    private static int state;
    /// <summary>
    /// Set in the static constructor and tested once in Decrypt while the reader is first set up.
    /// </summary>
    private static ResourceStrings.ResourceFlags flags;
    private static int seed;
    /// <summary>
    /// Decoded strings by id. GetString reads it without a lock, and Decrypt writes to it.
    /// </summary>
    private static System.Collections.Concurrent.ConcurrentDictionary<int, string> cache;
    private static ResourceStrings.ResourceReader reader;
    /// <summary>
    /// When the resource header supplies a key, every record uses it and no per-record key is read.
    /// </summary>
    private static byte[] sharedKey;
    /// <summary>
    /// The executing assembly's public key token, or null when it has none. It is applied to each
    /// payload after decoding.
    /// </summary>
    private static byte[] publicKeyToken;
    /// <summary>
    /// Read once when the reader is first set up, then zeroed.
    /// </summary>
    private static int initialSeed;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static ResourceStrings()
    {
        // The seed value comes from constant arithmetic at type initialisation. Decrypt consumes
        // it later.
        int obj = -364847687;
        initialSeed = -~-~~-(-~~-~(580855342 - obj + (1007436709 + obj)));
        flags |= (ResourceStrings.ResourceFlags)16;
        // Creating the cache here ensures GetString never finds it null.
        ResourceStrings.cache = new System.Collections.Concurrent.ConcurrentDictionary<int, string>();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string GetString(int obj)
    {
        string cached;
        // A cache hit returns at once. A miss goes through Decrypt, which stores cacheable
        // results.
        return ResourceStrings.cache.TryGetValue(obj, out cached) ? cached : ResourceStrings.Decrypt(obj, true);
    }

    /// <summary>
    /// Message of the selection by polygon refused while a polygon is still being drawn (the
    /// entry the older workspace throws at the same check).
    /// </summary>
    internal static string BusyActionExceptionText
    {
        get { return GetString(-580825); }
    }

    /// <summary>
    /// Message of the back-buffer pick refused while the view cannot be picked yet (the entry the
    /// older workspace throws at the start of the same pick).
    /// </summary>
    internal static string ExceptionWaitSelectionByPointUntilRestart
    {
        get { return GetString(-580710); }
    }

    /// <summary>
    /// Message of a selected item or entity that is not in this workspace's entities (the entry
    /// the older workspace throws from the same two checks).
    /// </summary>
    internal static string SelectedEntityNotInList
    {
        get { return GetString(-580379); }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static string Decrypt(int obj, bool obj_)
    {
        string value = null;
        // The loop repeats when a record redirects to another id, at 718. It also ends without
        // decoding if another thread cached the id first.
        while (!ResourceStrings.cache.TryGetValue(obj, out value))
        {
            int num2 = -643021589;
            int num3 = 1648737868 - num2;
            // All decoding happens under this lock, because every lookup moves the one shared
            // stream's position.
            lock (ResourceStrings.cache)
            {
                int num6;
                // On first use, this branch opens the resource stream, reads its header, reads the
                // token and computes the seed. Later calls take the else branch.
                if (ResourceStrings.reader == null)
                {
                    System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    System.Reflection.Assembly obj2;
                    try
                    {
                        // On platforms where GetCallingAssembly throws
                        // PlatformNotSupportedException, the executing assembly is used instead.
                        obj2 = System.Reflection.Assembly.GetCallingAssembly();
                    }
                    catch (System.PlatformNotSupportedException)
                    {
                        obj2 = executingAssembly;
                    }
                    ResourceStrings.state |= -1358575880 + num2 - num3;
                    System.Reflection.Assembly resourceAssembly = executingAssembly;
                    int num4 = -1303023074 - num2 ^ num3;
                    // The manifest resource name is assembled one character at a time from single
                    // bytes of computed integers.
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    stringBuilder.Append((char)((byte)(num4 >> 16))).Append((char)((byte)(num4 >> 24))).Append((char)((byte)num4)).Append((char)((byte)(num4 >> 8)));
                    num4 = (num2 ^ 35098139) + num3;
                    stringBuilder.Append((char)((byte)num4)).Append((char)((byte)(num4 >> 8))).Append((char)((byte)(num4 >> 16))).Append((char)((byte)(num4 >> 24)));
                    num4 = -147348305 + num2 - num3;
                    stringBuilder.Append((char)((byte)(num4 >> 16))).Append((char)((byte)(num4 >> 8))).Append((char)((byte)(num4 >> 24))).Append((char)((byte)num4));
                    num4 = 1648737781 - num2 ^ num3;
                    stringBuilder.Append((char)((byte)num4));
                    System.IO.Stream manifestResourceStream = resourceAssembly.GetManifestResourceStream(stringBuilder.ToString());
                    ResourceStrings.reader = new ResourceStrings.ResourceReader(manifestResourceStream);
                    // If the first header short is nonzero, it gives the byte count of the shared
                    // key that follows. If it is zero, the next short holds the per-record key
                    // length.
                    short num5 = (short)(ResourceStrings.reader.ReadInt16() ^ (short)(-~~-(-~-~~-~(num2 + -1360182856 - num3))));
                    if (num5 == 0)
                    {
                        ResourceStrings.keyLength = (short)(ResourceStrings.reader.ReadInt16() ^ (short)~-(-~~-~-~(1648722820 - num2 ^ num3)));
                    }
                    else
                    {
                        ResourceStrings.sharedKey = ResourceStrings.reader.ReadBytes((int)num5);
                    }
                    // If GetName throws, GetAssemblyName parses FullName instead.
                    System.Reflection.AssemblyName assemblyName = ResourceStrings.GetAssemblyName(executingAssembly);
                    ResourceStrings.publicKeyToken = ResourceStrings.GetPublicKeyToken(assemblyName);
                    num6 = ResourceStrings.initialSeed;
                    ResourceStrings.initialSeed = 0;
                    num6 ^= (num2 ^ 1900682578) - num3;
                    num6 ^= -1944176473 - num2 ^ num3;
                    int num7 = num6;
                    int num8 = 0;
                    int num9 = 0;
                    int num10 = 0;
                    System.Collections.Generic.IEnumerator<int> enumerator = null;
                    int num12 = 0;
                    num8 = num7;
                    int num13 = 0;
                    int num14 = 0;
                    num13 = 2043403453 + num2 + num3 ^ num8;
                    enumerator = null;
                    num14 = 1648737985 - num2 - num3;
                    num10 = 0;
                    num12 = num13;
                    // The seed mixing enumerates a SeedSequence and folds each value into an
                    // accumulator. A second running value shifts as it goes, so the result depends
                    // on every value in order.
                    ju.SeedSequence seeds = new ju.SeedSequence((-1362443658 ^ num2) + num3);
                    seeds.cbf = num12;
                    enumerator = ((System.Collections.Generic.IEnumerable<int>)seeds).GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            num10 = enumerator.Current;
                            num13 ^= num10 - num14;
                            num14 -= num13 + 3 >> 8;
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed even if enumeration throws.
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                    num9 = num13;
                    num6 ^= num2 + -1359471192 - num3 + ~-~-(-~~-~(1360185941 - num2 + num3));
                    int num15 = (num2 + -1360180957 - num3) * num9 % (1351774311 ^ num2 ^ num3);
                    num6 ^= ~-(-~~-~-~((num2 ^ 1785932647) - num3));
                    num6 = num15 + num6;
                    ResourceStrings.state = (ResourceStrings.state & 1628621564 - num2 + num3 ^ (-1360191750 + num2 ^ num3));
                    // The seed is stored so that later calls skip this branch and reuse it at 666.
                    ResourceStrings.seed = num6;
                    if (((int)ResourceStrings.flags & -~-~-~~-~(num2 ^ -1362443653 | num3)) == 0)
                    {
                        ResourceStrings.state = -1360142288 + num2 - num3;
                    }
                }
                else
                {
                    num6 = ResourceStrings.seed;
                }
                // One particular state value skips decoding. It returns a fixed three-character
                // string, which is never cached.
                if (ResourceStrings.state == (1362466352 ^ num2 ^ num3))
                {
                    value = new string(new char[]
                    {
                        (char)(num2 + -1360186162 - num3),
                        '0',
                        (char)(1648737828 - num2 ^ num3)
                    });
                    string result = value;
                    return result;
                }
                // The record offset is the id mixed with the seed. The stream is moved there, so
                // each id reads its own record.
                int num16 = obj ^ num2 + 1411431884 + num3 ^ num6;
                num16 ^= -2014067348 - num2 ^ num3;
                ResourceStrings.reader.GetStream().Position = (long)num16;
                byte[] array;
                // The key is chosen in this order: the shared key; otherwise a length read from
                // the record when keyLength is -1, or else keyLength itself; a length of 0 means
                // no key.
                if (ResourceStrings.sharedKey != null)
                {
                    array = ResourceStrings.sharedKey;
                }
                else
                {
                    short num17;
                    if (ResourceStrings.keyLength == -1)
                    {
                        num17 = (short)(ResourceStrings.reader.ReadInt16() ^ (-1362489791 ^ num2) + num3 ^ num16);
                    }
                    else
                    {
                        num17 = ResourceStrings.keyLength;
                    }
                    if (num17 == 0)
                    {
                        array = null;
                    }
                    else
                    {
                        array = ResourceStrings.reader.ReadBytes((int)num17);
                        for (int i = 0; i != array.Length; i++)
                        {
                            // Each key byte is XORed with one byte of the seed in turn. (3 & i) <<
                            // 3 gives the shift 0, 8, 16 or 24; for example, i = 5 uses shift 8,
                            // the second-lowest byte.
                            array[i] ^= (byte)(ResourceStrings.seed >> ((3 & i) << 3));
                        }
                    }
                }
                // The record's header integer either equals a reserved redirect value or carries
                // the payload length and flag bits.
                int num18 = ResourceStrings.reader.ReadInt32() ^ num16 ^ ~-(-~-~-~~-~(num2 + -999582018 ^ num3)) ^ num6;
                int num19;
                if (num18 == (num2 ^ -1362443658) + num3)
                {
                    byte[] array2 = ResourceStrings.reader.ReadBytes(4);
                    obj = 1270291332 - num2 - num3 ^ num6;
                    // For a redirect, the four bytes are reassembled with byte 2 at bits 0–7, byte
                    // 0 at 8–15, byte 3 at 16–23 and byte 1 at 24–31. The result is combined into
                    // a new id and the loop starts again.
                    obj = ((int)(array2[2] | (int)array2[3] << 16 | (int)array2[0] << 8 | (int)array2[1] << 24) ^ -obj);
                    continue;
                }
                int num20 = -1361728260 + num2 ^ num3;
                int num21 = ResourceStrings.state;
                num19 = num18;
                num21 -= 12;
                // The mask keeps only the length bits. The three flags read from the unmasked
                // value choose one-byte characters, compression and skipping the cache.
                num18 &= 1628621705 - num2 + num3;
                byte[] value2 = ResourceStrings.reader.ReadBytes(num18);
                byte[] array3 = ResourceStrings.publicKeyToken;
                bool flag = (num19 & (num2 + -286444426 ^ num3)) != 0;
                bool flag2 = (num19 & -787297398 - num2 + num3) != 0;
                bool flag3 = (num19 & -823315338 + num2 - num3) != 0;
                byte[] array4 = array;
                byte[] array5 = value2;
                byte[] array6 = array4;
                byte b = 0;
                uint num22 = 0u;
                byte b2 = 0;
                int num23 = 0;
                byte b3 = 0;
                ushort num24 = 0;
                int num25 = 0;
                byte b4 = 0;
                // The keystream starts from key bytes 0, 1 and 2 and the payload length. At each
                // even index, a multiply-add step with uint wraparound produces 16 bits. The low
                // byte serves that index and the high byte the next odd index.
                b = array6[1];
                num25 = array5.Length;
                b4 = (byte)(11 + num25 ^ 7 + (int)b);
                num22 = ((uint)array6[0] | (uint)((uint)array6[2] << 8)) + (uint)((uint)b4 << 3);
                num24 = 0;
                for (num23 = 0; num23 < num25; num23++)
                {
                    if ((1 & num23) == 0)
                    {
                        num22 = num22 * (1362525815 ^ (uint)num2 ^ (uint)num3) + (1651268879 - (uint)num2 - (uint)num3);
                        num24 = (ushort)(num22 >> 16);
                    }
                    b3 = (byte)num24;
                    num24 >>= 8;
                    b2 = array5[num23];
                    // Each output byte mixes the input byte, key byte 1, the previous input byte
                    // plus 3, and the keystream byte. Because b4 then takes the current input
                    // byte, each byte depends on the one before it.
                    array5[num23] = (byte)((int)b2 ^ (int)b ^ (int)(b4 + 3) ^ (int)b3);
                    b4 = b2;
                }
                value2 = array5;
                // With the expected state value, the token is applied only when the assembly has a
                // public key token.
                if ((array3 != null != !(num21 + 12 == num20)))
                {
                    for (int j = 0; j < num18; j++)
                    {
                        // j & 7 cycles through the 8 token bytes, and each is rotated left by 3
                        // bits before the XOR. For example, 0x81 becomes 0x0C.
                        byte b5 = array3[j & 7];
                        b5 = (byte)((int)(b5 << 3 | b5 >> 5));
                        value2[j] = (byte)((int)value2[j] ^ (int)b5);
                    }
                }
                int num26;
                byte[] array7;
                if (!flag2)
                {
                    num26 = num18;
                    array7 = value2;
                }
                else
                {
                    // A compressed payload starts with the output length: byte 2 at bits 0–7, byte
                    // 3 at 8–15, byte 0 at 16–23 and byte 1 at 24–31. Decompression reads from
                    // offset 4.
                    num26 = value2[2] | value2[0] << 16 | value2[3] << 8 | value2[1] << 24;
                    array7 = new byte[num26];
                    ResourceStrings.Decompress(value2, 4, array7);
                }
                // With the one-byte flag and the expected state, each byte becomes one character
                // (0–255). Otherwise byte pairs are read as little-endian UTF-16 code units.
                if (flag && num21 == num20 - 12)
                {
                    char[] value3 = new char[num26];
                    for (int k = 0; k < num26; k++)
                    {
                        value3[k] = (char)array7[k];
                    }
                    value = new string(value3);
                }
                else
                {
                    char[] array8 = new char[num26 / 2];
                    int num27 = 0;
                    for (int l = 0; l < num26; l += 2)
                    {
                        array8[num27++] = (char)((int)array7[l] | (int)array7[1 + l] << 8);
                    }
                    value = new string(array8);
                }
                num21 += (num2 ^ 1362443765 ^ num3) + (3 & num21) << 5;
                // If state differs from the expected value, the decoded text is replaced by a
                // number formatted with a one-character format string.
                if (num21 != num20 - 12 + (1648737995 - num2 - num3 + (num20 - 12 & 3) << 5))
                {
                    int fallback = obj + num18 ^ (num2 ^ -1361537540) + num3 ^ num21 & -1360184957 + num2 - num3;
                    System.Text.StringBuilder format = new System.Text.StringBuilder();
                    int num28 = (-1362443748 ^ num2) + num3;
                    format.Append((char)((byte)num28));
                    value = fallback.ToString(format.ToString());
                }
                // Strings flagged not to cache, or requested with obj_ false, are returned without
                // being stored. Stored strings are interned, so equal results share one instance.
                if (!flag3 && obj_)
                {
                    value = string.Intern(value);
                    ResourceStrings.cache[obj] = value;
                    // Once the cache holds a set number of entries, the stream, key and token are
                    // released. The lock is re-entered here, which Monitor allows on the same
                    // thread.
                    if (ResourceStrings.cache.Count == (num2 + -1360185421 ^ num3))
                    {
                        lock (ResourceStrings.cache)
                        {
                            if (ResourceStrings.reader != null)
                            {
                                ResourceStrings.reader.Release();
                                ResourceStrings.reader = null;
                                ResourceStrings.sharedKey = null;
                                ResourceStrings.publicKeyToken = null;
                            }
                        }
                    }
                }
                return value;
            }
        }
        // Reached when the loop finds the id already cached, including when another thread stored
        // it while this one waited.
        return value;
    }

    private static System.Reflection.AssemblyName GetAssemblyName(System.Reflection.Assembly assembly)
    {
        try
        {
            return assembly.GetName();
        }
        catch
        {
            return new System.Reflection.AssemblyName(assembly.FullName);
        }
    }

    private static byte[] GetPublicKeyToken(System.Reflection.AssemblyName assemblyName)
    {
        byte[] result = assemblyName.GetPublicKeyToken();
        // An empty token is turned into null, so assemblies without one skip the token step in
        // Decrypt.
        if (result != null && result.Length == 0)
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Decompresses an LZ-style stream from s, starting at offset l, until d is full. Each control
    /// byte supplies flags for the next eight items. A set bit means a two-byte back-reference; a
    /// clear bit means one literal byte. For example, bytes 0x10 0x05 give length (0x10 &gt;&gt; 2)
    /// + 3 = 7 and distance 0x1005 &amp; 1023 = 5, so a 5-byte run is repeated.
    /// </summary>
    private static void Decompress(byte[] s, int l, byte[] d)
    {
        int num = 0;
        int num2 = d.Length;
        // Starting at 128 makes the first shift reach 256, so a control byte is read before the
        // first item.
        int num3 = 128;
        int num4 = 0;
        while (num < num2)
        {
            if ((num3 = (num3 << 1)) == 256)
            {
                num3 = 1;
                num4 = s[l++];
            }
            if ((num4 & num3) != 0)
            {
                int num5 = (s[l] >> 2) + 3;
                // The distance is the low 10 bits of the big-endian pair, so 0–1023 back. The
                // length is 3 to 66 bytes.
                int num6 = ((int)s[l] << 8 | (int)s[l + 1]) & 1023;
                l += 2;
                int num7 = num - num6;
                // A reference before the start of the output stops decompression, leaving the rest
                // of d zero.
                if (num7 < 0)
                {
                    return;
                }
                // Copying byte by byte lets a reference overlap its own output, which repeats
                // short runs.
                while ((num5 = num5 - 1) >= 0 && num < num2)
                {
                    d[num++] = d[num7++];
                }
            }
            else
            {
                d[num++] = s[l++];
            }
        }
    }

    private sealed class ResourceReader
    {
        private System.IO.Stream stream;
        private byte[] buffer;

        public ResourceReader(System.IO.Stream stream)
        {
            this.stream = stream;
            this.buffer = new byte[4];
        }

        public System.IO.Stream GetStream()
        {
            return this.stream;
        }

        public short ReadInt16()
        {
            this.Fill(2);
            // Little-endian: buffer[0] is the low byte.
            return (short)((int)this.buffer[0] | (int)this.buffer[1] << 8);
        }

        public int ReadInt32()
        {
            this.Fill(4);
            return ((int)this.buffer[0] | (int)this.buffer[1] << 8 | (int)this.buffer[2] << 16 | (int)this.buffer[3] << 24);
        }

        private static void ThrowEndOfStream()
        {
            throw new System.IO.EndOfStreamException();
        }

        /// <summary>
        /// Fills buffer with exactly num bytes, at most 4. Any early end of stream throws
        /// EndOfStreamException.
        /// </summary>
        private void Fill(int num)
        {
            int num2 = 0;
            int num3 = 0;
            if (num == 1)
            {
                num3 = this.stream.ReadByte();
                if (num3 == -1)
                {
                    ResourceStrings.ResourceReader.ThrowEndOfStream();
                }
                this.buffer[0] = (byte)num3;
                return;
            }
            do
            {
                num3 = this.stream.Read(this.buffer, num2, num - num2);
                if (num3 == 0)
                {
                    ResourceStrings.ResourceReader.ThrowEndOfStream();
                }
                num2 += num3;
            }
            while (num2 < num);
        }

        public void Release()
        {
            // The field is cleared before Close, so a second Release finds null and does nothing.
            System.IO.Stream stream = this.stream;
            this.stream = null;
            if (stream != null)
            {
                stream.Close();
            }
            this.buffer = null;
        }

        /// <summary>
        /// Unlike Fill, an early end of stream here returns a shorter array instead of throwing.
        /// For example, asking for 10 bytes when 6 remain gives a 6-byte array.
        /// </summary>
        public byte[] ReadBytes(int num)
        {
            if (num < 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            byte[] array = new byte[num];
            int num2 = 0;
            do
            {
                int num3 = this.stream.Read(array, num2, num);
                if (num3 == 0)
                {
                    break;
                }
                num2 += num3;
                num -= num3;
            }
            while (num > 0);
            if (num2 != array.Length)
            {
                byte[] array2 = new byte[num2];
                System.Buffer.BlockCopy(array, 0, array2, 0, num2);
                array = array2;
            }
            return array;
        }
    }
}
