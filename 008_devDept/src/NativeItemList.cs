using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

[Guid("770aae78-f26f-4dba-a829-253c83d1b387")]
#pragma warning disable 1591
internal partial class NativeItemList : ComItemList
{
    /// <summary>
    /// The base starts with no pointer. The native object is created first and attached afterwards.
    /// </summary>
    public NativeItemList() : base(IntPtr.Zero)
    {
        IntPtr pUnk;
        
        
        DxgiNative.CreateFactory(StringMarshaller.GetTypeGuid(GetType()), out pUnk);
        
        
        SetNativePointer(pUnk);
    }

    public NativeItemList(IntPtr pNative) : base(pNative) {}

        public ItemHandle GetItem2(int index)
    {
        ItemHandle value;
        // Any failure code from GetItem is raised as an exception here.
        GetItem(index, out value).ThrowIfFailed();

        return value;
    }

    public ItemHandle[] GetItems()
    {
        var items = new List<ItemHandle>();

        // Indexes from 0 upward until GetItem reports Error12. No upper bound is checked.
        while (true)
        {
            ItemHandle value;
            ResourceOwner hr = GetItem(items.Count, out value);

            if (hr == (ResourceOwner)ErrorDescriptors.Error12)
                break;
  
            items.Add(value);
        }
  
        return items.ToArray();
    }
  
    public int CountItems()
    {
        int count = 0;

        while (true)
        {
            ItemHandle item;
            ResourceOwner hr = GetItem(count, out item);
        
            // Each probed item is released at once because only the count is wanted, including the
            // one returned with Error12.
            if (item != null)
                item.Dispose();

            if (hr == (ResourceOwner)ErrorDescriptors.Error12)
                break;

            count++;
        }

        return count;
    }
 
    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper around nothing.
    /// </summary>
    public static explicit operator NativeItemList(IntPtr pNative)
    {
        if (pNative != IntPtr.Zero)
            return new NativeItemList(pNative);
        
        return null;
    }

    public RawBool GetNativeTable()
    {
        return QueryTable();
    }
}
#pragma warning restore 1591

internal sealed class CachingCodec : ChannelMapperBase
{
    private readonly ComponentTypes transferFunction;

    private readonly ChannelMapperBase inputSelection;

    private readonly RangeSourceBase selectedInputRange;

    private readonly System.Collections.Concurrent.ConcurrentDictionary<double, IColorSource> valuesMap = new System.Collections.Concurrent.ConcurrentDictionary<double, IColorSource>();

    public CachingCodec(ComponentTypes transferFunction, ChannelMapperBase inputSelection, RangeSourceBase selectedInputRange) : base(ColorSpaceKind.Separation)
    {
        this.transferFunction = transferFunction;
        this.inputSelection = inputSelection;
        this.selectedInputRange = selectedInputRange;
    }

    public override int ChannelCount()
    {
        return 1;
    }

    /// <summary>
    /// The result comes from the inner colour space's channel count, not from this one.
    /// </summary>
    internal override int MaxValue()
    {
        return this.GetInnerCodec().ChannelCount();
    }

    public ComponentTypes GetSettings()
    {
        return this.transferFunction;
    }

    public ChannelMapperBase GetInnerCodec()
    {
        return this.inputSelection;
    }

    public RangeSourceBase GetTransform()
    {
        return this.selectedInputRange;
    }

    internal override double[] Decode(params double[] inputs)
    {
        var r = this.GetTransform().Apply(new double[] { inputs[0] });

        return this.GetInnerCodec().Decode(r);
    }

    public override IColorSource Encode(params double[] inputs)
    {
        // Exactly one tint component is accepted.
        if (inputs == null || inputs.Length != this.ChannelCount())
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984696363), (object)this.ChannelCount(), (object)inputs.Length), ResourceStrings.GetString(984701189));

        // One entry is cached per distinct tint value, and the cache is never trimmed. Under
        // contention the factory may run more than once for a value, but only one result is kept.
        return this.valuesMap.GetOrAdd(inputs[0], (Func<double, IColorSource>)(d =>
        {
            var r = this.GetTransform().Apply(new double[] { d });

            return this.GetInnerCodec().Encode(r);
        }));
    }

    internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> bytes)
    {
        var d = new Dictionary<int, double[]>();
        var r = new List<byte>();

        for (int i = 0; i < bytes.Count; i += 3)
        {
            // Only this byte of each step is used as the tint, scaled to 0..1. For example, 255
            // gives 1.0 and 51 gives 0.2.
            byte srcByte1 = bytes[i++];

            // Each distinct byte value is decoded once per call. The output holds one
            // inner-channel tuple per tint sampled.
            if (!d.TryGetValue((int)srcByte1, out var scaled))
            {
                scaled = this.Decode((double)srcByte1 / (double)byte.MaxValue);
                d[(int)srcByte1] = scaled;
            }

            for (int j = 0; j < scaled.Length; ++j)
                r.Add(ChannelMapperBase.ToByte(scaled[j]));
        }

        return r;
    }

    public override IColorSource GetInitialColor()
    {
        return this.Encode(1.0);
    }
}

