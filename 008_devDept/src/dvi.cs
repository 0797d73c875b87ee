#pragma warning disable

internal sealed class StringBuilderPool
{
    private readonly int maxSize;
    private readonly object sync = new object();
    private readonly System.Collections.Generic.Stack<System.Text.StringBuilder> pool = new System.Collections.Generic.Stack<System.Text.StringBuilder>();
    /// <summary>
    /// Builders are pre-filled up to capacity. The same number is the maximum the pool keeps
    /// afterwards.
    /// </summary>
    public StringBuilderPool(int capacity = 5)
    {
        maxSize = capacity;
        for (int i = 0; i < capacity; i++)
        {
            pool.Push(new System.Text.StringBuilder());
        }
    }
    /// <summary>
    /// Falls back to a new builder when the pool is empty, so Rent never blocks and never returns
    /// null.
    /// </summary>
    public System.Text.StringBuilder Rent()
    {
        lock (sync)
        {
            if (pool.Count == 0)
            {
                return new System.Text.StringBuilder();
            }
            return pool.Pop();
        }
    }
    /// <summary>
    /// The builder is cleared before it is pooled so the next renter gets an empty buffer. Once
    /// maxSize builders are held, extra returns are simply dropped for the collector. Null is
    /// ignored.
    /// </summary>
    public void Return(System.Text.StringBuilder builder)
    {
        if (builder == null)
        {
            return;
        }
        builder.Clear();
        lock (sync)
        {
            if (pool.Count < maxSize)
            {
                pool.Push(builder);
            }
        }
    }
}

internal static class BitCounter
{
    /// <summary>
    /// Counts the set bits by shifting right. If the mask converts to a negative int, the
    /// arithmetic shift keeps the sign bit set and the loop never ends.
    /// </summary>
    public static int CountSetBits(ChannelMask mask)
    {
        int bits = (int)mask;
        int count = 0;
        for (; bits != 0; bits >>= 1)
        {
            if ((bits & 1) != 0)
            {
                count++;
            }
        }
        return count;
    }
}

internal sealed class FontBlockResolver : cvo
{
    private readonly qh source;
    private readonly BlockData resolved;
    public FontBlockResolver(qh provider)
    {
        source = provider;
        resolved = CreateBlockData(provider?.jnl());
    }
    [System.Runtime.CompilerServices.SpecialName]
    public BlockData Resolved()
    {
        return resolved;
    }
    /// <summary>
    /// A lower-cased font name picks a bold flag and weight, falling back to non-bold weight 500. A
    /// null query yields a block built from null instead.
    /// </summary>
    private static BlockData CreateBlockData(TileQuery query)
    {
        FontBlockResolver.SourceHolder holder;
        holder.Query = query;
        if (holder.Query == null)
        {
            return BlockData.adnd(null);
        }
        string name = holder.Query.GetName()?.ToLowerInvariant();
        if (name == ResourceStrings.GetString(984731780))
        {
            return CreateBlock(false, 300, ref holder);
        }
        if (name == ResourceStrings.GetString(984647900))
        {
            return CreateBlock(true, 600, ref holder);
        }
        if (name == ResourceStrings.GetString(984731997))
        {
            return CreateBlock(true, 700, ref holder);
        }
        if (name == ResourceStrings.GetString(984647885))
        {
            return CreateBlock(true, 900, ref holder);
        }
        return CreateBlock(false, 500, ref holder);
    }
    public Catalog GetSettings()
    {
        return source.jnm();
    }
    public System.Nullable<PdfRectangle> FindValue(string key)
    {
        return source.jnn(key);
    }
    /// <summary>
    /// The out region always gets a default box, even on the false path, which means there is no
    /// handler. When there is a handler but no point for the key, the method still returns true and
    /// gives the default box.
    /// </summary>
    public bool TryGetRegion(int index, out PdfRectangle region)
    {
        region = new PdfRectangle((short)0, (short)0, (short)500, (short)0);
        TileQuery query = GetQuery();
        if (query.GetHandler() == null)
        {
            return false;
        }
        string key = FormatKey(index);
        System.Nullable<PdfRectangle> point = query.QueryPoint(key);
        region = point.HasValue ? point.GetValueOrDefault() : new PdfRectangle((short)0, (short)0, (short)500, (short)0);
        return true;
    }
    public int DefaultLimit()
    {
        return 1000;
    }
    public string FormatKey(int index)
    {
        TileQuery query = GetQuery();
        if (query.GetHandler() != null)
        {
            return query.GetHandler().__n38814706f5f82908fab13dd1(index);
        }
        return ResourceStrings.GetString(984692743);
    }
    private TileQuery GetQuery()
    {
        return source.jnl();
    }
    /// <summary>
    /// Items start as an empty list, so callers see a non-null list even when the method returns
    /// false.
    /// </summary>
    public bool TryGetItems(int index, out System.Collections.Generic.IReadOnlyList<ContentElement> items)
    {
        items = EmptyCollections<ContentElement>.GetEmpty();
        TileQuery query = GetQuery();
        if (query.GetHandler() == null)
        {
            return false;
        }
        string key = FormatKey(index);
        if (query.TryQuery(key, out items))
        {
            return true;
        }
        return false;
    }
    private static BlockData CreateBlock(bool isBold, int weight, ref FontBlockResolver.SourceHolder holder)
    {
        return new BlockData(null, isBold, weight, holder.Query.GetScale() != decimal.Zero);
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct SourceHolder
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TileQuery Query;
    }
}

