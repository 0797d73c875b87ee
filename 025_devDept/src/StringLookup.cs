/*
 * Resolves integer ids to strings stored encoded in an embedded resource and caches the results in
 * a concurrent dictionary. GetString answers from the cache and otherwise calls Decrypt, which
 * under a lock opens the resource on first use, reads its key header, derives a stream key, and
 * then seeks to a position computed from the id to read a key, a length header and a payload.
 * Outside the lock the payload is unmasked, optionally mixed with the assembly's public key token,
 * optionally decompressed and converted to text; an entry marked as a redirect restarts the lookup
 * with a new id. Results that are not marked transient are interned and cached, and the reader is
 * released once the cache reaches a fixed size.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class StringLookup
{
  /// <summary>
  /// Adjusted when the resource is opened; when it holds one particular value, Decrypt returns a
  /// short fallback string in place of any entry.
  /// </summary>
  private static int flags;
  private static byte[] publicKeyToken;
  private static ResourceReader reader;
  private static short keyLength;
  private static byte[] sharedKey;
  private static LookupOptions options;
  /// <summary>
  /// Set by the static constructor and folded into the mask once, when the resource is opened,
  /// after which it is zeroed.
  /// </summary>
  private static int seed;
  /// <summary>
  /// Derived when the resource is opened; later calls reuse it as the mask and also XOR it into
  /// per-entry keys.
  /// </summary>
  private static int streamKey;
  /// <summary>
  /// Serves as the lock object as well, so opening, seeking and reading never run on two threads at
  /// once.
  /// </summary>
  private static ConcurrentDictionary<int, string> cache;

  [MethodImpl(MethodImplOptions.NoInlining)]
  static StringLookup()
  {
    int mixA = 961555572;
    int mixB = -870015729 - mixA;
    StringLookup.cache = new ConcurrentDictionary<int, string>();
    StringLookup.options |= LookupOptions.Enabled;
    StringLookup.seed += -~~-(-~-~~(mixA + -1558085151 - mixB));
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static string GetString(int id)
  {
    string value;
    // A hit returns without taking the lock; a miss always passes true, so the decoded string gets
    // cached unless its entry is marked transient.
    return StringLookup.cache.TryGetValue(id, out value) ? value : StringLookup.Decrypt(id, true);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static string Decrypt(int id, bool intern)
  {
    int mixA = 55925431;
    int mixB = -1927219614 - mixA;
    string result = null;
    bool redirected = false;
    byte[] key;
    byte[] data;
    int length;
    int header;
    int savedFlags;
    int marker;
    int check;
    byte[] token;
    while (true)
    {
      // Only a redirected lookup checks the cache here, because the id has changed to the redirect
      // target, which may already be cached.
      if (redirected && StringLookup.cache.TryGetValue(id, out result))
        return result;
      lock (StringLookup.cache)
      {
        int mask;
        // The first call, or any call after the reader was released, opens the resource, whose
        // name is assembled from packed character codes.
        if (StringLookup.reader == null)
        {
          Assembly executing = Assembly.GetExecutingAssembly();
          StringLookup.flags |= (1964616800 ^ mixA) + mixB;
          StringBuilder nameBuilder = new StringBuilder();
          int part = -883329263 + mixA ^ mixB;
          nameBuilder.Append((char) (byte) (part >> 16)).Append((char) (byte) (part >> 8)).Append((char) (byte) (part >> 24)).Append((char) (byte) part);
          part = (-352990081 ^ mixA) + mixB;
          nameBuilder.Append((char) (byte) part).Append((char) (byte) (part >> 16)).Append((char) (byte) (part >> 24)).Append((char) (byte) (part >> 8));
          part = -917428838 - mixA ^ mixB;
          nameBuilder.Append((char) (byte) (part >> 8)).Append((char) (byte) part).Append((char) (byte) (part >> 24)).Append((char) (byte) (part >> 16));
          part = (mixA ^ 1969353336) + mixB;
          nameBuilder.Append((char) (byte) part).Append((char) (byte) (part >> 8));
          Stream stream = executing.GetManifestResourceStream(nameBuilder.ToString());
          StringLookup.reader = new ResourceReader(stream);
          // A zero header means each entry carries its own key, of the length read next (-1
          // meaning a per-entry size); a non-zero header is the byte length of one shared key read
          // immediately.
          short keyHeader = (short) (StringLookup.reader.ReadInt16() ^ (short) ~-(-~~-(-~-~~(-1927206819 - mixA - mixB))));
          if (keyHeader == 0)
            StringLookup.keyLength = (short) (StringLookup.reader.ReadInt16() ^ (short) ~-(-~~-~-(-~~(mixA ^ -1969320593 ^ mixB))));
          else
            StringLookup.sharedKey = StringLookup.reader.ReadBytes(keyHeader);
          AssemblyName assemblyName = StringLookup.GetAssemblyName(executing);
          StringLookup.publicKeyToken = StringLookup.GetPublicKeyToken(assemblyName);
          mask = StringLookup.seed;
          StringLookup.seed = 0;
          long time = TimeSource.fxi();
          mask ^= (int) time;
          mask ^= -196458699 - mixA - mixB;
          int mixed = (1360045545 ^ mixA) + mixB ^ mask;
          int step = mixA + -2039070359 - mixB;
          SequenceSource.SeedSequence sequence = new SequenceSource.SeedSequence(mixA ^ 1969307362 ^ mixB);
          // The enumerator's values are folded into mixed, and the finally block disposes the
          // enumerator even if the loop throws.
          sequence.zmf = mixed;
          oe<int> enumerator = ((ams<int>) sequence).GetEnumerator();
          try
          {
            while (enumerator.__n019d1a1affb2b66275922cd9())
            {
              int value = enumerator.__n1e7be75d58863356e4f9bc57();
              mixed ^= value - step;
              step -= mixed + 3 >> 8;
            }
          }
          finally
          {
            if (enumerator != null)
              enumerator.__n6869fe22414a8f1015deea67();
          }
          mask ^= mixA + -2038355418 - mixB + -~-~-~~-~(2039070171 - mixA + mixB);
          int product = (mixA + -2039065183 - mixB) * mixed % (-1950207747 - mixA ^ mixB);
          mask ^= -~-~~-(-~~((mixA ^ -176976965) - mixB));
          mask = product + mask;
          StringLookup.streamKey = mask;
          StringLookup.flags = StringLookup.flags & -1987461506 - mixA + mixB ^ mixA + -2039063688 - mixB;
          if (((int) StringLookup.options & -~~-(-~-~~-~(2039070482 - mixA ^ mixB))) == 0)
            StringLookup.flags = (mixA ^ 1969244856) + mixB;
        }
        else
        {
          mask = StringLookup.streamKey;
        }
        if (StringLookup.flags == -2039026514 + mixA - mixB)
        {
          char[] fallbackChars = new char[3];
          fallbackChars[0] = (char) (2039070564 - mixA + mixB);
          fallbackChars[1] = '0';
          fallbackChars[2] = (char) ((-1969305932 ^ mixA) - mixB);
          return new string(fallbackChars);
        }
        // The entry offset comes from the id combined with constants and the mask, and the base
        // stream is positioned there directly.
        int position = id ^ -1913789725 - mixA + mixB ^ mask;
        position ^= (-327437515 ^ mixA) - mixB;
        StringLookup.reader.GetBaseStream().Position = (long) position;
        if (StringLookup.sharedKey != null)
        {
          key = StringLookup.sharedKey;
        }
        else
        {
          short keySize;
          // With a key length of -1, each entry stores its own key size just before the key,
          // masked with the position.
          if (StringLookup.keyLength == -1)
            keySize = (short) (StringLookup.reader.ReadInt16() ^ 2039055933 - mixA + mixB ^ position);
          else
            keySize = StringLookup.keyLength;
          if (keySize == 0)
          {
            key = null;
          }
          else
          {
            key = StringLookup.reader.ReadBytes(keySize);
            // Each key byte is XORed with one byte of streamKey in turn, cycling every four bytes:
            // index 5 uses bits 8 to 15.
            for (int keyIndex = 0; keyIndex != key.Length; keyIndex = 1 + keyIndex)
              key[keyIndex] ^= (byte) (StringLookup.streamKey >> ((keyIndex & 3) << 3));
          }
        }
        length = StringLookup.reader.ReadInt32() ^ position ^ ~-(-~~-~-~(-256987750 + mixA ^ mixB)) ^ mask;
        // A reserved length value marks a redirect whose next four bytes, taken in a shuffled byte
        // order, give the new id, and the loop starts again with that id.
        if (length == (mixA ^ 1969307364) + mixB)
        {
          byte[] target = StringLookup.reader.ReadBytes(4);
          id = 256991845 - mixA - mixB ^ mask;
          id = (target[2] | target[3] << 16 | target[0] << 8 | target[1] << 24) ^ -id;
          redirected = true;
          continue;
        }
        marker = -2038581130 + mixA ^ mixB;
        savedFlags = StringLookup.flags;
        check = savedFlags - 12;
        header = length;
        // The header keeps its flag bits, and length is masked down to the payload size.
        length &= (mixA ^ -2057224477) + mixB;
        data = StringLookup.reader.ReadBytes(length);
        token = StringLookup.publicKeyToken;
      }
      // key, data, header and the flag copies were read under the lock, so everything from here on
      // works on locals.
      break;
    }
    // Three header bits select one-byte characters, a compressed payload, and whether the result
    // is left out of the cache.
    bool narrow = (header & -1390348702 - mixA - mixB) != 0;
    bool compressed = (header & (178176284 ^ mixA ^ mixB)) != 0;
    bool transient = (header & -1294005858 + mixA + mixB) != 0;
    byte keyByte = key[1];
    int count = data.Length;
    byte previous = (byte) (11 + count ^ 7 + keyByte);
    uint state = (key[0] | (uint) key[2] << 8) + ((uint) previous << 3);
    ushort pending = 0;
    int offset = 0;
    // state is a linear congruential generator advanced every second byte; each 16-bit output
    // supplies two mask bytes, low byte first, and each output byte combines the key byte, the
    // previous input byte plus 3 and the mask byte, so every byte depends on the one before it.
    while (offset < count)
    {
      if ((offset & 1) == 0)
      {
        state = state * (uint) (-1927005601 - mixA - mixB) + (uint) (mixA + 1929750625 + mixB);
        pending = (ushort) (state >> 16);
      }
      byte low = (byte) pending;
      pending >>= 8;
      byte current = data[offset];
      data[offset] = (byte) (keyByte ^ current ^ previous + 3 ^ low);
      offset++;
      previous = current;
    }
    // When this holds, each byte is XORed with a token byte rotated left by 3, cycling through the
    // 8 token bytes; token byte 0x01 becomes 0x08.
    if ((token != null) != !(savedFlags == marker))
    {
      for (int tokenIndex = 0; tokenIndex < length; tokenIndex++)
      {
        byte tokenByte = token[7 & tokenIndex];
        tokenByte = (byte) (tokenByte << 3 | tokenByte >> 5);
        data[tokenIndex] = (byte) (data[tokenIndex] ^ tokenByte);
      }
    }
    int size;
    byte[] plain;
    if (!compressed)
    {
      size = length;
      plain = data;
    }
    else
    {
      // The first four payload bytes hold the unpacked size, with data[2] as the lowest byte, then
      // data[3], data[0] and data[1]; the compressed data starts at offset 4.
      size = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
      plain = new byte[size];
      StringLookup.Decompress(data, 4, plain);
    }
    // Narrow entries widen each byte to one char; the others are read as UTF-16 little-endian
    // through Encoding.Unicode.
    if (narrow && check == marker - 12)
    {
      char[] chars = new char[size];
      for (int charIndex = 0; charIndex < size; charIndex = 1 + charIndex)
        chars[charIndex] = (char) plain[charIndex];
      result = new string(chars);
    }
    else
      result = Encoding.Unicode.GetString(plain, 0, plain.Length);
    check += (-1927219573 - mixA ^ mixB) + (check & 3) << 5;
    // If the adjusted check differs from the value derived from marker, the text is replaced by a
    // number formatted with a one-character format.
    if (check != marker - 12 + (1927219741 + mixA + mixB + (marker - 12 & 3) << 5))
    {
      int numeric = id + length ^ -1926283046 - mixA - mixB ^ check & mixA + 1927220907 + mixB;
      StringBuilder format = new StringBuilder();
      int formatChar = -1927219526 - mixA - mixB;
      format.Append((char) (byte) formatChar);
      result = numeric.ToString(format.ToString());
    }
    if (!transient & intern)
    {
      result = string.Intern(result);
      StringLookup.cache[id] = result;
      // Once the cache reaches a fixed count, the reader, shared key and token are released under
      // the lock; a later miss then takes the opening path again.
      if (StringLookup.cache.Count == 1927228652 + mixA + mixB)
      {
        lock (StringLookup.cache)
        {
          if (StringLookup.reader != null)
          {
            StringLookup.reader.Close();
            StringLookup.reader = (ResourceReader) null;
            StringLookup.sharedKey = (byte[]) null;
            StringLookup.publicKeyToken = (byte[]) null;
          }
        }
      }
    }
    return result;
  }

  /// <summary>
  /// If GetName throws, the name is rebuilt by parsing FullName.
  /// </summary>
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

  private static byte[] GetPublicKeyToken(AssemblyName name)
  {
    byte[] publicKeyToken = name.GetPublicKeyToken();
    // An empty token becomes null, so an assembly with a zero-length token is treated like one
    // without a token in the token-mixing check.
    if (publicKeyToken != null && publicKeyToken.Length == 0)
      publicKeyToken = (byte[]) null;
    return publicKeyToken;
  }

  /// <summary>
  /// Expands a byte stream in which each control byte flags the next eight items, least significant
  /// bit first: a set bit marks a two-byte back-reference, a clear bit a literal byte. Bytes 0x14
  /// 0x05 give a run of (0x14 &gt;&gt; 2) + 3 = 8 and a distance of 0x1405 &amp; 1023 = 5, copying
  /// 8 bytes from 5 back, so overlapping copies repeat the pattern.
  /// </summary>
  private static void Decompress(byte[] source, int offset, byte[] target)
  {
    int written = 0;
    // Starting at 128 makes the first shift reach 256, which loads the first control byte before
    // any item is read.
    int bit = 128;
    int control = 0;
    int length = target.Length;
    while (written < length)
    {
      if ((bit = bit << 1) == 256)
      {
        bit = 1;
        control = source[offset++];
      }
      if ((control & bit) != 0)
      {
        int run = (source[offset] >> 2) + 3;
        int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
        offset += 2;
        int from = written - distance;
        // A distance reaching before the start of the output stops the expansion, leaving the rest
        // of target zero.
        if (from < 0)
          return;
        while ((run = run - 1) >= 0 && written < length)
          target[written++] = target[from++];
      }
      else
      {
        target[written++] = source[offset++];
      }
    }
  }

  /// <summary>
  /// Reads little-endian integers and byte blocks from the resource stream, using a four-byte
  /// scratch buffer for the integer reads.
  /// </summary>
  private sealed class ResourceReader
  {
    private Stream stream;
    private byte[] buffer;

    public ResourceReader(Stream stream)
    {
      this.stream = stream;
      this.buffer = new byte[4];
    }

    public Stream GetBaseStream() => this.stream;

    public short ReadInt16()
    {
      this.Fill(2);
      return (short) ((int) this.buffer[0] | (int) this.buffer[1] << 8);
    }

    public int ReadInt32()
    {
      this.Fill(4);
      return (int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16 | (int) this.buffer[3] << 24;
    }

    private static void ThrowEndOfStream() => throw new EndOfStreamException();

    /// <summary>
    /// Keeps reading until count bytes are in the buffer and throws EndOfStreamException if the
    /// stream ends first; a single byte goes through ReadByte.
    /// </summary>
    private void Fill(int count)
    {
      int total = 0;
      int read;
      if (count == 1)
      {
        read = this.stream.ReadByte();
        if (read == -1)
          ResourceReader.ThrowEndOfStream();
        this.buffer[0] = (byte) read;
      }
      else
      {
        do
        {
          read = this.stream.Read(this.buffer, total, count - total);
          if (read == 0)
            ResourceReader.ThrowEndOfStream();
          total += read;
        }
        while (total < count);
      }
    }

    /// <summary>
    /// The field is cleared before the stream is closed, so a second Close leaves the stream alone.
    /// </summary>
    public void Close()
    {
      Stream stream = this.stream;
      this.stream = (Stream) null;
      if (stream != null)
        stream.Close();
      this.buffer = (byte[]) null;
    }

    /// <summary>
    /// Unlike Fill, reaching the end of the stream returns a shorter, trimmed array instead of
    /// throwing, and only a negative count throws.
    /// </summary>
    public byte[] ReadBytes(int count)
    {
      if (count < 0)
        throw new ArgumentOutOfRangeException();
      byte[] result = new byte[count];
      int total = 0;
      do
      {
        int read = this.stream.Read(result, total, count);
        if (read == 0)
          break;
        total += read;
        count -= read;
      }
      while (count > 0);
      if (total != result.Length)
      {
        byte[] trimmed = new byte[total];
        Buffer.BlockCopy((Array) result, 0, (Array) trimmed, 0, total);
        result = trimmed;
      }
      return result;
    }
  }
}