internal sealed class CMapTable : INamedNode, IStreamWriter
{
    private readonly GlyphTableRecord content;

    private readonly ushort format;

    private readonly IReadOnlyList<IRecordSource> encodingRecords;

    public CMapTable(ushort version, GlyphTableRecord context, IReadOnlyList<IRecordSource> resourceIndices)
    {
        this.encodingRecords = resourceIndices;
        this.format = version;
        this.content = context;
    }

    public string Name()
    {
        return ResourceStrings.GetString(984704783);
    }

    public GlyphTableRecord GetContent()
    {
        return this.content;
    }

    public ushort GetFormat()
    {
        return this.format;
    }

    public IReadOnlyList<IRecordSource> GetEncodingRecords()
    {
        return this.encodingRecords;
    }

    /// <summary>
    /// Returns the first non-zero glyph over the encoding records in list order, since glyph 0
    /// means the code is unmapped. An empty record list gives false with glyphIndex 0.
    /// </summary>
    public bool TryGetGlyphIndex(int characterCode, out int glyphIndex)
    {
        glyphIndex = 0;

        if (GetEncodingRecords().Count == 0)
            return false;
        
        IRecordSource item = null;

        foreach (IRecordSource item2 in GetEncodingRecords())
        {
            glyphIndex = item2.GetCode(characterCode);

            if (glyphIndex != 0)
                return true;

            // Remembers the last record with flags 0 and a Windows source, used by the fallback
            // below.
            if ((item2.GetFlags() == 0) && (item2.GetSource() == EncodingFormat.Windows))
                item = item2;
        }

        // Fallback for codes 0 to 255 only: the code is retried at three fixed offsets. For
        // example, 65 is tried as 61505, then 61761, then 62017.
        if (item != null && characterCode >= 0 && characterCode <= 255)
        {
            glyphIndex = item.GetCode(characterCode + 61440);

            if (glyphIndex != 0)
                return true;

            glyphIndex = item.GetCode(characterCode + 61696);

            if (glyphIndex != 0)
                return true;

            glyphIndex = item.GetCode(characterCode + 61952);

            if (glyphIndex != 0)
                return true;
        }

        return false;
    }

    public void Write(System.IO.Stream aDestinationOutput)
    {
        int num = 0;
        int i;
        // Subtable offsets are stored relative to this start position, not to the stream origin.
        long position = aDestinationOutput.Position;
        StreamWriteExtensions.WriteUInt16BigEndian(aDestinationOutput, GetFormat());
        StreamWriteExtensions.WriteUInt16FromInt32(aDestinationOutput, GetEncodingRecords().Count);
        long[] array = new long[GetEncodingRecords().Count];

        for (i = 0; i < GetEncodingRecords().Count; i++)
        {
            IRecordSource record = GetEncodingRecords()[i];
            StreamWriteExtensions.WriteUInt16BigEndian(aDestinationOutput, (ushort)record.GetSource());
            StreamWriteExtensions.WriteUInt16FromInt32(aDestinationOutput, record.GetFlags());
            // Remembers where each record's offset slot sits so it can be filled once the
            // subtables are written.
            array[i] = aDestinationOutput.Position;
            StreamWriteExtensions.WriteUInt32BigEndian(aDestinationOutput, 0u);
        }

        long[] array2 = new long[GetEncodingRecords().Count];

        for (int j = 0; j < GetEncodingRecords().Count; j++)
        {
            IRecordSource record2 = GetEncodingRecords()[j];
            IStreamWriter writer = record2 as IStreamWriter;

            // Every record must also be able to write itself, or the table cannot be produced.
            if (!(record2 is IStreamWriter))
                throw new InvalidOperationException(ResourceStrings.GetString(984709609) + record2.GetType().Name + ResourceStrings.GetString(984722594));

            array2[j] = aDestinationOutput.Position - position;
            writer.Write(aDestinationOutput);
        }

        // After the offsets are patched, the stream is returned to the end of the table so the
        // next writer appends after it.
        long position2 = aDestinationOutput.Position;

        while (num < array.Length)
        {
            long value = array2[num];
            aDestinationOutput.Seek(array[num], SeekOrigin.Begin);
            StreamWriteExtensions.WriteInt64BigEndian(aDestinationOutput, value);
            num++;
        }

        aDestinationOutput.Seek(position2, SeekOrigin.Begin);
    }
}

internal sealed class ChunkSizeComparer : IComparer<SizedItem2>
{
    public ChunkSizeComparer()
    {
    }
    