internal sealed class AxialSurface : bcj
{
    private readonly double[] coordinates;
    private readonly double[] weights;
    private readonly RangeSourceBase[] sources;
    private readonly bool[] flags;
    public AxialSurface(bool antiAlias, ValueDictionary dictionary, ChannelMapperBase mapper, System.Nullable<PdfRectangle> bounds, double[] domain, double[] coordinates, double[] weights, RangeSourceBase[] sources, bool[] flags) 
        : base(ShadingType.Axial, antiAlias, dictionary, mapper, bounds, domain)
    {
        this.coordinates = coordinates;
        this.weights = weights;
        this.sources = sources;
        this.flags = flags;
    }
    public double[] Coordinates()
    {
        return coordinates;
    }
    public double[] Weights()
    {
        return weights;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override RangeSourceBase[] Sources()
    {
        return sources;
    }
    public bool[] Flags()
    {
        return flags;
    }
}

internal readonly struct ImageHeader
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int width;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int height;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly byte bitDepth;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ImageFlags colorType;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly CompressionMethod compression;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ScalingMode filter;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly InterlaceMethod interlace;
    public ImageHeader(int width, int height, byte bitDepth, ImageFlags colorType, CompressionMethod compression, ScalingMode filter, InterlaceMethod interlace)
    {
        // Only zero is rejected, so negative sizes pass this check.
        if (width == 0)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.GetString(984657005), ResourceStrings.GetString(984656998));
        }
        if (height == 0)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.GetString(984656899), ResourceStrings.GetString(984656948));
        }
        System.Collections.Generic.HashSet<byte> allowed;
        // The colour type must be a key in the table and the bit depth must be in its set. A
        // combination with no entry fails just like an unsupported depth.
        if (!AllowedBitDepths.TryGetValue(colorType, out allowed) || !allowed.Contains(bitDepth))
        {
            throw new System.ArgumentException(string.Format(ResourceStrings.GetString(984657104), bitDepth, colorType));
        }
        this.width = width;
        this.height = height;
        this.bitDepth = bitDepth;
        this.colorType = colorType;
        this.compression = compression;
        this.filter = filter;
        this.interlace = interlace;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly byte[] HeaderBytes = new byte[] { 73, 72, 68, 82 };
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly System.Collections.Generic.IReadOnlyDictionary<ImageFlags, System.Collections.Generic.HashSet<byte>> AllowedBitDepths = new System.Collections.Generic.Dictionary<ImageFlags, System.Collections.Generic.HashSet<byte>>{ { ImageFlags.None, new System.Collections.Generic.HashSet<byte> { (byte)1, (byte)2, (byte)4, (byte)8, (byte)16 } }, { ImageFlags.ColorUsed, new System.Collections.Generic.HashSet<byte> { (byte)8, (byte)16 } }, { ImageFlags.PaletteUsed | ImageFlags.ColorUsed, new System.Collections.Generic.HashSet<byte> { (byte)1, (byte)2, (byte)4, (byte)8 } }, { ImageFlags.AlphaChannelUsed, new System.Collections.Generic.HashSet<byte> { (byte)8, (byte)16 } }, { ImageFlags.ColorUsed | ImageFlags.AlphaChannelUsed, new System.Collections.Generic.HashSet<byte> { (byte)8, (byte)16 } } };
    public int Width()
    {
        return width;
    }
    public int Height()
    {
        return height;
    }
    public byte BitDepth()
    {
        return bitDepth;
    }
    public ImageFlags ColorType()
    {
        return colorType;
    }
    public CompressionMethod Compression()
    {
        return compression;
    }
    public ScalingMode Filter()
    {
        return filter;
    }
    public InterlaceMethod Interlace()
    {
        return interlace;
    }
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984657047), new object[] { Width(), Height(), BitDepth(), ColorType() }) + string.Format(ResourceStrings.GetString(984657245), Compression(), Filter(), Interlace());
    }
}

