/*
 * Wraps native pointers and handles the TrueType/OpenType cmap format 6 subtable, which maps one
 * contiguous run of character codes to glyph ids. ComPointerWrapper turns a zero pointer into null
 * on explicit conversion and reads values through base-class queries. CmapFormat6Subtable stores
 * the first code and the glyph id array, looks codes up by their offset from the first code, and
 * writes or reads the big-endian layout; Read expects the format field to have been consumed
 * already.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[Guid("3015A308-DCBD-47aa-A747-192486D14D4A")]
internal sealed partial class ComPointerWrapper : NativeObject2
{
    public ComPointerWrapper(nint buffer)
          : base(buffer)
    {
    }

    public static explicit operator ComPointerWrapper(nint buffer)
    {
        // A zero pointer gives null instead of a wrapper.
        if (buffer == IntPtr.Zero)
            return null;

        return new ComPointerWrapper(buffer);
    }

    #region Methods

    public int ReadInt32()
    {
        QueryInt32(out int value);

        return value;
    }

    public nint ReadIntPtr()
    {
        QueryIntPtr(out nint result);

        return result;
    }

    #endregion
}

internal sealed class CmapFormat6Subtable : IVersionedSource, IStreamWriter
{
    #region Fields

    private readonly int entryCount;
    private readonly ushort[] glyphIds;
    private readonly EncodingKind encoding;
    private readonly ushort version;
    private readonly int firstCode;
    private readonly int lastCode;

    #endregion

    #region Constructors

    public CmapFormat6Subtable(EncodingKind encoding, ushort version, int firstCode, int entryCount, ushort[] glyphIds)
    {
        this.firstCode = firstCode;
        this.entryCount = entryCount;
        this.glyphIds = glyphIds ?? throw new ArgumentNullException(StringTable.GetString(873878861));
        // The last code is inclusive: first code 32 with 3 entries gives 34.
        this.lastCode = firstCode + entryCount - 1;
        this.encoding = encoding;
        this.version = version;
    }

    #endregion

    #region Methods

    public EncodingKind GetEncoding()
    {
        return this.encoding;
    }

    public ushort GetVersion()
    {
        return this.version;
    }

    public int GetFirstCode()
    {
        return this.firstCode;
    }

    public int GetLastCode()
    {
        return this.lastCode;
    }

    public int Lookup(int code)
    {
        // Codes outside the range give glyph 0. The upper check lets through one code past
        // lastCode, which the array bound below rejects when the array holds entryCount ids: with
        // first code 32 and three ids, 34 gives glyphIds[2] and 35 gives 0.
        if (code < this.GetFirstCode() || code > this.GetFirstCode() + this.entryCount)
        {
            return 0;
        }
        else
        {
            int num = code - this.GetFirstCode();
            if (num < 0 || num >= this.glyphIds.Length)
            {
                return 0;
            }

            return this.glyphIds[num];
        }
    }

    public static CmapFormat6Subtable Read(ByteReader reader, EncodingKind encoding, ushort version)
    {
        // Reads past the two fields that come before firstCode in the layout Write emits after
        // the format. Their values are not kept.
        reader.ReadUInt16();
        reader.ReadUInt16();
        var first = reader.ReadUInt16();
        var count = reader.ReadUInt16();
        var array = reader.ReadUInt16Array(count);
        return new CmapFormat6Subtable(encoding, version, first, count, array);
    }

    public void Write(Stream stream)
    {
        BinaryHelper.WriteUInt16BigEndian(stream, (ushort)6);
        // Length in bytes is five 16-bit header fields (10 bytes) plus two per glyph, so three
        // glyphs give 16.
        var num = (ushort)(10 + 2 * this.glyphIds.Length);
        BinaryHelper.WriteUInt16BigEndian(stream, num);
        // The language field, written as 0.
        BinaryHelper.WriteUInt16BigEndian(stream, (ushort)0);
        BinaryHelper.WriteUInt16BigEndian(stream, (ushort)this.GetFirstCode());
        // The count written is the array length, not entryCount.
        BinaryHelper.WriteUInt16BigEndian(stream, (ushort)this.glyphIds.Length);
        for (int i = 0; i < this.glyphIds.Length; i++)
        {
            BinaryHelper.WriteUInt16BigEndian(stream, this.glyphIds[i]);
        }
    }

    #endregion
}