    /// <summary>
    /// Sorts in descending order of size: a larger y puts x after it. Equal sizes compare as 0.
    /// </summary>
    public int Compare(SizedItem2 x, SizedItem2 y)
    {
        long num = y.Info.Size - x.Info.Size;

        if (num > 0L)
            return 1;
        
        if (num >= 0L)
            return 0;
        
        return -1;
    }
}

#pragma warning disable 1591
internal sealed class ZlibCodec : IDecoder
{
    private readonly bool usesZlibHeader = true;

    public ZlibCodec()
    {
    }

    public bool IsEnabled()
    {
        return this.usesZlibHeader;
    }

    public byte[] Decode(IReadOnlyList<byte> bytes, ValueDictionary custom, int defaultVersion)
    {
        if (bytes == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984690548));

        ValueDictionary valueMap = ItemResolver.ResolveItem(custom, defaultVersion);

        // -1 means no predictor entry, and the inflated bytes are returned without filtering.
        int num1 = ComponentRegistry.GetInt(valueMap, ComponentTypes.Predictor, -1);

        var bytes2 = bytes.ToArray();

        try
        {
            var bytes1 = Uncompress(bytes2);

            if (num1 == -1)
                return bytes1;

            // Colors is capped at 32. Colors, BitsPerComponent and Columns default to 1, 8 and 1
            // when absent.
            return PredictorFilter.Apply(bytes1, num1, Math.Min(ComponentRegistry.GetInt(valueMap, ComponentTypes.Colors, 1), 32), ComponentRegistry.GetInt(valueMap, ComponentTypes.BitsPerComponent, 8), ComponentRegistry.GetInt(valueMap, ComponentTypes.Columns, 1));
        }
        // The data may not be compressed, so it is returned as is
        catch { }

        return bytes2;
    }

    private byte[] Uncompress(byte[] aBase64InputData)
    {
        using (var ms = new MemoryStream(aBase64InputData))
        {
            using (var outputStream = new MemoryStream())
            {
                // Skips the two-byte zlib header because DeflateStream reads raw deflate data
                // only. The trailing checksum is not checked.
                ms.ReadByte();
				ms.ReadByte();

                try
                {
                    using (var def = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress))
                        def.CopyTo(outputStream);
                }
                catch (InvalidDataException ex)
                {
                    throw new ProcessingException(ResourceStrings.GetString(984690537), ex);
                }

                return outputStream.ToArray();
            }
		}
	}

    public byte[] Encode(Stream aInputStream, ValueDictionary custom, int defaultVersion)
    {
        byte[] bytes;
        int num;

        using (var ms = new MemoryStream())
        {
            aInputStream.CopyTo(ms);
            bytes = ms.ToArray();
        }

        using (var outputStream = new MemoryStream())
        {
            using (var def = new System.IO.Compression.DeflateStream(outputStream, System.IO.Compression.CompressionLevel.Fastest))
            {
                def.Write(bytes, 0, bytes.Length);
                def.Close();
                var newByteArray = outputStream.ToArray();

                // Output is the 2-byte zlib header, the raw deflate data, then a 4-byte Adler-32.
                // For 100 deflated bytes the result is 106 bytes.
                var result = new byte[2 + newByteArray.Length + 4];
                result[0] = 0x78;
                result[1] = 0x01;
                newByteArray.CopyTo(result, 2);

                // The checksum covers the uncompressed input, not the deflated bytes.
                var crc = Adler32.Compute(bytes);

                num = 2 + newByteArray.Length;
                // The checksum is stored most significant byte first.
                result[num++] = (byte)(crc >> 24);
                result[num++] = (byte)(crc >> 16);
                result[num++] = (byte)(crc >> 8);
                result[num] = (byte)(crc);

                return result;
            }
        }
    }
}
#pragma warning restore 1591

internal struct NativeRecord2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public StyleFlags2 Style;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ColorValue4 Color;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Coordinate Origin;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Coordinate Extent;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Mode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeHandle10 Target;

    internal void FreeNative(ref NativeLayout native)
    {
        native.FreeLabel();
    }

    internal void ReadNative(ref NativeLayout native)
    {
        // Copies the label into a managed string. The native memory is left for FreeNative to
        // release.
        this.Label = native.LabelPtr == System.IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(native.LabelPtr);
        this.Width = native.NativeWidth;
        this.Height = native.NativeHeight;
        this.Style = native.NativeStyle;
        this.Color = native.NativeColor;
        this.Origin = native.NativeOrigin;
        this.Extent = native.NativeExtent;
        this.Mode = native.NativeMode;
        this.Target = native.NativeTarget;
    }

    internal void WriteNative(ref NativeLayout native)
    {
        // Allocates unmanaged memory for the label. Each WriteNative must be matched by one
        // FreeNative on the same layout. A null label gives a zero pointer, and freeing skips it.
        native.LabelPtr = this.Label == null ? System.IntPtr.Zero : StringMarshaller.StringToHGlobalAnsi(this.Label);
        native.NativeWidth = this.Width;
        native.NativeHeight = this.Height;
        native.NativeStyle = this.Style;
        native.NativeColor = this.Color;
        native.NativeOrigin = this.Origin;
        native.NativeExtent = this.Extent;
        native.NativeMode = this.Mode;
        native.NativeTarget = this.Target;
    }

    internal struct NativeLayout
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public System.IntPtr LabelPtr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeWidth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeHeight;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public StyleFlags2 NativeStyle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ColorValue4 NativeColor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Coordinate NativeOrigin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Coordinate NativeExtent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int NativeMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeHandle10 NativeTarget;

        internal void FreeLabel()
        {
            if (this.LabelPtr != System.IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.FreeHGlobal(this.LabelPtr);
        }
    }
}