internal static class ScriptCommands
{
    public static readonly byte DefaultIndex = 21;
    public static readonly System.Nullable<byte> OptionalIndex = default(System.Nullable<byte>);
    private static readonly bool loaded = true;
    private static readonly bool ready = true;
    private static readonly NamedHandler definition = new NamedHandler(ResourceStrings.GetString(984688334), new System.Action<ItemIndex>(ApplyOffset));
    public static bool IsLoaded()
    {
        return loaded;
    }
    public static bool IsReady()
    {
        return ready;
    }
    public static NamedHandler GetDefinition()
    {
        return definition;
    }
    /// <summary>
    /// Two values are read in order, dx then dy, so swapping the calls swaps the axes. When active,
    /// the offset is queued instead of applied. Otherwise it moves the current point and starts a
    /// new element there.
    /// </summary>
    public static void ApplyOffset(ItemIndex index)
    {
        double dx = index.GetPrimaryBuffer().joh();
        double dy = index.GetPrimaryBuffer().joh();
        if (index.GetIsActive())
        {
            index.Enqueue(new Point2D2(dx, dy));
        }
        else
        {
            double x = index.GetCurrentItem().aaqg() + dx;
            double y = index.GetCurrentItem().aaqh() + dy;
            index.SetCurrentItem(new Point2D2(x, y));
            index.GetItems().Add(new ContentElement());
            index.GetItems()[index.GetItems().Count - 1].xns(x, y);
        }
        index.GetPrimaryBuffer().jok();
    }
}

