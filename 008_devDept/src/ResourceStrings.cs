/*
 * Decodes string resources by integer id and caches them, and reads or writes several font-table
 * and drawing-operator structures that look up their names, messages and format strings through
 * that cache. ResourceStrings opens an embedded manifest resource on the first cache miss and
 * derives a key from it. For each id it seeks to an entry, unmasks and possibly decompresses the
 * bytes, then turns them into text. GlyphLoader copies a glyph table into its own big-endian
 * reader and builds simple outlines before composite ones, which are assembled from outlines
 * already built. The operator classes write their operands to a stream, and the remaining classes
 * wrap native pointers, pinned buffers and unmanaged callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

internal static partial class ResourceStrings
{
  /// <summary>
  /// Set while the resource reader is opened; LoadString copies it into stateMark under the lock
  /// and compares it with stateCheck to choose between decoding paths.
  /// </summary>
  private static int state;
  private static ResourceFlags flags;
  /// <summary>
  /// Derived once when the reader opens and reused on later opens through the else branch; it
  /// scrambles entry positions and lengths and masks per-entry key bytes.
  /// </summary>
  private static int key;
  /// <summary>
  /// Also serves as the lock object guarding reader, its stream position and the key fields, so
  /// every seek and read happens under one lock.
  /// </summary>
  private static ConcurrentDictionary<int, string> cache;
  /// <summary>
  /// Non-null only when the resource header gives a nonzero key size; then every entry shares these
  /// bytes instead of carrying its own key.
  /// </summary>
  private static byte[] sharedKey;
  /// <summary>
  /// Read only when the header key size is zero; -1 means each entry stores its own key length, and
  /// any other value is a fixed per-entry key length.
  /// </summary>
  private static short keyLength;
  /// <summary>
  /// Consumed when the reader is first opened and then reset to 0.
  /// </summary>
  private static int seed;
  private static byte[] publicKeyToken;
  /// <summary>
  /// Null until the first cache miss, and set back to null once the cache reaches its size
  /// threshold.
  /// </summary>
  private static ResourceReader reader;

  /// <summary>
  /// Creates the cache and sets the Initialized flag that LoadString checks after opening the
  /// reader; seed is adjusted by fixed arithmetic.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  static ResourceStrings()
  {
    int num = -1938873649;
    int num2 = 278428513 - num;
    cache = new ConcurrentDictionary<int, string>();
    flags = ResourceFlags.Initialized | flags;
    seed += -((-898695168 ^ num) + num2) - 2;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static string GetString(int id)
  {
    // A hit returns without taking the lock; a miss decodes the entry and asks for the result to
    // be cached.
    if (cache.TryGetValue(id, out string text))
    {
      return text;
    }
    return LoadString(id, true);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static string LoadString(int id, bool cacheResult)
  {
    int num = -890983488;
    int num2 = 713471579 - num;
    string text;
    int currentKey = 0;
    int length = 0;
    int flagsWord = 0;
    int stateMark = 0;
    int stateCheck = 0;
    byte[] data = null;
    byte[] streamKey = null;
    byte[] token = null;

    // The loop repeats only when an entry redirects to another id; every other path leaves it
    // through the break or a return.
    while (true)
    {
      bool redirected = false;
      // Seeking and reading go through one shared stream, so they must not interleave between
      // threads; the decoding after the block works only on local copies.
      lock (cache)
      {
        // The reader is opened lazily and reopened after it has been released at the cache
        // threshold.
        if (reader == null)
        {
          Assembly assembly = Assembly.GetExecutingAssembly();
          state |= num + -1797918371 - num2;
          StringBuilder builder = new StringBuilder();
          int part = -1958362834 - num + num2;
          // Each computed int supplies two characters, its high and low 16 bits, in alternating
          // order; the assembled text names the embedded manifest resource.
          builder.Append((char)(part >> 16)).Append((char)part);
          part = num + -1262518575 ^ num2;
          builder.Append((char)part).Append((char)(part >> 16));
          part = (num ^ 176406191) + num2;
          builder.Append((char)(part >> 16)).Append((char)part);
          part = 1250874975 - num ^ num2;
          builder.Append((char)part).Append((char)(part >> 16));
          part = num + -1262059811 - num2;
          builder.Append((char)(part >> 16)).Append((char)part);
          part = (num ^ 176996015) + num2;
          builder.Append((char)part).Append((char)(part >> 16));
          Stream stream = assembly.GetManifestResourceStream(builder.ToString());
          reader = new ResourceReader(stream);
          // The header's first Int16 picks the key mode: zero means a key length follows, any
          // other value is the size of one shared key.
          short keySize = (short)(reader.ReadInt16() ^ (short)(-(713497466 - num ^ num2) - 2));
          if (keySize == 0)
          {
            keyLength = (short)(reader.ReadInt16() ^ (short)(1 - (num + -1799535438 - num2)));
          }
          else
          {
            sharedKey = reader.ReadBytes(keySize);
          }
          // With no public key token this is null, which changes whether the token mask is applied
          // later.
          publicKeyToken = GetPublicKeyToken(GetAssemblyName(assembly));
          // The seed is used only once; clearing it means later opens start from zero.
          currentKey = seed;
          seed = 0;
          long stamp = bcn.wxk();
          currentKey ^= (int)stamp;
          currentKey ^= num ^ -2045370912 ^ num2;
          currentKey ^= num + -1380759049 - num2;
          // The enumerated values are folded into mixed with a running shift, and the result is
          // combined into the final key below.
          int shift = 0;
          int mixed = (713476598 - num ^ num2) * currentKey % ((num ^ -1414663352) - num2);
          bwj.bwk sequence = new bwj.bwk(num + -713471581 + num2);
          sequence.aaup = mixed;
          auw<int> enumerator = ((ps<int>)sequence).GetEnumerator();
          try
          {
            while (enumerator.__n0859f5236fcb1bd760cbd85e())
            {
              int current = enumerator.__n98c79172e53b756f637d893e();
              mixed ^= current - shift;
              shift += mixed >> 1;
            }
          }
          finally
          {
            if (enumerator != null)
            {
              enumerator.__nda08a4e72c0bc81ee8e26f7c();
            }
          }
          currentKey ^= -(146090687 - num ^ num2);
          int adjusted = (mixed - (147634064 - num ^ num2)) ^ ((348698524 ^ num) - num2);
          currentKey = adjusted + currentKey;
          key = currentKey;
          state = (state & (-445036265 + num + num2)) ^ (713472991 - num ^ num2);
          // Without the Initialized flag, state is overwritten with a different value, which
          // steers the state checks further down.
          if ((flags & ResourceFlags.Initialized) == 0)
          {
            state = 713515541 - num - num2;
          }
        }
        else
        {
          // The key is already derived, so only the value saved in the field is needed.
          currentKey = key;
        }

        // In this state a fixed three-character string is returned for every id, before any entry
        // is read and without caching it.
        if (state == (num ^ 1790577375) + num2)
        {
          return new string(new[] { (char)(num + -1799528653 - num2), '0', (char)((1790533245 ^ num) + num2) });
        }

        // The entry offset is the id combined by XOR with constants and the derived key, so each
        // id maps to its own position in the stream.
        int position = id ^ (666531518 - num ^ num2) ^ currentKey;
        position ^= 1004970747 + num + num2;
        reader.GetStream().Position = position;
        if (sharedKey != null)
        {
          streamKey = sharedKey;
        }
        else
        {
          short size;
          if (keyLength == -1)
          {
            // The stored size is XORed with the entry position, so the same raw bytes give
            // different sizes at different offsets.
            size = (short)(reader.ReadInt16() ^ (1799504043 - num ^ num2) ^ position);
          }
          else
          {
            size = keyLength;
          }
          if (size == 0)
          {
            streamKey = null;
          }
          else
          {
            streamKey = reader.ReadBytes(size);
            // Each key byte is XORed with one byte of key, cycling low to high: (3 & i) << 3 gives
            // shifts 0, 8, 16, 24 for i = 0..3, then 0 again at i = 4.
            for (int i = 0; i != streamKey.Length; i++)
            {
              streamKey[i] ^= (byte)(key >> ((3 & i) << 3));
            }
          }
        }

        // The stored length is unmasked with the entry position, a constant and the key; its low
        // bits are the byte count and its high bits are entry flags.
        length = reader.ReadInt32() ^ position ^ (-(num + 310919470 + num2) - 3) ^ currentKey;
        // This value marks an entry that stores another id instead of text; the four bytes that
        // follow give that id.
        if (length == (num ^ -1790533287) - num2)
        {
          byte[] target = reader.ReadBytes(4);
          id = 1748479663 - num ^ num2 ^ currentKey;
          // Bytes b0..b3 are assembled as b1<<24 | b3<<16 | b0<<8 | b2, then XORed with the
          // negated mask; the loop retries with the new id after checking the cache for it.
          id = (target[2] | target[3] << 16 | target[0] << 8 | target[1] << 24) ^ -id;
          redirected = true;
        }
        else
        {
          // stateCheck and stateMark are captured under the lock; when they differ, the text path
          // changes below.
          stateCheck = (num ^ -1788987167) - num2;
          stateMark = state;
          flagsWord = length;
          // The mask keeps only the byte count; flagsWord keeps the whole word so the flag bits
          // can be tested after the lock is released.
          length &= -2055648860 + num ^ num2;
          data = reader.ReadBytes(length);
          token = publicKeyToken;
        }
      }

      if (!redirected)
      {
        break;
      }
      if (cache.TryGetValue(id, out text))
      {
        return text;
      }
    }

    // Three flag bits of the entry choose single-byte text, compression, and whether the result
    // may be cached.
    bool asciiText = (flagsWord & ((num ^ 179920549) + num2)) != 0;
    bool compressed = (flagsWord & (1787213403 - num - num2)) != 0;
    bool skipCache = (flagsWord & (num + 1434012069 + num2)) != 0;
    byte second = streamKey[1];
    int count = data.Length;
    // The feedback byte starts from the data length and the second key byte, so equal plaintexts
    // of different lengths decode with different streams.
    byte previous = (byte)((count + 11) ^ (7 + second));
    // The generator is seeded from key bytes 0 and 2 plus the feedback byte shifted by 3.
    uint generator = (streamKey[0] | (uint)streamKey[2] << 8) + ((uint)previous << 3);
    ushort bits = 0;
    for (int i = 0; i < count; i++)
    {
      // The generator steps once per two bytes: its top 16 bits feed the low byte into even
      // positions and the high byte into odd positions.
      if ((1 & i) == 0)
      {
        generator = generator * (uint)(713685592 - num - num2) + (uint)(num ^ -1788854376 ^ num2);
        bits = (ushort)(generator >> 16);
      }
      byte low = (byte)bits;
      bits >>= 8;
      byte current = data[i];
      // previous takes the encoded byte, not the decoded one, so each output byte depends on the
      // input byte before it.
      data[i] = (byte)(current ^ second ^ (previous + 3) ^ low);
      previous = current;
    }

    // The token mask runs when exactly one of these holds: a token exists, or the state check
    // failed; for example, a signed assembly with matching state is masked and an unsigned one is
    // not.
    if ((token != null) != (stateMark != stateCheck))
    {
      for (int i = 0; i < length; i++)
      {
        byte mask = token[i & 7];
        // The token byte is rotated left by 3 bits, e.g. 0x81 becomes 0x0C, and the eight token
        // bytes repeat along the data.
        mask = (byte)(mask << 3 | mask >> 5);
        data[i] ^= mask;
      }
    }

    byte[] plain;
    int plainLength;
    if (!compressed)
    {
      plain = data;
      plainLength = length;
    }
    else
    {
      // A compressed entry begins with its output length, assembled as d1<<24 | d0<<16 | d3<<8 |
      // d2; the packed data starts at offset 4.
      plainLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
      plain = new byte[plainLength];
      Decompress(data, 4, plain);
    }

    int marker = stateMark - 12;
    // Single-byte text widens each byte into one char; otherwise the bytes are decoded as
    // little-endian UTF-16.
    if (asciiText && marker == stateCheck - 12)
    {
      char[] chars = new char[plainLength];
      for (int i = 0; i < plainLength; i++)
      {
        chars[i] = (char)plain[i];
      }
      text = new string(chars);
    }
    else
    {
      text = Encoding.Unicode.GetString(plain, 0, plain.Length);
    }

    marker += (num + -713471452 + num2 + (3 & marker)) << 5;
    // If the adjusted marks disagree, the text is replaced by a number derived from the id and
    // length, formatted with a one-character format string.
    if (marker != stateCheck - 12 + (((-1790533340 ^ num ^ num2) + ((stateCheck - 12) & 3)) << 5))
    {
      int value = (id + length) ^ (-712535011 + num + num2) ^ (marker & (713472854 - num ^ num2));
      StringBuilder format = new StringBuilder();
      int code = (num ^ 1790533245) + num2;
      format.Append((char)(byte)code);
      text = value.ToString(format.ToString());
    }

    // Interning makes equal strings share one instance; entries flagged to skip the cache are
    // decoded again on every request.
    if (!skipCache & cacheResult)
    {
      text = string.Intern(text);
      cache[id] = text;
      // At a fixed number of cached strings the stream is closed and the key material dropped,
      // under the lock so no reader is in use at that moment.
      if (cache.Count == num + -1799517462 - num2)
      {
        lock (cache)
        {
          if (reader != null)
          {
            reader.Close();
            reader = null;
            sharedKey = null;
            publicKeyToken = null;
          }
        }
      }
    }
    return text;
  }

  /// <summary>
  /// If GetName throws, the name is parsed from FullName instead.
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

  /// <summary>
  /// An empty token is normalized to null, so an unsigned assembly and a missing token take the
  /// same path.
  /// </summary>
  private static byte[] GetPublicKeyToken(AssemblyName name)
  {
    byte[] token = name.GetPublicKeyToken();
    if (token != null && token.Length == 0)
    {
      token = null;
    }
    return token;
  }

  /// <summary>
  /// Unpacks a byte-oriented LZ format into target until it is full: each control byte gives eight
  /// flags, least significant bit first, and each flag selects a back-reference or a literal.
  /// </summary>
  private static void Decompress(byte[] source, int offset, byte[] target)
  {
    int written = 0;
    int copyFrom;
    int control = 0;
    // Starting at 128 makes the first shift reach 256, which reads the first control byte before
    // any item.
    int bit = 128;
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
        // Two bytes encode a back-reference: the top six bits of the first give length - 3 (3..66)
        // and the low ten bits of both give the distance; e.g. 0x0C 0x02 copies 6 bytes from 2
        // back.
        int count = (source[offset] >> 2) + 3;
        int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
        offset += 2;
        copyFrom = written - distance;
        // A distance reaching before the start of the output stops decoding, leaving the rest of
        // target zero.
        if (copyFrom < 0)
        {
          return;
        }
        // Copying byte by byte lets a short distance repeat a pattern; with distance 2 and length
        // 6 the last two bytes appear three more times.
        while (--count >= 0 && written < length)
        {
          target[written++] = target[copyFrom++];
        }
      }
      else
      {
        target[written++] = source[offset++];
      }
    }
  }

  /// <summary>
  /// Reads little-endian integers and raw bytes from the resource stream through a 4-byte scratch
  /// buffer.
  /// </summary>
  private sealed class ResourceReader
  {
    private Stream stream;
    private byte[] buffer;

    public ResourceReader(Stream stream)
    {
      this.stream = stream;
      buffer = new byte[4];
    }

    public Stream GetStream()
    {
      return stream;
    }

    public short ReadInt16()
    {
      Fill(2);
      return (short)(buffer[0] | buffer[1] << 8);
    }

    public int ReadInt32()
    {
      Fill(4);
      return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
    }

    private static void ThrowEndOfStream()
    {
      throw new EndOfStreamException();
    }

    /// <summary>
    /// Reads exactly count bytes into buffer, looping over short reads and throwing
    /// EndOfStreamException if the stream ends first.
    /// </summary>
    private void Fill(int count)
    {
      int offset = 0;
      int read = 0;
      if (count == 1)
      {
        read = stream.ReadByte();
        if (read == -1)
        {
          ThrowEndOfStream();
        }
        buffer[0] = (byte)read;
        return;
      }
      do
      {
        read = stream.Read(buffer, offset, count - offset);
        if (read == 0)
        {
          ThrowEndOfStream();
        }
        offset += read;
      } while (offset < count);
    }

    /// <summary>
    /// The stream field is cleared before closing, so the reader holds no stream afterwards even if
    /// Close throws.
    /// </summary>
    public void Close()
    {
      Stream current = stream;
      stream = null;
      if (current != null)
      {
        current.Close();
      }
      buffer = null;
    }

    /// <summary>
    /// Unlike Fill, running out of data does not throw; the array is trimmed to the bytes actually
    /// read.
    /// </summary>
    public byte[] ReadBytes(int count)
    {
      if (count < 0)
      {
        throw new ArgumentOutOfRangeException();
      }
      byte[] result = new byte[count];
      int offset = 0;
      do
      {
        int read = stream.Read(result, offset, count);
        if (read == 0)
        {
          break;
        }
        offset += read;
        count -= read;
      } while (count > 0);
      if (offset != result.Length)
      {
        byte[] shorter = new byte[offset];
        Buffer.BlockCopy(result, 0, shorter, 0, offset);
        result = shorter;
      }
      return result;
    }
  }
}

/// <summary>
/// Fields are hidden from the debugger view; CopyFrom fills Position, X and y from a PointSource
/// and leaves z and w unchanged.
/// </summary>
internal struct PositionedVertex : IItemProcessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PointBase Position;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float X;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private float y;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private float z;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private float w;

  public void CopyFrom(PointSource source)
  {
    Position.__ncec1881d7f043a3efc08791a(source);
    X = source.xsa;
    y = source.xsd;
  }

  /// <summary>
  /// Returns the unmanaged size of this struct in bytes, as computed by Marshal.SizeOf.
  /// </summary>
  public int GetProcessedCount()
  {
    return Marshal.SizeOf<PositionedVertex>(this);
  }
}

/// <summary>
/// Both checks scale with the shape's angle; IsAbove compares against 0.22 times the angle, e.g.
/// with angle 100 it is true for values above 22.
/// </summary>
internal static class HitTest
{
  public static double Threshold(ShapeElement shape)
  {
    return shape.GetAngle() * 0.27;
  }

  public static bool IsAbove(double value, ShapeElement shape)
  {
    return value > Threshold(shape) - shape.GetAngle() * 0.05;
  }
}

/// <summary>
/// Holds a table record, a scale stored as decimal and an index that Read fills with the table's
/// count field.
/// </summary>
internal class SizedItem : INamedNode
{
  private readonly GlyphTableRecord record;
  private readonly decimal scale;
  private readonly int index;

  public SizedItem(GlyphTableRecord record, float scale, int index)
  {
    this.record = record;
    this.scale = (decimal)scale;
    this.index = index;
  }

  public string Name()
  {
    return ResourceStrings.GetString(984704514);
  }

  public GlyphTableRecord GetContent()
  {
    return record;
  }

  public bool IsUnitScale()
  {
    return GetScale() == 0.5m;
  }

  public decimal GetScale()
  {
    return scale;
  }

  public int GetIndex()
  {
    return index;
  }

  /// <summary>
  /// The layout matches the OpenType maxp table: version 0.5 carries only the glyph count, and any
  /// other version has thirteen more UInt16 limits.
  /// </summary>
  public static SizedItem Read(BigEndianReader reader, GlyphTableRecord record)
  {
    reader.Seek(record.sll());
    float version = reader.ReadFixed();
    ushort count = reader.ReadUInt16();
    // A version within float.Epsilon of 0.5 returns the short form without reading further.
    if (Math.Abs(version - 0.5) < float.Epsilon)
    {
      return new SizedItem(record, version, count);
    }
    ushort maxPoints = reader.ReadUInt16();
    ushort maxContours = reader.ReadUInt16();
    ushort maxCompositePoints = reader.ReadUInt16();
    ushort maxCompositeContours = reader.ReadUInt16();
    ushort maxZones = reader.ReadUInt16();
    ushort maxTwilightPoints = reader.ReadUInt16();
    ushort maxStorage = reader.ReadUInt16();
    ushort maxFunctionDefs = reader.ReadUInt16();
    ushort maxInstructionDefs = reader.ReadUInt16();
    ushort maxStackElements = reader.ReadUInt16();
    ushort maxSizeOfInstructions = reader.ReadUInt16();
    ushort maxComponentElements = reader.ReadUInt16();
    ushort maxComponentDepth = reader.ReadUInt16();
    return new pj(record, version, count, maxPoints, maxContours, maxCompositePoints, maxCompositeContours, maxZones, maxTwilightPoints, maxStorage, maxFunctionDefs, maxInstructionDefs, maxStackElements, maxSizeOfInstructions, maxComponentElements, maxComponentDepth);
  }
}

internal sealed partial class DelegateMarshaller : nb
{
  /// <summary>
  /// Keyed by native pointer with an IntPtr-specific comparer; each value keeps a stream together
  /// with the GCHandle that pins it.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly Dictionary<IntPtr, PinnedStream> streams = new Dictionary<IntPtr, PinnedStream>(IntPtrComparers.Default);

  public DelegateMarshaller()
  {
  }

  /// <summary>
  /// One callback table is shared by every instance and returned by the override below.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private static readonly MarshalCallbacks callbacks = new MarshalCallbacks();

  public static IntPtr GetHandle(IStreamTransform transform)
  {
    return ComObjectBase.wtu<IStreamTransform>(transform);
  }

  protected override CallbackTable __ne96c6dceaffe2cb94e6eff4e()
  {
    return callbacks;
  }

  private sealed partial class MarshalCallbacks : CallbackTable
  {
    /// <summary>
    /// Registers the open callback and then the release callback, matching the two slots passed to
    /// the base constructor.
    /// </summary>
    public MarshalCallbacks() : base(2)
    {
      RegisterCallback(new OpenCallback(ocb));
      RegisterCallback(new ReleaseCallback(occ));
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResourceOwner ReleaseCallback(IntPtr thisPointer, IntPtr data);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResourceOwner OpenCallback(IntPtr thisPointer, StreamMode mode, IntPtr name, IntPtr parent, ref IntPtr data, ref int size);
  }

  private struct PinnedStream
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Stream Stream;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public GCHandle Handle;

    public PinnedStream(Stream stream, GCHandle handle)
    {
      Stream = stream;
      Handle = handle;
    }

    /// <summary>
    /// GCHandle.Free throws on a handle that was never allocated, so a default instance is skipped.
    /// </summary>
    public void Release()
    {
      if (Handle.IsAllocated)
      {
        Handle.Free();
      }
    }
  }
}

/// <summary>
/// Parses a TrueType-style glyph table from a private copy of its bytes; offsets holds one more
/// entry than there are glyphs, and glyph i spans offsets[i] to offsets[i + 1].
/// </summary>
internal sealed class GlyphLoader : INamedNode
{
  private readonly IReadOnlyList<uint> offsets;
  private readonly BoundingBox bounds;
  private BigEndianReader reader;
  private readonly GlyphTableRecord record;
  private readonly Lazy<IReadOnlyList<oe>> glyphs;

  /// <summary>
  /// Fields are assigned before the checks; a reader whose length differs from the record length is
  /// rejected.
  /// </summary>
  public GlyphLoader(GlyphTableRecord record, IReadOnlyList<uint> offsets, BoundingBox bounds, BigEndianReader reader)
  {
    this.offsets = offsets;
    this.bounds = bounds;
    this.reader = reader;
    this.record = record;
    if (reader == null)
    {
      throw new ArgumentNullException(ResourceStrings.GetString(984709740));
    }
    if (offsets == null)
    {
      throw new ArgumentNullException(ResourceStrings.GetString(984709729));
    }
    if (reader.Length() != record.GetLength())
    {
      throw new ArgumentException(string.Format(ResourceStrings.GetString(984709658), record.GetLength(), reader.Length()));
    }
    // Glyphs are parsed only on the first GetGlyphs call, and Lazy runs LoadGlyphs once.
    glyphs = new Lazy<IReadOnlyList<oe>>(new Func<IReadOnlyList<oe>>(LoadGlyphs));
  }

  public string Name()
  {
    return ResourceStrings.GetString(984704447);
  }

  public GlyphTableRecord GetContent()
  {
    return record;
  }

  public IReadOnlyList<oe> GetGlyphs()
  {
    return glyphs.Value;
  }

  public bool TryGetMetrics(int index, out BoundingBox box)
  {
    box = default(BoundingBox);
    // Valid indices run from 0 to offsets.Count - 2, since the last offset only marks where the
    // final glyph ends.
    if (index < 0 || index >= offsets.Count - 1)
    {
      return false;
    }
    uint offset = offsets[index];
    // A glyph whose next offset is not greater has no data and gets an all-zero box.
    if (offsets[index + 1] <= offset)
    {
      box = new BoundingBox((short)0, (short)0, (short)0, (short)0);
      return true;
    }
    reader.Seek(offset);
    // Skips the contour count to reach the four box coordinates.
    reader.ReadInt16();
    short xMin = reader.ReadInt16();
    short yMin = reader.ReadInt16();
    short xMax = reader.ReadInt16();
    short yMax = reader.ReadInt16();
    box = new BoundingBox(xMin, yMin, xMax, yMax);
    return true;
  }

  public static GlyphLoader Load(BigEndianReader reader, GlyphTableRecord record, chm.ReadContext context)
  {
    reader.Seek(record.sll());
    byte[] data = reader.ReadBytes((int)record.GetLength());
    // The table bytes are copied into a new reader, so glyph offsets are measured from the start
    // of the table.
    return new GlyphLoader(record, context.addd().yjq(), context.adcx().airw(), new BigEndianReader(data));
  }

  private IReadOnlyList<oe> LoadGlyphs()
  {
    if (reader == null)
    {
      throw new InvalidOperationException(ResourceStrings.GetString(984709884));
    }
    BigEndianReader source = reader;
    IReadOnlyList<uint> glyphOffsets = offsets;
    // Count is one less than the offsets, so an offset list with n + 1 entries yields n glyphs.
    int count = glyphOffsets.Count - 1;
    oe[] result = new oe[count];
    oe empty = awd.tqh(bounds);
    // Composite glyphs are only recorded in this first pass, with the position after their header,
    // because their components may not be parsed yet.
    Dictionary<int, CompositeHeader> composites = new Dictionary<int, CompositeHeader>();
    for (int i = 0; i < count; i++)
    {
      if (glyphOffsets[i + 1] <= glyphOffsets[i])
      {
        result[i] = empty;
      }
      else
      {
        source.Seek(glyphOffsets[i]);
        short contourCount = source.ReadInt16();
        short xMin = source.ReadInt16();
        short yMin = source.ReadInt16();
        short xMax = source.ReadInt16();
        short yMax = source.ReadInt16();
        BoundingBox box = new BoundingBox(xMin, yMin, xMax, yMax);
        if (contourCount >= 0)
        {
          result[i] = ReadSimpleGlyph(source, contourCount, box);
        }
        else
        {
          composites.Add(i, new CompositeHeader(source.Position(), box, contourCount));
        }
      }
    }
    // The second pass builds composites, which can read simple glyphs from result and build nested
    // composites on demand.
    foreach (KeyValuePair<int, CompositeHeader> pair in composites)
    {
      result[pair.Key] = ReadCompositeGlyph(source, pair.Value, composites, result, empty);
    }
    return result;
  }

  private static awd ReadSimpleGlyph(BigEndianReader reader, short contourCount, BoundingBox box)
  {
    if (contourCount == 0)
    {
      return new awd(true, EmptyCollections<byte>.GetEmpty(), EmptyCollections<ushort>.GetEmpty(), EmptyCollections<adz>.GetEmpty(), new BoundingBox((short)0, (short)0, (short)0, (short)0));
    }
    ushort[] endPoints = reader.ReadUInt16Array(contourCount);
    ushort instructionLength = reader.ReadUInt16();
    byte[] instructions = reader.ReadBytes(instructionLength);
    int pointCount = 0;
    if (contourCount > 0)
    {
      // The last contour's end index plus one is the point count, e.g. end points [2, 5] give 6
      // points.
      pointCount = endPoints[contourCount - 1] + 1;
    }
    GlyphFlags[] flags = ReadFlags(reader, pointCount);
    short[] xs = ReadCoordinates(reader, pointCount, flags, GlyphFlags.XShortVector, GlyphFlags.XIsSameOrPositive);
    short[] ys = ReadCoordinates(reader, pointCount, flags, GlyphFlags.YShortVector, GlyphFlags.YIsSameOrPositive);
    int contour = endPoints.Length - 1;
    int endPoint = -1;
    adz[] points = new adz[xs.Length];
    // Points are visited backwards so each contour's end point is found first; with end points [2,
    // 5], points 5 and 2 are marked as ends.
    for (int i = xs.Length - 1; i >= 0; i--)
    {
      if (endPoint == -1)
      {
        endPoint = endPoints[contour];
      }
      bool isEnd = endPoint == i;
      // At the first contour there is no earlier end point to load, so endPoint stays at that
      // contour's end.
      if (isEnd && contour > 0)
      {
        contour--;
        endPoint = -1;
      }
      bool onCurve = (flags[i] & GlyphFlags.OnCurve) == GlyphFlags.OnCurve;
      points[i] = new adz(xs[i], ys[i], onCurve, isEnd);
    }
    return new awd(true, instructions, endPoints, points, box);
  }

  private static oe ReadCompositeGlyph(BigEndianReader reader, CompositeHeader header, Dictionary<int, CompositeHeader> headers, oe[] glyphs, oe empty)
  {
    reader.Seek(header.GetDataOffset());
    List<CompositeEntry> components = new List<CompositeEntry>();
    ComponentFlags flags;
    do
    {
      flags = (ComponentFlags)reader.ReadUInt16();
      ushort glyphIndex = reader.ReadUInt16();
      // Component indices outside the glyph array are rejected with a formatted message.
      if (glyphIndex >= glyphs.Length)
      {
        throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984709763), glyphIndex));
      }
      oe glyph = glyphs[glyphIndex];
      // A null slot can only be a composite not yet built; any other index reaching here is
      // rejected.
      if (glyph == null)
      {
        if (!headers.TryGetValue(glyphIndex, out CompositeHeader nested))
        {
          throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984709763), glyphIndex));
        }
        long position = reader.Position();
        // The empty placeholder is stored before recursing, so a component chain that leads back
        // to this glyph ends there instead of recursing forever.
        glyphs[glyphIndex] = empty;
        glyph = ReadCompositeGlyph(reader, nested, headers, glyphs, empty);
        // Restores the position that the nested read moved, so the rest of this component record
        // is read from the right place.
        reader.Seek(position);
        glyphs[glyphIndex] = glyph;
      }
      short argument1;
      short argument2;
      if (HasFlag(flags, ComponentFlags.ArgumentsAreWords))
      {
        argument1 = reader.ReadInt16();
        argument2 = reader.ReadInt16();
      }
      else
      {
        // The byte form of the arguments is read as signed, -128 to 127.
        argument1 = (sbyte)reader.ReadByte();
        argument2 = (sbyte)reader.ReadByte();
      }
      // An identity transform is used unless one of the three scale forms is present; the checks
      // are exclusive and tried in this order.
      double scaleX = 1d;
      double skew0 = 0d;
      double skew1 = 0d;
      double scaleY = 1d;
      if (HasFlag(flags, ComponentFlags.HasScale))
      {
        scaleX = ReadF2Dot14(reader);
        scaleY = scaleX;
      }
      else if (HasFlag(flags, ComponentFlags.HasXAndYScale))
      {
        scaleX = ReadF2Dot14(reader);
        scaleY = ReadF2Dot14(reader);
      }
      else if (HasFlag(flags, ComponentFlags.HasTwoByTwo))
      {
        scaleX = ReadF2Dot14(reader);
        skew0 = ReadF2Dot14(reader);
        skew1 = ReadF2Dot14(reader);
        scaleY = ReadF2Dot14(reader);
      }
      // Components positioned by point matching instead of x/y offsets are read but not added to
      // the result.
      if (HasFlag(flags, ComponentFlags.ArgumentsAreXYValues))
      {
        components.Add(new CompositeEntry(glyphIndex, new afj(scaleX, skew0, skew1, scaleY, argument1, argument2)));
      }
    } while (HasFlag(flags, ComponentFlags.MoreComponents));

    oe combined = null;
    foreach (CompositeEntry entry in components)
    {
      oe transformed = glyphs[entry.GetGlyphIndex()].__nc16587b57b93f7767f1fedcc(entry.GetTransform());
      if (combined == null)
      {
        combined = transformed;
      }
      else
      {
        combined = combined.__nb664b2139d201b703438a0a4(transformed);
      }
    }
    // A composite with no usable components becomes the empty glyph's data, keeping the bounds
    // from its own header.
    combined = combined ?? empty;
    return new awd(false, combined.__n75ac0089451751e09cdbb5ca(), combined.__n4ddb33d6ccde5eab52c59302(), combined.__n08113b5c37b8ae5e4b9c8f9b(), header.GetBounds());
  }

  /// <summary>
  /// A flag with the Repeat bit is followed by a count of extra copies, e.g. a count of 3 fills
  /// four entries and advances i past them.
  /// </summary>
  private static GlyphFlags[] ReadFlags(BigEndianReader reader, int count)
  {
    GlyphFlags[] flags = new GlyphFlags[count];
    for (int i = 0; i < count; i++)
    {
      flags[i] = (GlyphFlags)reader.ReadByte();
      if ((flags[i] & GlyphFlags.Repeat) == GlyphFlags.Repeat)
      {
        byte repeat = reader.ReadByte();
        // Copies stop at the end of the array even if the stored count runs past it.
        for (int j = 0; j < repeat && i + j + 1 < count; j++)
        {
          flags[i + j + 1] = flags[i];
        }
        i += repeat;
      }
    }
    return flags;
  }

  /// <summary>
  /// Each coordinate is a delta from the previous one: short form is one unsigned byte with the
  /// sign given by sameFlag, sameFlag alone repeats the previous value, and otherwise an Int16
  /// follows.
  /// </summary>
  private static short[] ReadCoordinates(BigEndianReader reader, int count, GlyphFlags[] flags, GlyphFlags shortFlag, GlyphFlags sameFlag)
  {
    short[] values = new short[count];
    int current = 0;
    for (int i = 0; i < count; i++)
    {
      GlyphFlags flag = flags[i];
      int delta;
      if (HasFlagByte(flag, shortFlag))
      {
        byte value = reader.ReadByte();
        delta = HasFlagByte(flag, sameFlag) ? value : -value;
      }
      else if (HasFlagByte(flag, sameFlag))
      {
        delta = 0;
      }
      else
      {
        delta = reader.ReadInt16();
      }
      current += delta;
      // The running sum is kept as int and truncated to short on store, so values outside the
      // short range wrap.
      values[i] = (short)current;
    }
    return values;
  }

  /// <summary>
  /// Signed 2.14 fixed point: 16384 is 1.0, 8192 is 0.5 and -16384 is -1.0.
  /// </summary>
  private static double ReadF2Dot14(BigEndianReader reader)
  {
    return reader.ReadInt16() / 16384d;
  }

  /// <summary>
  /// True only when every bit of flag is set in value.
  /// </summary>
  internal static bool HasFlag(ComponentFlags value, ComponentFlags flag)
  {
    return (value & flag) == flag;
  }

  internal static bool HasFlagByte(GlyphFlags value, GlyphFlags flag)
  {
    return (value & flag) == flag;
  }

  private sealed class CompositeEntry
  {
    private readonly int glyphIndex;
    private readonly afj transform;

    public CompositeEntry(int glyphIndex, afj transform)
    {
      this.glyphIndex = glyphIndex;
      this.transform = transform;
    }

    public int GetGlyphIndex()
    {
      return glyphIndex;
    }

    public afj GetTransform()
    {
      return transform;
    }
  }

  private struct CompositeHeader
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly long dataOffset;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly BoundingBox bounds;

    /// <summary>
    /// Only negative contour counts describe a composite; the count is checked but not stored.
    /// </summary>
    public CompositeHeader(long dataOffset, BoundingBox bounds, short contourCount)
    {
      if (contourCount >= 0)
      {
        throw new ArgumentException(string.Format(ResourceStrings.GetString(984709511), contourCount), ResourceStrings.GetString(984709755));
      }
      this.dataOffset = dataOffset;
      this.bounds = bounds;
    }

    public long GetDataOffset()
    {
      return dataOffset;
    }

    public BoundingBox GetBounds()
    {
      return bounds;
    }
  }
}

/// <summary>
/// Holds the six operands of a matrix operator as decimals, written in the order scaleX, skewY,
/// skewX, scaleY, translateX, translateY.
/// </summary>
internal sealed class TransformMatrix : ExportBase
{
  public const string Symbol = "d1";
  private readonly decimal scaleX;
  private readonly decimal skewY;
  private readonly decimal skewX;
  private readonly decimal scaleY;
  private readonly decimal translateX;
  private readonly decimal translateY;

  public TransformMatrix(decimal scaleX, decimal skewY, decimal skewX, decimal scaleY, decimal translateX, decimal translateY)
  {
    this.scaleX = scaleX;
    this.skewY = skewY;
    this.skewX = skewX;
    this.scaleY = scaleY;
    this.translateX = translateX;
    this.translateY = translateY;
  }

  public string OperatorName()
  {
    return ResourceStrings.GetString(984700105);
  }

  public decimal GetScaleX()
  {
    return scaleX;
  }

  public decimal GetSkewY()
  {
    return skewY;
  }

  public decimal GetSkewX()
  {
    return skewX;
  }

  public decimal GetScaleY()
  {
    return scaleY;
  }

  public decimal GetTranslateX()
  {
    return translateX;
  }

  public decimal GetTranslateY()
  {
    return translateY;
  }

  public void Accept(Visitor visitor)
  {
  }

  /// <summary>
  /// Writes the six values with a separator byte between them; the last call also writes the
  /// operator name after the final value.
  /// </summary>
  public void WriteTo(Stream stream)
  {
    StreamWriterExtensions.WriteDecimal(stream, GetScaleX());
    StreamWriterExtensions.WriteTrueByte(stream);
    StreamWriterExtensions.WriteDecimal(stream, GetSkewY());
    StreamWriterExtensions.WriteTrueByte(stream);
    StreamWriterExtensions.WriteDecimal(stream, GetSkewX());
    StreamWriterExtensions.WriteTrueByte(stream);
    StreamWriterExtensions.WriteDecimal(stream, GetScaleY());
    StreamWriterExtensions.WriteTrueByte(stream);
    StreamWriterExtensions.WriteDecimal(stream, GetTranslateX());
    StreamWriterExtensions.WriteTrueByte(stream);
    StreamWriterExtensions.WriteDecimalNamed(stream, GetTranslateY(), ResourceStrings.GetString(984700105));
  }

  public override string ToString()
  {
    // The format string receives the six operands followed by the operator name.
    return string.Format(ResourceStrings.GetString(984699380), new object[] { GetScaleX(), GetSkewY(), GetSkewX(), GetScaleY(), GetTranslateX(), GetTranslateY(), ResourceStrings.GetString(984700105) });
  }
}

[Guid("595e39d1-2724-4663-99b1-da969de28364")]
internal partial class ComBoolean : cim
{
  public ComBoolean(IntPtr pointer) : base(pointer)
  {
  }

  public bool GetBoolean()
  {
    return (bool)odr();
  }

  /// <summary>
  /// A zero pointer converts to null instead of to a wrapper around nothing.
  /// </summary>
  public static explicit operator ComBoolean(IntPtr pointer)
  {
    if (pointer != IntPtr.Zero)
    {
      return new ComBoolean(pointer);
    }
    return null;
  }
}

[Guid("017c18ac-103f-4417-8c51-6bf6ef1e56be")]
internal partial class NativeBuffer2 : SharpDX.ComObject
{
  public NativeBuffer2(IntPtr pointer) : base(pointer)
  {
  }

  public string GetAnsiString(NativeAnsiString name)
  {
    return Marshal.PtrToStringAnsi(ofn(name));
  }

  /// <summary>
  /// The array is pinned so native code can write into it without the garbage collector moving it;
  /// the size passed is absi&lt;T&gt;() times count.
  /// </summary>
  public T[] GetArray<T>(NativeAnsiString name, int count) where T : struct
  {
    T[] values = new T[count];
    GCHandle handle = GCHandle.Alloc(values, GCHandleType.Pinned);
    try
    {
      odv(name, handle.AddrOfPinnedObject(), StringMarshaller.absi<T>() * count);
      return values;
    }
    finally
    {
      // Freed in finally, so the pin is released even if the native call throws.
      handle.Free();
    }
  }

  public void SetValue(NativeAnsiString name, bool value)
  {
    oek(name, (Handle)value);
  }

  public void SetValue(NativeAnsiString name, float value)
  {
    oes(name, value);
  }

  public void SetValue(NativeAnsiString name, int value)
  {
    oeo(name, value);
  }

  public void SetValue(NativeAnsiString name, Matrix4Data value)
  {
    ofa(name, ref value);
  }

  public void SetValue(NativeAnsiString name, vv value)
  {
    oew(name, value);
  }

  public void SetValue(NativeAnsiString name, bool[] values)
  {
    // Booleans are converted to Handle values before being passed with the original element count.
    Handle[] converted = StringMarshaller.absr(values);
    oem(name, converted, values.Length);
  }

  public void SetValue(NativeAnsiString name, float[] values)
  {
    oeu(name, values, values.Length);
  }

  public void SetValue(NativeAnsiString name, int[] values)
  {
    oeq(name, values, values.Length);
  }

  public void SetValue(NativeAnsiString name, Matrix4Data[] values)
  {
    ofc(name, values, values.Length);
  }

  public void SetValue(NativeAnsiString name, vv[] values)
  {
    oey(name, values, values.Length);
  }

  public void SetValue<T>(NativeAnsiString name, T[] values) where T : struct
  {
    GCHandle handle = GCHandle.Alloc(values, GCHandleType.Pinned);
    try
    {
      odw(name, handle.AddrOfPinnedObject(), StringMarshaller.absi<T>() * values.Length);
    }
    finally
    {
      handle.Free();
    }
  }

  public static explicit operator NativeBuffer2(IntPtr pointer)
  {
    if (pointer != IntPtr.Zero)
    {
      return new NativeBuffer2(pointer);
    }
    return null;
  }

  public aul ReadValue()
  {
    aul value;
    ody(out value);
    return value;
  }
}

/// <summary>
/// Holds either text or raw bytes for a text-showing operator; only the field matching the
/// constructor used is set.
/// </summary>
internal sealed class TextShowOperator : ExportBase
{
  public const string Symbol = "Tj";
  private readonly string text;
  private readonly byte[] bytes;

  public TextShowOperator(string text)
  {
    this.text = text;
  }

  public TextShowOperator(byte[] bytes)
  {
    this.bytes = bytes;
  }

  public string OperatorName()
  {
    return ResourceStrings.GetString(984699882);
  }

  [Display]
  public string Text
  {
    get
    {
      return text;
    }
  }

  [Display]
  public byte[] Bytes
  {
    get
    {
      return bytes;
    }
  }

  public void Accept(Visitor visitor)
  {
    // Text takes precedence over bytes when both could apply and is converted through ByteEncoder.
    ByteSequenceReader sequence = new ByteSequenceReader(Text != null ? ByteEncoder.GetBytes(Text) : Bytes);
    visitor.ShowText(sequence);
  }

  /// <summary>
  /// Each Replace works on the output of the one before, so the order of the three calls decides
  /// how overlapping matches are handled.
  /// </summary>
  private string Escape(string value)
  {
    if (value == null)
    {
      return null;
    }
    value = value.Replace(ResourceStrings.GetString(984699805), ResourceStrings.GetString(984699797));
    value = value.Replace(ResourceStrings.GetString(984722778), ResourceStrings.GetString(984699791));
    value = value.Replace(ResourceStrings.GetString(984722770), ResourceStrings.GetString(984699782));
    return value;
  }

  public void WriteTo(Stream stream)
  {
    // Bytes are written as hex; otherwise the text is written between the same two strings that
    // Escape rewrites, so occurrences inside the text are replaced first.
    if (Bytes != null)
    {
      StreamWriterExtensions.WriteHex(stream, Bytes);
    }
    else
    {
      string escaped = Escape(Text);
      StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984722778) + escaped + ResourceStrings.GetString(984722770), false);
    }
    StreamWriterExtensions.WriteTrueByte(stream);
    StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699882), false);
    StreamWriterExtensions.WriteFalseByte(stream);
  }

  public override string ToString()
  {
    // For an operator built from bytes, Text is null and only the suffix is returned.
    return Text + ResourceStrings.GetString(984699833);
  }
}