internal sealed class StackOperators
{
    /// <summary>
    /// Only a container for the operator classes; it is never instantiated.
    /// </summary>
    private StackOperators()
    {
    }

    internal sealed class PushTrueOperation : IItemHandler
    {
        public PushTrueOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            plas.GetStack().Push(true);
        }
    }

    internal sealed class NegateOperation : IItemHandler
    {
        public NegateOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            // A bool is logically inverted and an int is arithmetically negated. Any other type
            // throws. Negating int.MinValue gives int.MinValue in the default unchecked context.
            object obj = plas.GetStack().Pop();

            if (obj is bool)
            {
                bool flag = (bool)obj;
                bool flag2 = !flag;
                plas.GetStack().Push(flag2);
                return;
            }

            if (obj is int)
            {
                int num = (int)obj;
                int num2 = -num;
                plas.GetStack().Push(num2);
                return;
            }

            throw new InvalidCastException(ResourceStrings.GetString(984698289));
        }
    }

    internal sealed class ShiftOperation : IItemHandler
    {
        public ShiftOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            // The top of the stack is the shift count and the entry below it is the value.
            // Convert.ToInt32 also accepts a bool, as 0 or 1.
            int num = Convert.ToInt32(plas.GetStack().Pop());

            int num2 = Convert.ToInt32(plas.GetStack().Pop());

            // A negative count shifts right arithmetically. For example, value 8 with count -2
            // gives 2, and with count 3 gives 64. C# uses only the low five bits of the count, so
            // a count of 32 leaves the value unchanged.
            if (num < 0)
            {
                int num3 = num2 >> Math.Abs(num);
                plas.GetStack().Push(num3);
            }
            else
            {
                int num4 = num2 << num;
                plas.GetStack().Push(num4);
            }
        }
    }

    internal abstract class BinaryOperation : IItemHandler
    {
        protected BinaryOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            // The top entry is the right operand and the one beneath is the left. Both must be
            // bool or both int; a mixed pair throws after both have been popped.
            object obj = plas.GetStack().Pop();
            object obj2 = plas.GetStack().Pop();

            if (obj2 is bool)
            {
                bool flag = (bool)obj2;
                
                if (obj is bool)
                {
                    bool flag2 = (bool)obj;
                    bool flag3 = ApplyBool(flag, flag2);
                    plas.GetStack().Push(flag3);
                    return;
                }
            }

            if (obj2 is int)
            {
                int num = (int)obj2;
                
                if (obj is int)
                {
                    int num2 = (int)obj;
                    int num3 = ApplyInt(num, num2);
                    plas.GetStack().Push(num3);
                    return;
                }
            }

            throw new InvalidCastException(ResourceStrings.GetString(984698269));
        }

        protected abstract bool ApplyBool(bool i1, bool i2);

        protected abstract int ApplyInt(int i1, int i2);
    }

    internal sealed class OrOperation : BinaryOperation
    {
        public OrOperation()
        {
        }

        protected override bool ApplyBool(bool i1, bool i2)
        {
            return i1 | i2;
        }

        protected override int ApplyInt(int i1, int i2)
        {
            return i1 | i2;
        }
    }

    internal sealed class XorOperation : BinaryOperation
    {
        public XorOperation()
        {
        }

        protected override bool ApplyBool(bool i1, bool i2)
        {
            return i1 ^ i2;
        }

        protected override int ApplyInt(int i1, int i2)
        {
            return i1 ^ i2;
        }
    }

    internal sealed class AndOperation : BinaryOperation
    {
        public AndOperation()
        {
        }

        protected override bool ApplyBool(bool i1, bool i2)
        {
            return i1 & i2;
        }

        protected override int ApplyInt(int i1, int i2)
        {
            return i1 & i2;
        }
    }

    internal sealed class PushFalseOperation : IItemHandler
    {
        public PushFalseOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            plas.GetStack().Push(false);
        }
    }
}