internal sealed class UnsupportedTransform : IDecoder
{
    private readonly bool hasAlpha;
    public UnsupportedTransform()
    {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool HasAlpha()
    {
        return hasAlpha;
    }
    public byte[] Decode(System.Collections.Generic.IReadOnlyList<byte> data, ValueDictionary parameters, int index)
    {
        throw new System.NotSupportedException(ResourceStrings.GetString(984690491));
    }
}

internal sealed class NativeResourceTracker : CallbackBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<object> resources;
    public NativeResourceTracker()
    {
    }
    public int TrackedCount()
    {
        return resources?.Count ?? 0;
    }
    public void ReleaseAll()
    {
        if (resources == null)
        {
            return;
        }
        // Resources are released in reverse order of tracking, so later items, which may depend on
        // earlier ones, go first. Anything that is not IDisposable was admitted by Track only as
        // an IntPtr, so the unboxing cast holds.
        for (int i = resources.Count - 1; i >= 0; i--)
        {
            object resource = resources[i];
            if (resource is System.IDisposable)
            {
                ((System.IDisposable)resource).Dispose();
            }
            else
            {
                StringMarshaller.absy((System.IntPtr)resource);
            }
            resources.RemoveAt(i);
        }
        // The list is already empty after the loop; Clear only resets it.
        resources.Clear();
    }
    /// <summary>
    /// ReleaseAll runs before the list is dropped, so nothing tracked is left unreleased.
    /// Afterwards TrackedCount reports 0.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        ReleaseAll();
        resources = null;
    }
    /// <summary>
    /// Only IDisposable objects or IntPtr values are accepted. A pointer must also pass the absx
    /// check with 16 before it is tracked.
    /// </summary>
    public T Track<T>(T item)
    {
        if (!(item is System.IDisposable) && !(item is System.IntPtr))
        {
            throw new System.ArgumentException(ResourceStrings.GetString(984716503));
        }
        if (item is System.IntPtr)
        {
            System.IntPtr pointer = (System.IntPtr)(object)item;
            if (!StringMarshaller.absx(pointer, 16))
            {
                throw new System.ArgumentException(ResourceStrings.GetString(984716522));
            }
        }
        // Default values such as null or IntPtr.Zero are returned but not tracked. Duplicates are
        // tracked once. The list is created only on first use.
        if (!object.Equals(item, default(T)))
        {
            if (resources == null)
            {
                resources = new System.Collections.Generic.List<object>();
            }
            if (!resources.Contains(item))
            {
                resources.Add(item);
            }
        }
        return item;
    }
    /// <summary>
    /// Does nothing at all, not even reset the caller's variable, when nothing has ever been
    /// tracked. Otherwise a value that is not IDisposable is unboxed as IntPtr, so any other type
    /// throws InvalidCastException.
    /// </summary>
    public void Release<T>(ref T item)
    {
        if (resources != null)
        {
            this.Untrack<T>(item);
            System.IDisposable disposable = item as System.IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            else
            {
                object boxed = (object)item;
                System.IntPtr pointer = (System.IntPtr)boxed;
                StringMarshaller.absy(pointer);
            }
            item = default(T);
        }
    }
    public void Untrack<T>(T item)
    {
        if (resources != null && resources.Contains(item))
        {
            resources.Remove(item);
        }
    }
}

internal sealed class TypedCollection<T> : avm, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable where T : SharpDX.ComObject
{
    public TypedCollection(params T[] items) 
        : base(items)
    {
    }
    public TypedCollection(int capacity)
        : base(capacity)
    {
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public T this[int index]
    {
        get
        {
            return (T)ssn(index);
        }
        set
        {
            ssp(index, value);
        }
    }
    public System.Collections.Generic.IEnumerator<T> GetEnumerator()
    {
        return new TypedCollection<T>.TypedEnumerator<T>(ssj.GetEnumerator());
    }
    private struct TypedEnumerator<TItem> : System.Collections.Generic.IEnumerator<TItem>, System.Collections.IEnumerator, System.IDisposable where TItem : SharpDX.ComObject
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly System.Collections.IEnumerator inner;
        public TypedEnumerator(System.Collections.IEnumerator inner)
        {
            this.inner = inner;
        }
        public void Dispose()
        {
        }
        public bool MoveNext()
        {
            return inner.MoveNext();
        }
        public void Reset()
        {
            inner.Reset();
        }
        public TItem Current
        {
            get
            {
                return (TItem)inner.Current;
            }
        }
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }
    }
}

internal struct MeshVertex : IStateBinder
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Matrix4 position;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Matrix4 normal;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 color;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float weightX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float weightY;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 tangent;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 binormal;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 bounds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float scale;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float rotation;
    [System.Runtime.CompilerServices.SpecialName]
    public int GetSlot()
    {
        // Returns the marshalled byte size of the struct, not an index.
        return System.Runtime.InteropServices.Marshal.SizeOf<MeshVertex>(this);
    }
    public void Restore(SourceState state)
    {
        this = state.yzw;
    }
}

