using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

internal static class StringResources
{
    private static short _fixedKeyLength;
    private static int _state;
    private static int _flags;
    private static int _seed;
    private static ConcurrentDictionary<int, string> _cache;
    private static ResourceStreamReader _reader;
    private static byte[] _sharedKey;
    private static byte[] _publicKeyToken;
    private static int _initialSeed;
    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringResources()
    {
        int seedA = 1697501058;
        int seedB = -179738857 ^ seedA;
        _cache = new ConcurrentDictionary<int, string>();
        _initialSeed += -~-~~-~-(-~~(-1952187076 - seedA - seedB));
        _flags |= 16;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        string value;
        // The lock-free cache read comes first. A miss falls through to Resolve, which takes the
        // lock on the same dictionary.
        if (_cache.TryGetValue(id, out value))
        {
            return value;
        }
        return Resolve(id, true);
    }

    internal static string Resolve(int id)
    {
        return GetString(id);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string Resolve(int id, bool cacheResult)
    {
        int seedA = -73944889;
        int seedB = seedA ^ 1423037613;
        int part;
        int runningKey = 0;
        string text = null;
        byte[] key = null;
        byte[] data = null;
        byte[] token = null;
        int length = 0;
        int headerFlags = 0;
        int state = 0;
        int expectedState = 0;
        int marker = 0;
        bool checkCache = false;
        bool retry;
        do
        {
            // After a redirect, the new id may already be cached, which avoids reading the stream
            // again.
            if (checkCache && _cache.TryGetValue(id, out text))
            {
                return text;
            }
            retry = false;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_cache, ref lockTaken);
                if (_reader == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    _state |= seedA + 1429896529 + seedB;
                    StringBuilder nameBuilder = new StringBuilder();
                    part = -584941449 - seedA - seedB;
                    nameBuilder.Append((char)(byte)(part >> 16)).Append((char)(byte)(part >> 24)).Append((char)(byte)part)
                        .Append((char)(byte)(part >> 8));
                    part = -69640900 + seedA ^ seedB;
                    nameBuilder.Append((char)(byte)part).Append((char)(byte)(part >> 8)).Append((char)(byte)(part >> 16))
                        .Append((char)(byte)(part >> 24));
                    part = (seedA ^ 1052029475) + seedB;
                    nameBuilder.Append((char)(byte)(part >> 16)).Append((char)(byte)(part >> 8)).Append((char)(byte)(part >> 24))
                        .Append((char)(byte)part);
                    part = -1428259675 - seedA - seedB;
                    nameBuilder.Append((char)(byte)part).Append((char)(byte)(part >> 8));
                    Stream resourceStream = assembly.GetManifestResourceStream(nameBuilder.ToString());
                    _reader = new ResourceStreamReader(resourceStream);
                    short keyLength = (short)(_reader.ReadInt16() ^ (short)~-(-~~-~-~-~(seedA + 1428307153 ^ seedB)));
                    if (keyLength == 0)
                    {
                        _fixedKeyLength = (short)(_reader.ReadInt16() ^ (short)(-~~-(-~~-~-~((seedA ^ 1422986912) - seedB))));
                    }
                    else
                    {
                        _sharedKey = _reader.ReadBytes(keyLength);
                    }
                    AssemblyName assemblyName = GetAssemblyName(assembly);
                    _publicKeyToken = GetPublicKeyToken(assemblyName);
                    runningKey = _initialSeed;
                    _initialSeed = 0;
                    runningKey ^= -1969081095 - seedA ^ seedB;
                    runningKey ^= -1878362708 + seedA + seedB;
                    int mixed = 1861201962 - seedA ^ seedB ^ runningKey;
                    int shift = (seedA ^ 1423037464) - seedB;
                    SequenceFactory.TransformedSequence sequence = new SequenceFactory.TransformedSequence(1280396379 - seedA | seedB);
                    sequence.Seed = mixed;
                    ICurrentItem<int> enumerator = ((IStateIterable<int>)sequence).GetEnumerator();
                    try
                    {
                        while (enumerator.IsActive())
                        {
                            int item = enumerator.Current();
                            mixed ^= item - shift;
                            shift -= mixed + 3 >> 8;
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Release();
                        }
                    }
                    int adjustment = (seedA + -1280391088 - seedB) * mixed % (-1434920370 - seedA ^ seedB);
                    runningKey ^= seedA + 1429001217 + seedB + -~-~-~~-~-~((1423037439 ^ seedA) - seedB);
                    runningKey ^= -~~-(-~-~~(seedA + 1987786895 ^ seedB));
                    runningKey += adjustment;
                    _seed = runningKey;
                    _state = _state & -1159850845 - seedA - seedB ^ (seedA ^ -1423046947) + seedB;
                    if ((_flags & ~-(-~~-~-~(-1428286178 - seedA - seedB))) == 0)
                    {
                        _state = seedA + -1280368887 ^ seedB;
                    }
                }
                else
                {
                    runningKey = _seed;
                }
                if (_state == (seedA ^ -1423050857) + seedB)
                {
                    char[] failure = new char[3]
                    {
                        (char)(-1280396437 + seedA ^ seedB),
                        '0',
                        (char)(-1428286071 - seedA - seedB)
                    };
                    text = new string(failure);
                    return text;
                }
                int position = id ^ -1745708584 + seedA + seedB ^ runningKey;
                position ^= -2060431791 - seedA ^ seedB;
                _reader.GetStream().Position = (long)position;
                if (_sharedKey != null)
                {
                    key = _sharedKey;
                }
                else
                {
                    short keyLength;
                    if (_fixedKeyLength == -1)
                    {
                        keyLength = (short)(_reader.ReadInt16() ^ (-1423040283 ^ seedA) + seedB ^ position);
                    }
                    else
                    {
                        keyLength = _fixedKeyLength;
                    }
                    if (keyLength == 0)
                    {
                        key = null;
                    }
                    else
                    {
                        key = _reader.ReadBytes(keyLength);
                        for (int keyIndex = 0; keyIndex != key.Length; keyIndex++)
                        {
                            key[keyIndex] ^= (byte)(_seed >> ((3 & keyIndex) << 3));
                        }
                    }
                }
                int header = _reader.ReadInt32() ^ position ^ -~-~-~~-~(295259833 + seedA ^ seedB) ^ runningKey;
                if (header == (seedA ^ -1423037613 | seedB))
                {
                    byte[] redirect = _reader.ReadBytes(4);
                    id = seedA + 288888762 - seedB ^ runningKey;
                    id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
                    checkCache = true;
                    retry = true;
                }
                else
                {
                    state = _state;
                    expectedState = (-1421503269 ^ seedA) + seedB;
                    marker = state - 12;
                    headerFlags = header;
                    length = header & (-1524503858 + seedA ^ seedB);
                    data = _reader.ReadBytes(length);
                    token = _publicKeyToken;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_cache);
                }
            }
        }
        while (retry);
        bool asciiEncoded = (headerFlags & -1940829091 - seedA + seedB) != 0;
        bool compressed = (headerFlags & (867087267 + seedA ^ seedB)) != 0;
        bool skipCache = (headerFlags & -891415247 - seedA - seedB) != 0;
        byte keyByte = key[1];
        int dataLength = data.Length;
        byte previous = (byte)(11 + dataLength ^ 7 + keyByte);
        uint generator = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
        ushort pad = 0;
        int index = 0;
        while (index < dataLength)
        {
            if ((1 & index) == 0)
            {
                generator = generator * (uint)(seedA ^ 1423087440 ^ seedB) + (uint)(seedA + -1277865370 - seedB);
                pad = (ushort)(generator >> 16);
            }
            byte padByte = (byte)pad;
            pad >>= 8;
            byte current = data[index];
            data[index] = (byte)(keyByte ^ current ^ 3 + previous ^ padByte);
            index++;
            previous = current;
        }
        if ((token != null) != !(state == expectedState))
        {
            for (int tokenIndex = 0; tokenIndex < length; tokenIndex++)
            {
                byte tokenByte = token[7 & tokenIndex];
                tokenByte = (byte)((tokenByte << 3) | (tokenByte >> 5));
                data[tokenIndex] = (byte)(data[tokenIndex] ^ tokenByte);
            }
        }
        byte[] decoded;
        int decodedLength;
        if (!compressed)
        {
            decoded = data;
            decodedLength = length;
        }
        else
        {
            decodedLength = data[2] | (data[0] << 16) | (data[3] << 8) | (data[1] << 24);
            decoded = new byte[decodedLength];
            Decompress(data, 4, decoded);
        }
        if (asciiEncoded && marker == expectedState - 12)
        {
            char[] chars = new char[decodedLength];
            for (int charIndex = 0; charIndex < decodedLength; charIndex++)
            {
                chars[charIndex] = (char)decoded[charIndex];
            }
            text = new string(chars);
        }
        else
        {
            char[] chars = new char[decodedLength / 2];
            int byteIndex = 0;
            int charIndex = 0;
            while (byteIndex < decodedLength)
            {
                chars[charIndex++] = (char)(decoded[byteIndex] | (decoded[byteIndex + 1] << 8));
                byteIndex += 2;
            }
            text = new string(chars);
        }
        marker += (1423037650 ^ seedA ^ seedB) + (3 & marker) << 5;
        if (marker != expectedState - 12 + (-1428286032 - seedA - seedB + (expectedState - 12 & 3) << 5))
        {
            int fallback = length + id ^ (seedA ^ -1420798263) + seedB ^ marker & (-1280397152 + seedA ^ seedB);
            StringBuilder formatBuilder = new StringBuilder();
            part = -1428286071 - seedA - seedB;
            formatBuilder.Append((char)(byte)part);
            text = fallback.ToString(formatBuilder.ToString());
        }
        if (!skipCache & cacheResult)
        {
            text = string.Intern(text);
            _cache[id] = text;
            // When the cache reaches this size the resource stream and keys are released. Any
            // later miss reopens them, because _reader is reset to null.
            if (_cache.Count == (1423044006 ^ seedA ^ seedB))
            {
                bool releaseTaken = false;
                ConcurrentDictionary<int, string> cache = _cache;
                try
                {
                    Monitor.Enter(cache, ref releaseTaken);
                    if (_reader != null)
                    {
                        _reader.Close();
                        _reader = null;
                        _sharedKey = null;
                        _publicKeyToken = null;
                    }
                }
                finally
                {
                    if (releaseTaken)
                    {
                        Monitor.Exit(cache);
                    }
                }
            }
        }
        return text;
    }

    private static AssemblyName GetAssemblyName(Assembly assembly)
    {
        try
        {
            return assembly.GetName();
        }
        catch
        {
            return new AssemblyName(assembly.FullName);
        }
    }

    private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
    {
        byte[] array = assemblyName.GetPublicKeyToken();
        if (array != null && array.Length == 0)
        {
            array = null;
        }
        return array;
    }

    /// <summary>
    /// Back-reference decoder. Each control byte gives 8 flags, low bit first. A set flag means a
    /// 2-byte pair: length is the top 6 bits plus 3, and distance is the low 10 bits. A distance
    /// pointing before the output start ends decoding early, leaving the rest zero.
    /// </summary>
    private static void Decompress(byte[] input, int inputPosition, byte[] output)
    {
        int source;
        int outputPosition = 0;
        int bit = 128;
        int control = 0;
        int outputLength = output.Length;
        while (outputPosition < outputLength)
        {
            if ((bit = bit << 1) == 256)
            {
                bit = 1;
                control = input[inputPosition++];
            }
            if ((control & bit) != 0)
            {
                int count = (input[inputPosition] >> 2) + 3;
                int distance = ((input[inputPosition] << 8) | input[inputPosition + 1]) & 0x3FF;
                inputPosition += 2;
                source = outputPosition - distance;
                if (source < 0)
                {
                    return;
                }
                // The copy may overlap its own output, which repeats the recent bytes. It stops at
                // the output length even if count remains.
                while ((count = count - 1) >= 0)
                {
                    if (outputPosition < outputLength)
                    {
                        output[outputPosition++] = output[source++];
                        continue;
                    }
                    break;
                }
            }
            else
            {
                output[outputPosition++] = input[inputPosition++];
            }
        }
    }

    private sealed class ResourceStreamReader
    {
        private Stream _stream;
        private byte[] _buffer;

        public ResourceStreamReader(Stream stream)
        {
            _stream = stream;
            _buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return _stream;
        }

        public short ReadInt16()
        {
            FillBuffer(2);
            return (short)(_buffer[0] | (_buffer[1] << 8));
        }

        public int ReadInt32()
        {
            FillBuffer(4);
            return _buffer[0] | (_buffer[1] << 8) | (_buffer[2] << 16) | (_buffer[3] << 24);
        }

        private static void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked. A zero read means end of
        /// stream and throws.
        /// </summary>
        private void FillBuffer(int count)
        {
            int offset = 0;
            int read = 0;
            if (count == 1)
            {
                read = _stream.ReadByte();
                if (read == -1)
                {
                    ThrowEndOfStream();
                }
                _buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = _stream.Read(_buffer, offset, count - offset);
                if (read == 0)
                {
                    ThrowEndOfStream();
                }
                offset += read;
            }
            while (offset < count);
        }

        /// <summary>
        /// Clears the field before closing so that a second Close does nothing.
        /// </summary>
        public void Close()
        {
            Stream stream = _stream;
            _stream = null;
            stream?.Close();
            _buffer = null;
        }

        /// <summary>
        /// A short stream is not an error here; the returned array is trimmed to the bytes actually
        /// read.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] array = new byte[count];
            int offset = 0;
            do
            {
                int read = _stream.Read(array, offset, count);
                if (read == 0)
                {
                    break;
                }
                offset += read;
                count -= read;
            }
            while (count > 0);
            if (offset != array.Length)
            {
                byte[] array2 = new byte[offset];
                Buffer.BlockCopy(array, 0, array2, 0, offset);
                array = array2;
            }
            return array;
        }
    }
}
