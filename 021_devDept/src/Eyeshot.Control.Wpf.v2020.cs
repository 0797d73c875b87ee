#region using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

#endregion

#pragma warning disable

internal static class TextUtil
{
    private static string instance;

    private static int position;

    public static string ReplaceCharAt(string text, int index, char replacement)
    {
        // Rebuilds the string with one character replaced. Index 0 drops the prefix and the last
        // index drops the suffix. Out-of-range indices are not guarded.
        string result = ((index > 0) ? text.Substring(0, index) : "") +
                        replacement.ToString() +
                        ((index < text.Length - 1) ? text.Substring(index + 1) : "");
        return result;
    }

    public static bool IsDigitOrListed(char value)
    {
        if (char.IsDigit(value)) return true;
        return StringResolver.Lookup(966220532).IndexOf(value) > -1;
    }

    public static string SubstringFromChar(string text, char value)
    {
        int num = text.IndexOf(value);
        // Returns null when the character is absent. Otherwise the result includes the character
        // itself.
        return ((num > -1) ? text.Substring(num) : null);
    }

    public static string SubstringFromLastChar(string text, char value)
    {
        int num = text.LastIndexOf(value);
        return ((num > -1) ? text.Substring(num) : null);
    }

    public static string SubstringFromString(string text, string value)
    {
        int num = text.IndexOf(value);
        return ((num > -1) ? text.Substring(num) : null);
    }

    public static string NextToken(string text, string delimiters)
    {
        // A non-null text starts a new tokenization. Passing null continues from the shared static
        // state, so concurrent callers interfere with each other.
        if (text != null)
        {
            instance = text;
            position = -1;
        }

        if (instance == null)
        {
            return null;
        }

        // The input is exhausted once the cursor reaches the end.
        if (position == instance.Length)
        {
            return null;
        }

        position++;
        // Skips a run of delimiters, so empty tokens are never returned between adjacent
        // delimiters.
        while (position < instance.Length && delimiters.IndexOf(instance[position]) > -1)
        {
            position++;
        }

        if (position == instance.Length)
        {
            return null;
        }

        int num = position;
        do
        {
            // A do-loop always takes at least one character, because the skip above stopped on a
            // non-delimiter.
            position++;
        } while (position < instance.Length && delimiters.IndexOf(instance[position]) == -1);

        return instance.Substring(num, position - num);
    }
}

internal sealed class Translator
{
    private Translator()
    {
    }

    private static readonly Localizer localizer = new Localizer(StringResolver.Lookup(966161918));

    public static Localizer GetTranslator()
    {
        return localizer;
    }

    public static string Translate(string text, object[] args)
    {
        return localizer.Localize(text, true, args);
    }

    public static void TranslateObject(object target, bool recursive, object[] args)
    {
        localizer.ApplyToObject(target, true, recursive, args);
    }

    public static void TranslateControl(System.Windows.Forms.Control control, bool recursive, object[] args)
    {
        localizer.ApplyToControl(control, true, recursive, args);
    }
}

internal sealed class DicomXmlReader
{
    internal static string GetString(XDocument document, uint tag)
    {
        return GetString(document, DicomDictionary.oax(tag));
    }

    internal static string GetString(XDocument document, string key)
    {
        if (document == null)
        {
            return StringResolver.Lookup(966230613);
        }

        if (key == null)
        {
            return StringResolver.Lookup(966230613);
        }

        var enumerable = from elem in document.Descendants(StringResolver.Lookup(966237569))
            where elem.Attribute(StringResolver.Lookup(966181732)).Value.Equals(key)
            select elem;
        // When several elements match, the last one in document order wins.
        if (enumerable.Count<XElement>() > 0)
        {
            return enumerable.Last<XElement>().Attribute(StringResolver.Lookup(966154271)).Value.Trim();
        }

        return StringResolver.Lookup(966230613);
    }

    internal static bool HasValue(XDocument document, uint tag)
    {
        return HasValue(document, DicomDictionary.oax(tag));
    }