internal sealed partial class FontHeaderTable : INamedNode
{
    private readonly GlyphTableRecord content;
    private readonly float scaleX;
    private readonly float scaleY;
    private readonly uint flags;
    private readonly uint magic;
    private readonly ushort fontFlags;
    private readonly ushort unitsPerEm;
    private readonly System.DateTime created;
    private readonly System.DateTime modified;
    private readonly PdfRectangle bounds;
    private readonly FontHeaderTable.czf macStyle;
    private readonly ushort lowestRecPpem;
    private readonly FontHeaderTable.cze indexToLocFormat;
    private readonly GlyphOffsets.bkq glyphFormat;
    private readonly short fontDirectionHint;
    public FontHeaderTable(GlyphTableRecord content, float scaleX, float scaleY, uint flags, uint magic, ushort fontFlags, ushort unitsPerEm, System.DateTime created, System.DateTime modified, short xMin, short yMin, short xMax, short yMax, ushort macStyle, ushort lowestRecPpem, short indexToLocFormat, GlyphOffsets.bkq glyphFormat, short fontDirectionHint)
    {
        this.content = content;
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.flags = flags;
        this.magic = magic;
        this.fontFlags = fontFlags;
        this.unitsPerEm = unitsPerEm;
        this.created = created;
        this.modified = modified;
        bounds = new PdfRectangle(xMin, yMin, xMax, yMax);
        this.macStyle = (FontHeaderTable.czf)macStyle;
        this.lowestRecPpem = lowestRecPpem;
        this.indexToLocFormat = (FontHeaderTable.cze)indexToLocFormat;
        this.glyphFormat = glyphFormat;
        this.fontDirectionHint = fontDirectionHint;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Name()
    {
        return ResourceStrings.GetString(984704421);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public GlyphTableRecord GetContent()
    {
        return content;
    }
    public float ScaleX()
    {
        return scaleX;
    }
    public float ScaleY()
    {
        return scaleY;
    }
    public uint Flags()
    {
        return flags;
    }
    public uint Magic()
    {
        return magic;
    }
    public ushort FontFlags()
    {
        return fontFlags;
    }
    public ushort UnitsPerEm()
    {
        return unitsPerEm;
    }
    public System.DateTime Created()
    {
        return created;
    }
    public System.DateTime Modified()
    {
        return modified;
    }
    public PdfRectangle Bounds()
    {
        return bounds;
    }
    public FontHeaderTable.czf MacStyle()
    {
        return macStyle;
    }
    public ushort LowestRecPpem()
    {
        return lowestRecPpem;
    }
    public FontHeaderTable.cze IndexToLocFormat()
    {
        return indexToLocFormat;
    }
    public GlyphOffsets.bkq GlyphFormat()
    {
        return glyphFormat;
    }
    public short FontDirectionHint()
    {
        return fontDirectionHint;
    }
    public static FontHeaderTable Read(BigEndianReader reader, GlyphTableRecord record)
    {
        reader.Seek(record.sll());
        ushort unitsPerEm;
        uint magic;
        System.DateTime created, modified;
        float scaleX = reader.ReadFixed();
        float scaleY = reader.ReadFixed();
        uint flags = reader.ReadUInt32();
        magic = reader.ReadUInt32();
        // A header whose magic value differs is rejected before any other field is trusted.
        if (magic != 1594834165u)
        {
            throw new System.InvalidOperationException(ResourceStrings.GetString(984709896) + magic.ToString());
        }
        ushort fontFlags = reader.ReadUInt16();
        unitsPerEm = reader.ReadUInt16();
        // unitsPerEm must be between 16 and 16384 inclusive.
        if (unitsPerEm < 16 || unitsPerEm > 16384)
        {
            throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(984710083), unitsPerEm));
        }
        try
        {
            // A date the reader cannot represent becomes DateTime.MinValue, so one bad timestamp
            // does not reject the whole header.
            created = reader.ReadMacDate();
        }
        catch (DateRangeException)
        {
            created = System.DateTime.MinValue;
        }
        try
        {
            modified = reader.ReadMacDate();
        }
        catch (DateRangeException)
        {
            modified = System.DateTime.MinValue;
        }
        short xMin = reader.ReadInt16();
        short yMin = reader.ReadInt16();
        short xMax = reader.ReadInt16();
        short yMax = reader.ReadInt16();
        ushort macStyle = reader.ReadUInt16();
        ushort lowestRecPpem = reader.ReadUInt16();
        // Fields are read in file order, so this sequence must not be reordered.
        short directionHint = reader.ReadInt16();
        GlyphOffsets.bkq locFormat = (GlyphOffsets.bkq)reader.ReadInt16();
        short dataFormat = reader.ReadInt16();
        // Arguments go in by position. The reader's directionHint lands in the constructor's
        // indexToLocFormat, and dataFormat lands in fontDirectionHint.
        return new FontHeaderTable(record, scaleX, scaleY, flags, magic, fontFlags, unitsPerEm, created, modified, xMin, yMin, xMax, yMax, macStyle, lowestRecPpem, directionHint, locFormat, dataFormat);
    }
}

internal sealed class ShapeEditSession : System.IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ComponentKind kind;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IFontCatalog catalog;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly bfu store;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool disposed;
    internal ShapeEditSession(ComponentKind kind, IFontCatalog catalog, bfu store)
    {
        this.kind = kind ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984741023));
        this.catalog = catalog ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984741008));
        this.store = store ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984740997));
    }
    /// <summary>
    /// Reads the current value, transforms it, and writes it back. Nothing here makes that
    /// read-modify-write atomic.
    /// </summary>
    public void Update(NodeKey key, System.Func<Expression2, Expression2> transform)
    {
        Resolution current = kind.__nb1c7ba3cabe58b2c3dc94e54(key);
        Expression2 updated = transform.Invoke(current.GetValue());
        kind.__n0075a983226e671f7565abda(key, updated);
    }
    public void Update(NodeKey key, Expression2 value)
    {
        kind.__n0075a983226e671f7565abda(key, value);
    }
    private void ThrowIfDisposed()
    {
        if (disposed)
        {
            throw new System.ObjectDisposedException(ResourceStrings.GetString(984741054));
        }
    }
    /// <summary>
    /// Safe to call more than once as far as this class goes. Only kind is disposed; catalog and
    /// store are left to their owners.
    /// </summary>
    public void Dispose()
    {
        kind?.Dispose();
        disposed = true;
    }
}