    internal static bool HasValue(XDocument document, string key)
    {
        if (document == null)
        {
            return false;
        }

        if (key == null)
        {
            return false;
        }

        return (from elem in document.Descendants(StringResolver.Lookup(966237569))
            where elem.Attribute(StringResolver.Lookup(966181732)).Value.Equals(key)
            select elem).Count<XElement>() > 0;
    }

    internal static int GetInt32(XDocument document, uint tag, int defaultValue)
    {
        return GetInt32(document, DicomDictionary.oax(tag), defaultValue);
    }

    internal static int GetInt32(XDocument document, string key, int defaultValue)
    {
        string[] array;
        if (TryGetValues(document, key, out array))
        {
            // Parses with the invariant culture, so a malformed value throws rather than returning
            // the default.
            return Convert.ToInt32(array[array.Length - 1], CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    internal static double GetDouble(XDocument document, uint tag, double defaultValue)
    {
        return GetDouble(document, DicomDictionary.oax(tag), defaultValue);
    }

    internal static double GetDouble(XDocument document, string key, double defaultValue)
    {
        string[] array;
        if (TryGetValues(document, key, out array))
        {
            return Convert.ToDouble(array[array.Length - 1], CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    internal static float GetFloat(XDocument document, uint tag, float defaultValue)
    {
        return GetFloat(document, DicomDictionary.oax(tag), defaultValue);
    }

    internal static float GetFloat(XDocument document, string key, float defaultValue)
    {
        string[] array;
        if (TryGetValues(document, key, out array))
        {
            return Convert.ToSingle(array[array.Length - 1], CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    internal static bool TryGetValues(XDocument document, string key, out string[] values)
    {
        values = null;
        if (document == null)
        {
            return false;
        }

        if (key == null)
        {
            return false;
        }

        // Unlike GetString, this searches only the siblings after the first matching descendant.
        // It throws if no such descendant exists.
        var enumerable = from elem in document.Descendants(StringResolver.Lookup(966237569)).First<XElement>()
                .ElementsAfterSelf()
            where elem.Attribute(StringResolver.Lookup(966181732)).Value.Equals(key)
            select elem;
        if (enumerable.Count<XElement>() > 0)
        {
            string text = enumerable.Last<XElement>().Attribute(StringResolver.Lookup(966154271)).Value.Trim();
            // Multi-valued entries are backslash-separated. The typed getters use the last value.
            values = text.Split('\\');
            return true;
        }

        return false;
    }
}

internal sealed class StringTriplet
{
    private string first;

    private string second;

    private string third;

    public StringTriplet(string firstValue, string secondValue, string thirdValue)
    {
        this.SetFirst(firstValue);
        this.SetSecond(secondValue);
        SetThird(thirdValue);
    }

    public string GetFirst()
    {
        return first;
    }

    public void SetFirst(string value)
    {
        first = value;
    }

    public string GetSecond()
    {
        return second;
    }

    public void SetSecond(string value)
    {
        second = value;
    }

    public string GetThird()
    {
        return third;
    }

    public void SetThird(string value)
    {
        third = value;
    }
}

internal sealed class Placeholder
{
}

internal sealed class DataElement
{
    private int valueLength;

    private DeviceKey representation;

    private ByteBuffer stream;

    private int encryptedLength;

    public DataElement(int length, DeviceKey key, int representationCode, ByteBuffer buffer)
    {
        buffer.EnsureAvailable(length);
        valueLength = length;
        representation = key;
        stream = buffer;
    }

    /// <summary>
    /// For compressed input, the buffer must hold compressedLength bytes rather than the value
    /// length. The marker and flag are not stored.
    /// </summary>
    public DataElement(int length, DeviceKey key, int representationCode, long marker, int flag, int compressedLength, ByteBuffer buffer)
    {
        buffer.EnsureAvailable(compressedLength);
        valueLength = length;
        representation = key;
        encryptedLength = compressedLength;
        stream = buffer;
    }

    public DeviceKey GetRepresentation()
    {
        return representation;
    }

    public int GetValueLength()
    {
        return valueLength;
    }

    public int GetEncryptedLength()
    {
        return encryptedLength;
    }

    public ByteBuffer GetStream()
    {
        return stream;
    }

    public static DataElement ReadElement(EntitySnapshot snapshot, bool decompress)
    {
        ByteBuffer buffer = snapshot.GetSource();
        if (snapshot.GetStyle().mlm() && decompress)
        {
            int marker = buffer.ReadCount();
            // The stored count includes the flag byte read next, hence the minus one.
            int compressedLength = buffer.ReadCount() - 1;
            int flag = buffer.ReadByteValue();
            // Only marker 2 with flag 2 is inflated. Any other values fall through to the plain
            // read, with the three header fields already consumed.
            if (marker == 2 && flag == 2)
            {
                byte[] compressed = new byte[compressedLength];
                buffer.ReadBytes(compressed, 0, compressed.Length);
                byte[] data = DataConversion.Decompress(compressed);

                // The decompressed bytes get their own buffer with the same owner and byte order.
                // It is rewound so that parsing starts at the inflated header.
                ByteBuffer decompressedBuffer = ByteBuffer.CreateWithOwner(data.Length, buffer.owner);
                decompressedBuffer.WriteBytes(data, 0, data.Length);
                decompressedBuffer.Rewind();
                decompressedBuffer.SetEndianness(buffer.GetEndianness());
                // Works on a copy of the snapshot, so the caller's snapshot keeps reading from the
                // original buffer.
                EntitySnapshot copy = snapshot.__n53ddab3e537b1cb63cecc834();
                copy.SetSource(decompressedBuffer);
                int length = decompressedBuffer.ReadCount();
                DeviceKey key = DeviceKey.Read(copy);
                int representationCode = decompressedBuffer.ReadByteValue();
                return new DataElement(length, key, representationCode, marker, flag, compressedLength, decompressedBuffer);
            }
        }

        // Argument order is the read order: count, key, then the representation byte.
        return new DataElement(buffer.ReadCount(), DeviceKey.Read(snapshot), buffer.ReadByteValue(), buffer);
    }
}

internal abstract class SceneNode : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double Scale;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int HitCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Depth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected TriangleHitTester SpatialIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected EntityCollection Context;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected SpatialIndex NeighborCache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected ItemList<BoundsSelection> Items;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Index;

    public abstract void Draw();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<SceneNode> Children = new List<SceneNode>();

    public SceneNode()
    {
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Setters push the value down the whole child tree. Overrides must keep doing this for
    /// children to stay in sync.
    /// </summary>
    public virtual void SetContext(EntityCollection context)
    {
        Context = context;
        foreach (SceneNode current in Children)
        {
            current.SetContext(context);
        }
    }

    public virtual void SetSpatialIndex(TriangleHitTester hitTester)
    {
        this.SpatialIndex = hitTester;
        foreach (SceneNode current in Children)
        {
            current.SetSpatialIndex(this.SpatialIndex);
        }
    }

    public void SetIndex(uint value)
    {
        Index = value;
        foreach (SceneNode current in Children)
        {
            current.SetIndex(Index);
        }
    }

    public int GetIndex()
    {
        int num = (int)Index;
        return num;
    }

    public int GetDepth()
    {
        int num = (int)Depth;
        return num;
    }

    public void SetDepth(uint value)
    {
        Depth = value;
        foreach (SceneNode current in Children)
        {
            current.SetDepth(Depth);
        }
    }

    public int GetHitCount()
    {
        int result = HitCount;
        return result;
    }

    public virtual void SetScale(double value)
    {
        Scale = value;
        foreach (SceneNode current in Children)
        {
            current.SetScale(Scale);
        }
    }

    public virtual double GetScale()
    {
        double result = Scale;
        return result;
    }

    public virtual void ProcessItem(TrackedPoint point)
    {
    }

    public virtual void ProcessItem(SegmentSet segments)
    {
    }

    public virtual void Prepare()
    {
    }

    public virtual List<TrackedPoint> GetPoints()
    {
        List<TrackedPoint> list = new List<TrackedPoint>();
        List<TrackedPoint> result = list;
        return result;
    }

    public virtual void Flush()
    {
    }

    public virtual void Process(TrackedPoint point)
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void Finish()
    {
    }

    public virtual void Apply(SegmentSet segments)
    {
    }

    public virtual List<SegmentSet> GetEntities()
    {
        return null;
    }
}

internal sealed class PointPicker : SceneNode
{
    public PointPicker()
    {
        HitCount = 0;
        SpatialIndex = null;
        // Depth starts at 1 and is used when the neighbor cache is rebuilt in SetContext.
        Depth = 1u;
        NeighborCache = new SpatialIndex();
    }

    public override void Dispose()
    {
        if (NeighborCache != null)
        {
            NeighborCache.__n23b46fe0a921b9e1fc2e1fd2();
        }

        base.Dispose();
    }

    /// <summary>
    /// Does not forward the context to children. Instead it rebuilds the neighbor cache with the
    /// current Depth, so SetDepth should run before this.
    /// </summary>
    public override void SetContext(EntityCollection context)
    {
        this.Context = context;
        NeighborCache.kzl();
        NeighborCache.kzk((int)Depth);
        NeighborCache.kzo(context.Entities);
    }

    public override void ProcessItem(TrackedPoint point)
    {
        SelectNearby(point);
    }

    public override void Draw()
    {
    }

    protected void SelectNearby(TrackedPoint point)
    {
        // Reset first so that an exception mid-scan leaves a zero count rather than a stale one.
        HitCount = 0;
        int hits = 0;
        double tolerance = this.SpatialIndex.GetTolerance();
        // Square window of half-size tolerance around the point, used as a cheap reject before the
        // hit test.
        double minX = point.X - tolerance;
        double maxX = point.X + tolerance;
        double minY = point.Y - tolerance;
        double maxY = point.Y + tolerance;
        LinkedList<Triangle2> linkedList = NeighborCache.kzq(this.SpatialIndex, point);
        foreach (Triangle2 current in linkedList)
        {
            if (this.SpatialIndex.TouchesBounds(current.Owner.ejz, current.Owner.ejy, minX, maxX, minY, maxY))
            {
                // Only triangles passing both the bounds check and IsBelowMinimum are tested and
                // counted.
                if (point.IsBelowMinimum(current))
                {
                    this.SpatialIndex.TestHit(point, current);
                    hits++;
                }
            }
        }

        this.HitCount = hits;
    }
}

internal sealed class BinaryBlock
{
    public BinaryBlock(int length, byte[] data)
    {
    }

    public static BinaryBlock ReadBlock(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();
        int count = buffer.ReadCount();
        byte[] data = buffer.ReadByteArray(count);
        return new BinaryBlock(count, data);
    }
}

internal sealed class BitReader
{
    private long bitLength;

    private long position;

    private ByteBuffer buffer;

    private ByteBuffer.Endianness endianness;

    /// <summary>
    /// The default length covers the whole buffer capacity in bits (capacity times 8).
    /// </summary>
    public BitReader(ByteBuffer source) : this(source, (long)source.GetCapacity() << 3)
    {
    }

    public BitReader(ByteBuffer source, long length)
    {
        buffer = source;
        bitLength = length;
        position = 0L;
        // Reads default to big-endian order until SetEndianness is called.
        endianness = ByteBuffer.Endianness.BigEndian;
    }

    public void SetEndianness(ByteBuffer.Endianness value)
    {
        endianness = value;
    }

    public int ReadBits(int count)
    {
        if (count <= 0)
        {
            return 0;
        }

        int result = 0;
        // Fields spanning more than four bytes cannot be assembled in a 32-bit word, so they go
        // through the 64-bit path. Example: bit offset 6 with count 30 touches (6+30+7)/8 = 5
        // bytes.
        if (GetByteSpan(position, count) > 4)
        {
            result = (int)ReadLongBits(position, count, 32);
        }
        else
        {
            result = ReadIntBits(position, count, 32);
        }

        return result;
    }

    public int ReadSignedBits(int count)
    {
        // Sign-extends a count-bit field: shifting left then arithmetic right copies bit count-1
        // into the high bits. Example: count 4, raw 0b1110 (14) gives -2. A count of 0 returns 0
        // from ReadBits, and the shift by 32 is taken mod 32, so the result stays 0.
        return ReadBits(count) << (32 - count) >> (32 - count);
    }

    public long GetPosition()
    {
        return position;
    }

    public void SetPosition(long value)
    {
        position = value;
    }

    public string ToBitString(long count)
    {
        long savedPosition = position;
        StringBuilder builder = new StringBuilder();
        long start = position;
        count += start;
        // Passing -1 while the cursor is at 0 makes count + start equal -1, and that dumps the
        // whole stream from bit 0.
        if (count == -1L)
        {
            count = bitLength;
            start = 0L;
        }

        for (long bit = start; bit < count; bit++)
        {
            // Inserts a space at every byte boundary counted from the start bit. No space is
            // placed before the first bit.
            if (bit > 0L && (bit - start) % 8L == 0L)
            {
                builder.Append(' ');
            }

            builder.Append(ReadIntBits(bit, 1, 1) == 1 ? StringResolver.Lookup(966180458) : StringResolver.Lookup(966180423));
        }

        position = savedPosition;
        return builder.ToString();
    }

    private int GetMask(int count)
    {
        // Low count bits set. Example: count 5 gives 0x1F. With count 32 the shift is 0 and all
        // bits are kept.
        return (int)(uint.MaxValue >> (32 - count));
    }

    private long GetLongMask(int count)
    {
        // The cast to int keeps only the low 32 bits of the mask. Widened back to long, a 32-bit
        // mask becomes all ones and a 31-bit mask becomes 0x7FFFFFFF, so results never exceed 32
        // significant bits.
        return (int)(ulong.MaxValue >> (64 - count));
    }

    private int GetByteSpan(long bitPosition, int count)
    {
        // Number of bytes touched by count bits starting at bitPosition. Example: bitPosition 13,
        // count 10 gives (5+10+7)/8 = 2 bytes.
        return (int)((bitPosition % 8L + count + 7L) / 8L);
    }

    private int AlignBits(int value, long bitPosition, int count)
    {
        long shift;
        if (endianness == ByteBuffer.Endianness.BigEndian)
        {
            // Big-endian fields sit at the high end of the assembled word, so the shift drops the
            // unused low bits of the last byte. Example: bitPosition 3, count 4 gives 7 - (14 % 8)
            // = 1, so a right shift of 1 leaves bits 3..6 of the byte at the bottom.
            shift = 7L - (count + bitPosition + 7L) % 8L;
        }
        else
        {
            // Little-endian fields start at the low bit of the first byte, so only the offset
            // within that byte is shifted away.
            shift = bitPosition % 8L;
        }

        return value >> (int)shift;
    }

    private long AlignLongBits(long value, long bitPosition, int count)
    {
        long shift;
        if (endianness == ByteBuffer.Endianness.BigEndian)
        {
            shift = 7L - (count + bitPosition + 7L) % 8L;
        }
        else
        {
            shift = bitPosition % 8L;
        }

        return value >> (int)shift;
    }

    private void Validate(long bitPosition, int count, int width)
    {
        if (count < 1)
        {
            throw new ArgumentException(StringResolver.Lookup(966224586) + count.ToString() + StringResolver.Lookup(966224553));
        }

        if (bitPosition < 0L)
        {
            throw new ArgumentException(StringResolver.Lookup(966224523) + bitPosition.ToString() + StringResolver.Lookup(966224528));
        }

        switch (width)
        {
            case 1:
            case 8:
            case 16:
            case 32:
            case 64:
                // Width is the largest field the caller will accept. ReadBits passes 32, so a
                // count above 32 throws even on the 64-bit path.
                if (count > width)
                {
                    throw new ArgumentException(StringResolver.Lookup(966224396) + count.ToString() + StringResolver.Lookup(966224415) + width.ToString() + StringResolver.Lookup(966223330) + bitPosition.ToString() + StringResolver.Lookup(966223301));
                }

                // Rejects reads that end past bitLength. This is the only bounds check against the
                // declared length.
                if (bitPosition + count > bitLength)
                {
                    throw new ArgumentException(StringResolver.Lookup(966223326) + (bitPosition + count).ToString() + StringResolver.Lookup(966179966) + bitLength.ToString());
                }

                return;
        }

        throw new ArgumentException(StringResolver.Lookup(966224508) + width.ToString() + StringResolver.Lookup(966224479));
    }

    private int ReadWord(int byteCount, int byteOffset)
    {
        int result = 0;
        int value = 0;
        for (int i = 0; i < byteCount; i++)
        {
            // Seeks the buffer for every byte, so the buffer's own position is moved and left
            // after the last byte read.
            buffer.SetPosition(byteOffset++);
            value = 255 & buffer.ReadByte();
            if (endianness == ByteBuffer.Endianness.LittleEndian)
            {
                result |= value << (i << 3);
            }
            else
            {
                // Earlier bytes go into higher positions. Example: with 2 bytes, byte 0 is shifted
                // left by 8 and byte 1 by 0.
                result = (value << ((byteCount - i - 1) << 3)) | result;
            }
        }

        return result;
    }

    private long ReadLongWord(int byteCount, int byteOffset)
    {
        long result = 0L;
        long value = 0L;
        for (int i = 0; i < byteCount; i++)
        {
            buffer.SetPosition(byteOffset++);
            value = 255 & buffer.ReadByte();
            if (endianness == ByteBuffer.Endianness.LittleEndian)
            {
                result |= value << (i << 3);
            }
            else
            {
                result = (value << ((byteCount - i - 1) << 3)) | result;
            }
        }

        return result;
    }

    private int ReadIntBits(long bitPosition, int count, int width)
    {
        Validate(bitPosition, count, width);
        int byteCount = GetByteSpan(bitPosition, count);
        int word = ReadWord(byteCount, (int)(bitPosition >> 3));
        int result = GetMask(count) & AlignBits(word, bitPosition, count);
        // Advances the cursor past the field just read. ToBitString relies on this and restores
        // the saved position afterwards.
        position = bitPosition + count;
        return result;
    }

    private long ReadLongBits(long bitPosition, int count, int width)
    {
        Validate(bitPosition, count, width);
        int byteCount = GetByteSpan(bitPosition, count);
        long word = ReadLongWord(byteCount, (int)(bitPosition >> 3));
        long result = GetLongMask(count) & AlignLongBits(word, bitPosition, count);
        position = bitPosition + count;
        return result;
    }

    public long GetBitLength()
    {
        return bitLength;
    }
}

internal abstract class EnvironmentElement
{
    protected GfxAttributesWire Attributes;

    private int priority;

    private BlockPathKey parent;

    internal EnvironmentElement()
    {
    }

    /// <summary>
    /// Attributes are shared by reference, not copied.
    /// </summary>
    internal EnvironmentElement(GfxAttributesWire attributes, BlockPathKey parentKey, int priorityValue)
    {
        Attributes = attributes;
        SetPriority(priorityValue);
        SetParent(parentKey);
    }

    public int GetPriority()
    {
        return priority;
    }

    internal void SetPriority(int value)
    {
        priority = value;
    }

    internal BlockPathKey GetParent()
    {
        return parent;
    }

    private void SetParent(BlockPathKey value)
    {
        parent = value;
    }

    public GfxAttributesWire GetAttributes()
    {
        return Attributes;
    }
}