internal abstract class RangeSourceBase
{
    private readonly ValueDictionary inputRange;
    private readonly ByteSequenceValue profile;
    private readonly ReadOnlyCommandList primary;
    private readonly ReadOnlyCommandList secondary;
    public abstract FunctionKind Build();
    public abstract double[] Apply(double[] values);
    private int secondaryCount = -1;
    private int primaryCount = -1;
    public RangeSourceBase(ValueDictionary inputRange, ReadOnlyCommandList secondary, ReadOnlyCommandList primary)
    {
        this.inputRange = inputRange;
        this.secondary = secondary;
        this.primary = primary;
    }
    public RangeSourceBase(ByteSequenceValue profile, ReadOnlyCommandList secondary, ReadOnlyCommandList primary)
    {
        this.profile = profile;
        this.secondary = secondary;
        this.primary = primary;
    }
    public ValueDictionary InputRange()
    {
        return inputRange;
    }
    public ByteSequenceValue Profile()
    {
        return profile;
    }
    /// <summary>
    /// A profile takes precedence over the directly supplied range. Only one of the two
    /// constructors sets either one, so the other stays null.
    /// </summary>
    public ValueDictionary EffectiveRange()
    {
        if (Profile() != null)
        {
            return Profile().GetDictionary();
        }
        return InputRange();
    }
    /// <summary>
    /// The count is computed once and cached, with -1 meaning not yet computed. A null primary list
    /// counts as zero pairs. Each pair of entries is one range, so an odd trailing entry is
    /// ignored.
    /// </summary>
    public int PrimaryCount()
    {
        if (primaryCount == -1)
        {
            if (Primary() == null)
            {
                primaryCount = 0;
            }
            else
            {
                primaryCount = Primary().GetCount() / 2;
            }
        }
        return primaryCount;
    }
    public cmv CreatePrimary(int count)
    {
        return new cmv(System.Linq.Enumerable.Select<NumericObject, double>(System.Linq.Enumerable.OfType<NumericObject>(Primary().GetValue()), (NumericObject item) =>
        {
            return item.ohb();
        }), count);
    }
    /// <summary>
    /// Cached like PrimaryCount, but there is no null check, so a null secondary list throws on the
    /// first call.
    /// </summary>
    public int SecondaryCount()
    {
        if (secondaryCount == -1)
        {
            ReadOnlyCommandList list = Secondary();
            secondaryCount = list.GetCount() / 2;
        }
        return secondaryCount;
    }
    public cmv CreateSecondary(int count)
    {
        return new cmv(System.Linq.Enumerable.Select<NumericObject, double>(System.Linq.Enumerable.OfType<NumericObject>(Secondary().GetValue()), (NumericObject item) =>
        {
            return item.ohb();
        }), count);
    }
    protected ReadOnlyCommandList Primary()
    {
        return primary;
    }
    private ReadOnlyCommandList Secondary()
    {
        return secondary;
    }
    protected double[] ClampAll(double[] values)
    {
        int i;
        ReadOnlyCommandList list = Primary();
        double[] limits, result;
        if (list != null && list.GetCount() > 0)
        {
            limits = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Select<NumericObject, double>(System.Linq.Enumerable.OfType<NumericObject>(list.GetValue()), (NumericObject item) =>
            {
                return item.ohb();
            }));
            // Limits are stored as min/max pairs, so the output holds one value per pair. Example:
            // six limits [0,1, 0,1, 0,1] give three outputs, and each input is clamped to its own
            // [0,1] range. Values beyond the pair count are dropped, and the input must hold at
            // least as many values as there are pairs or indexing throws.
            int count = limits.Length / 2;
            result = new double[count];
            for (i = 0; i < count; i++)
            {
                int offset = i << 1;
                result[i] = Clamp(values[i], limits[offset], limits[offset + 1]);
            }
        }
        else
        {
            // With no primary limits the caller's array is returned as it is, not a copy, so
            // changes to the result reach the input.
            result = values;
        }
        return result;
    }
    /// <summary>
    /// No check that min &lt;= max. If min exceeds max, values below min return min and all others
    /// return max.
    /// </summary>
    public static double Clamp(double value, double min, double max)
    {
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }
    protected static double Interpolate(double value, double fromMin, double fromMax, double toMin, double toMax)
    {
        return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
    }
}

internal static class ScenarioBuilder
{
    public static void Configure(System.Collections.Generic.Dictionary<ComponentTypes, Expression2> components, System.Func<Expression2, FontCollection> factory, vh.vk layout, AlphaLayout alpha, decimal scale)
    {
        // The factory is registered before it is invoked, so it is in place when the collection is
        // built from the profile.
        components[ComponentTypes.thi] = (Expression2)ow.jex(factory);
        ByteSequenceValue profile = cak.abln(layout, scale, alpha);
        FontCollection collection = factory.Invoke(profile);
        components[ComponentTypes.tfp] = (Expression2)collection;
    }
}

[System.Runtime.InteropServices.Guid("EB62D63D-93DD-4318-8AE8-C6F83AD371B8")]
internal sealed partial class ComObjectHandle3 : SharpDX.CppObject
{
    public ComObjectHandle3(System.IntPtr pointer) 
        : base(pointer)
    {
    }
    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper around a null handle.
    /// </summary>
    public static explicit operator ComObjectHandle3(System.IntPtr pointer)
    {
        if (!(pointer == System.IntPtr.Zero))
        {
            return new ComObjectHandle3(pointer);
        }
        return null;
    }
    public bgt GetValue()
    {
        bgt value;
        this.ReadValue(out value);
        return value;
    }
}
