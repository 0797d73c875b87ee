/*
 * Builds a reduced TrueType glyf table and its loca offsets from a font's raw bytes, keeping the
 * requested glyphs plus every component their composite glyphs need. ReadGlyphEntries walks the
 * whole source glyf table through one shared BitReader and records, for each glyph, where it
 * starts, how long it is and where each component's glyph index sits. WriteCompiledGlyphs then
 * copies the kept glyphs in order, rewrites those component indices to their new positions and
 * pads each glyph to four bytes. The file also holds a CID-to-glyph range mapping, an immutable
 * settings holder, a window-handle wrapper with lock-free events, and a text entity that saves
 * labels as comma-separated fields.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

internal static class GlyphWriter
{
    /// <summary>
    /// Output glyph i takes loca entry i and new index i, so the request order decides the new
    /// glyph ids. Components not already requested are appended after the requested glyphs. Throws
    /// DecodeException when the font yields no glyph tables.
    /// </summary>
    public static PackedTable WriteCompiledGlyphs(TrueTypeFont font, byte[] fontData, FontSubset.GlyphRequest[] glyphs)
    {
        if (font == null)
            throw new ArgumentNullException(nameof(font));
        if (fontData == null)
            throw new ArgumentNullException(nameof(fontData));
        if (glyphs == null)
            throw new ArgumentNullException(nameof(glyphs));

        FontTables fontSfntTables = font.GetTables().GetGlyphTables();
        if (fontSfntTables == null)
            throw new DecodeException(String.Format(Strings.FontMustHaveSfntTables, font));

        BitReader reader = new BitReader(fontData);
        // Reads every glyph's header once, which moves the shared reader; the copy loop later
        // repositions it with Seek for each glyph.
        var glyphPreviews = ReadGlyphEntries(font, reader);
        List<GlyphEntry> glyphsSorted = new List<GlyphEntry>(glyphs.Length);
        List<int> glyphsSortedIndices = new List<int>(glyphs.Length);
        // glyphsSorted and glyphsSortedIndices stay parallel: position k holds the entry and the
        // original glyph id of new glyph k. A duplicate request is copied twice, and component
        // lookups match its first copy. A glyph index beyond the source glyph count throws
        // IndexOutOfRangeException.
        for (int i = 0; i < glyphs.Length; i++)
        {
            var glyph = glyphs[i];
            var preview = glyphPreviews[(int)glyph.GetGlyphIndex()];
            glyphsSorted.Add(preview);
            glyphsSortedIndices.Add((int)glyph.GetGlyphIndex());
        }

        List<uint> newLoca = new List<uint>();
        List<TableEntry> newOffsets = new List<TableEntry>();
        List<ValueTuple<uint, ushort>> componentUpdates = new List<ValueTuple<uint, ushort>>();

        using (MemoryStream glyfTable = new MemoryStream())
        {
            // Count is re-read on every pass and the body can append components. Appended glyphs
            // are therefore copied too, and their own components are appended when they are
            // composite.
            for (int i = 0; i < glyphsSorted.Count; i++)
            {
                // Cleared for each glyph because the patch offsets it holds are relative to the
                // current glyph only.
                componentUpdates.Clear();

                GlyphEntry preview = glyphsSorted[i];

                // Add all needed components to the end of the new glyf table and store
                // their updated indices in "componentUpdates".
                if (preview.GetKind() == GlyphKind.Composite)
                {
                    for (int j = 0; j < preview.GetComponents().Count; j++)
                    {
                        GlyphRange item = preview.GetComponents()[j];
                        int? newIndex = FindComponentIndex(item, glyphsSortedIndices);
                        if (newIndex == null)
                        {
                            // This component is not yet in the list of glyphs to keep.
                            // We must add it.
                            GlyphEntry componentPreview = glyphPreviews[(int)item.GetGlyphId()];
                            newIndex = glyphsSorted.Count;
                            glyphsSorted.Add(componentPreview);
                            glyphsSortedIndices.Add((int)item.GetGlyphId());
                        }
                        // Offset of the glyphIndex field relative to the start of the glyph description
                        uint fieldOffset = (uint)(item.GetPosition() - preview.GetStartOffset());
                        // The stored value is the component's position in glyphsSorted, not its
                        // original glyph id.
                        componentUpdates.Add(new ValueTuple<uint, ushort>(fieldOffset, (ushort)newIndex.Value));
                    }
                }

                // Records this glyph's start before any bytes are written. A space glyph writes
                // nothing, so its entry equals the next one and its length comes out as zero.
                newLoca.Add((uint)(glyfTable.Position));
                // The table entry is taken by the original glyph id and kept in the same order as
                // the new glyphs.
                var sfntGlyph = fontSfntTables.GetEntries()[glyphsSortedIndices[i]];
                newOffsets.Add(sfntGlyph);

                // Only space glyphs do not have outline, nothing to do for them...
                if (preview.GetKind() != GlyphKind.Space)
                {
                    // To point to the correct components in the new "glyf" table, we need to change the value of "glyphIndex" in this composite
                    // glyph. "glyphIndex" is merely a pointer into the "loca" table, which contains offsets into the "glyf" table, i.e. the
                    // actual glyph data.

                    // Make sure we start at the beginning of the glyph description
                    reader.Seek(preview.GetStartOffset());
                    // Copies the glyph as it sits in the source. For a simple glyph the length is
                    // the parsed length without the source padding; for a composite it runs to the
                    // next loca offset.
                    byte[] data = reader.ReadBytes((int)preview.GetLength());
                    for (int j = 0; j < componentUpdates.Count; j++)
                    {
                        var update = componentUpdates[j];
                        uint fieldOffset = update.Item1;
                        ushort newIndex = update.Item2;
                        // Writes the new index big-endian over the field's two bytes, e.g. index
                        // 300 (0x012C) gives 0x01 then 0x2C.
                        data[fieldOffset] = (byte)(newIndex >> 8);
                        data[fieldOffset + 1] = (byte)newIndex;
                    }

                    // Write the data of this particular glyph to the new "glyf" table
                    glyfTable.Write(data, 0, data.Length);
                    // In the "glyf" table entries must be long-aligned (4-byte); Reference: https://docs.microsoft.com/en-us/typography/opentype/spec/glyf#glyph-headers
                    int remainder = (data.Length % 4);
                    // For example, 13 bytes leave a remainder of 1 and get 3 zero bytes. The next
                    // glyph then starts on a multiple of 4, which keeps every loca value
                    // 4-aligned.
                    int numBytesToPad = remainder == 0 ? 0 : (4 - remainder);
                    for (int j = 0; j < numBytesToPad; j++)
                        glyfTable.WriteByte(0);
                }
            }

            byte[] newGlyfData = glyfTable.ToArray();
            // We also need to finish the "loca" table by setting its last entry.
            // Reference on the semantics of the "loca" table:
            //
            // 'The local table stores the offsets to the locations of the glyphs in the font relative to the beginning
            // of the glyphData table. In order to compute the length of the last glyph element, there is an extra entry
            // after the last valid index.'
            //
            // https://docs.microsoft.com/en-us/typography/opentype/spec/loca
            newLoca.Add((uint)newGlyfData.Length);
            uint[] newLocaData = newLoca.ToArray();
            return new PackedTable(newGlyfData, newLocaData, newOffsets.ToArray());
        }
    }

    /// <summary>
    /// Returns one entry per glyph; the count is one less than the loca offsets because loca
    /// carries a closing entry. The glyf record's second value is used as the table's start in the
    /// font bytes, and second plus third as its end. Loca offsets are relative to that start.
    /// </summary>
    private static GlyphEntry[] ReadGlyphEntries(TrueTypeFont font, BitReader reader)
    {
        LocationTable locaTable = font.GetTables().GetLocaTable();
        int numGlyphPreviews = locaTable.GetOffsets().Count - 1;
        FourCcTag glyfRecord = font.GetTables().GetDirectory().GetGlyfRecord();
        reader.Seek(glyfRecord.GetSecondValue());
        GlyphEntry[] glyphPreviews = new GlyphEntry[numGlyphPreviews];

        // Read metadata for all glyphs
        for (int i = 0; i < numGlyphPreviews; i++)
        {
            int offset = (int)(glyfRecord.GetSecondValue() + locaTable.GetOffsets()[i]);
            // An empty or backwards loca range becomes a space entry, and no bytes are read for
            // it.
            if (locaTable.GetOffsets()[i + 1] <= locaTable.GetOffsets()[i])
            {
                // Space glyphs do not have any outlines
                glyphPreviews[i] = new GlyphEntry(offset);
                continue;
            }

            // Move stream to glyph group
            reader.Seek(offset);
            // A glyph start at or past the end of the glyf table throws InvalidOperationException,
            // naming the glyph count and the glyph index.
            if (offset >= (long)(glyfRecord.GetSecondValue() + glyfRecord.GetThirdValue()))
            {
                throw new InvalidOperationException(String.Format(Strings.GlyphGroupsExceedGlyphTable, numGlyphPreviews, i));
            }
            // Number of contours -> indication of things like composite glyphs
            short numberOfContours = reader.ReadInt16();
            // A negative contour count marks a composite glyph; zero or more marks a simple one.
            GlyphKind kind = numberOfContours >= 0 ? GlyphKind.Simple : GlyphKind.Composite;
            // Bounding boxes
            reader.ReadInt16(); // X min
            reader.ReadInt16(); // Y min
            reader.ReadInt16(); // X max
            reader.ReadInt16(); // Y max
            if (kind == GlyphKind.Simple)
            {
                SkipSimpleGlyph(reader, numberOfContours);
                // The length is measured by parsing to the end of the Y coordinates, so it covers
                // the header and outline but not the padding before the next glyph.
                glyphPreviews[i] = new GlyphEntry(offset, kind, (int)(reader.GetPosition() - offset), null);
            }
            else
            {
                IReadOnlyList<GlyphRange> components = ReadComponents(reader);
                // Component records are parsed only for their index positions. The length comes
                // from the next loca offset instead, so any bytes after the last record are kept.
                uint end = locaTable.GetOffsets()[i + 1];
                // We want all bytes up to and including the last byte of the glyph description
                reader.Seek(glyfRecord.GetSecondValue() + end);
                glyphPreviews[i] = new GlyphEntry(offset, kind, (int)(reader.GetPosition() - offset), components);
            }
        }

        return glyphPreviews;
    }

    // Returns the index of a glyph is the list of glyphs to be subset, or null, if the glyph is not within.
    private static int? FindComponentIndex(GlyphRange componentPart, IReadOnlyList<int> glyphsSortedIndices)
    {
        // A linear scan, so when a glyph id appears more than once the first match wins.
        for (int i = 0; i < glyphsSortedIndices.Count; i++)
        {
            if (glyphsSortedIndices[i] == componentPart.GetGlyphId())
                return i;
        }
        return null;
    }

    /// <summary>
    /// Moves the reader past a simple glyph's outline without keeping any of it. A zero contour
    /// count returns right after the 10-byte header, which is then the glyph's whole length. X
    /// coordinates must be read before Y because they follow each other in the stream.
    /// </summary>
    private static void SkipSimpleGlyph(BitReader reader, int numberOfContours)
    {
        if (numberOfContours == 0)
            return;

        // Only the last end point is used, to get the point count: end points 3 and 9, for
        // example, mean 10 points.
        ushort[] endPoints = new ushort[numberOfContours];
        for (int i = 0; i < numberOfContours; i++)
        {
            endPoints[i] = reader.ReadUInt16();
        }

        // The instruction bytes are read only to move past them.
        ushort instructionLength = reader.ReadUInt16();
        byte[] instructions = new byte[instructionLength];
        for (int i = 0; i < instructionLength; i++)
        {
            instructions[i] = reader.ReadByte();
        }

        int numPoints = endPoints[numberOfContours - 1] + 1;
        GlyphFlags[] flags = new GlyphFlags[numPoints];
        for (int i = 0; i < numPoints; i++)
        {
            GlyphFlags flag = (GlyphFlags)reader.ReadByte();
            flags[i] = flag;

            // If this flag is set, the next byte contains the number of additional
            // times this flag is to be repeated.
            if (HasRepeatFlag(flag, GlyphFlags.Repeat))
            {
                byte repeatCount = reader.ReadByte();
                // A repeated flag fills the following slots, e.g. Repeat with a count of 3 covers
                // four points in total. The bound keeps a larger count from writing past
                // numPoints.
                for (int j = 0; j < repeatCount && i + 1 < numPoints; j++)
                {
                    i++;
                    flags[i] = flag;
                }
            }
        }

        // X-coordinates
        ReadCoordinates(flags, reader, GlyphFlags.XShortVector, GlyphFlags.XIsSameOrPositive);

        // Y-coordinates
        ReadCoordinates(flags, reader, GlyphFlags.YShortVector, GlyphFlags.YIsSameOrPositive);
    }

    /// <summary>
    /// Reads one axis of delta-encoded values and returns the running totals; SkipSimpleGlyph uses
    /// it only to advance the reader. With the short flag set, one unsigned byte is read and
    /// sameOrPositiveFlag gives its sign. Without it, sameOrPositiveFlag means no bytes and an
    /// unchanged value, and its absence means a signed 16-bit delta. For example, +5 (short,
    /// positive), then 3 (short, not positive), then a word of -10 give 5, 2, -8.
    /// </summary>
    private static short[] ReadCoordinates(GlyphFlags[] flags, BitReader reader, GlyphFlags shortFlag, GlyphFlags sameOrPositiveFlag)
    {
        short[] coordinates = new short[flags.Length];
        int vectorLength = 0;

        for (int i = 0; i < flags.Length; i++)
        {
            GlyphFlags thisFlag = flags[i];

            if (HasXShortFlag(thisFlag, shortFlag))
            {
                byte byteValue = reader.ReadByte();

                // byte is unsigned... The sign bit tells if the value should be added or subtracted
                if (HasXShortFlag(thisFlag, sameOrPositiveFlag))
                {
                    vectorLength += byteValue;
                }
                else
                {
                    vectorLength -= byteValue;
                }
            }
            else
            {
                short shortValue = HasXShortFlag(thisFlag, sameOrPositiveFlag) ? (short)0 : reader.ReadInt16();
                vectorLength += shortValue;
            }

            // The running total is kept in an int and cut to short when stored.
            coordinates[i] = (short)vectorLength;
        }

        return coordinates;
    }

    /// <summary>
    /// Walks a composite glyph's component records until one lacks MoreComponents. Each record is a
    /// flags word, a glyph index word, two arguments and an optional transform. Each result pairs
    /// the component's glyph id with the absolute position of its index field, which
    /// WriteCompiledGlyphs later overwrites.
    /// </summary>
    private static IReadOnlyList<GlyphRange> ReadComponents(BitReader reader)
    {
        List<GlyphRange> components = new List<GlyphRange>();
        ComponentFlags flags;
        do
        {
            flags = (ComponentFlags)reader.ReadUInt16();

            // Taken before the index is read, so it points at the index field itself.
            long parameterPos = reader.GetPosition();
            ushort glyphIndex = reader.ReadUInt16();
            components.Add(new GlyphRange(glyphIndex, (uint)parameterPos));

            // Arguments take 4 bytes as words or 2 as bytes. These sizes must match the data
            // exactly, or every later record is read out of place.
            if ((flags & ComponentFlags.ArgumentsAreWords) == ComponentFlags.ArgumentsAreWords)
            {
                // args are words
                reader.ReadInt16();
                // Arguments 2
                reader.ReadInt16();
            }
            else
            {
                // args are bytes
                // Argument 1
                reader.ReadByte();
                // Argument 2
                reader.ReadByte();
            }

            // Only one transform form is read, tested in this order: 2 bytes for one scale, 4 for
            // separate X and Y scales, 8 for a 2x2 matrix, none otherwise.
            if ((flags & ComponentFlags.HasScale) == ComponentFlags.HasScale)
            {
                // single scale value
                // F2Dot14 format
                reader.ReadInt16();
            }
            else if ((flags & ComponentFlags.HasXYScale) == ComponentFlags.HasXYScale)
            {
                // separate X- and Y-scale
                // F2Dot14 format
                reader.ReadInt16();
                reader.ReadInt16();
            }
            else if ((flags & ComponentFlags.HasTwoByTwo) == ComponentFlags.HasTwoByTwo)
            {
                // full 2x2 matrix
                // F2Dot14 format
                reader.ReadInt16();
                // F2Dot14 format
                reader.ReadInt16();
                // F2Dot14 format
                reader.ReadInt16();
                // F2Dot14 format
                reader.ReadInt16();
            }
        }
        while ((flags & ComponentFlags.MoreComponents) == ComponentFlags.MoreComponents);
        return components;
    }

    /// <summary>
    /// True when any bit of flag is set in flags; the two helpers below test the same way.
    /// </summary>
    internal static bool HasRepeatFlag(GlyphFlags flags, GlyphFlags flag)
    {
        return (flags & flag) != 0;
    }

    internal static bool HasXShortFlag(GlyphFlags flags, GlyphFlags flag)
    {
        return (flags & flag) != 0;
    }

    internal static bool HasMoreComponents(ComponentFlags flags, ComponentFlags flag)
    {
        return (flags & flag) != 0;
    }

    /// <summary>
    /// Pairs a component's glyph id with the absolute fontData position of its glyph index field.
    /// </summary>
    private struct GlyphRange
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly uint glyphId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly uint position;

        public GlyphRange(uint glyphId, uint position)
        {
            this.glyphId = glyphId;
            this.position = position;
        }

        public uint GetGlyphId()
        {
            return glyphId;
        }

        public uint GetPosition()
        {
            return position;
        }
    }

    /// <summary>
    /// Holds one source glyph's absolute start, kind, byte length and components. Null components
    /// are replaced by EmptyArray&lt;GlyphRange&gt;.Get().
    /// </summary>
    private sealed class GlyphEntry
    {
        private readonly int startOffset;
        private readonly GlyphKind kind;
        private readonly int length;
        private readonly IReadOnlyList<GlyphRange> components;

        public GlyphEntry(int offset, GlyphKind type, int length, IReadOnlyList<GlyphRange> components = null)
        {
            startOffset = offset;
            kind = type;
            this.length = length;
            this.components = components ?? EmptyArray<GlyphRange>.Get();
        }

        // For space glyph
        public GlyphEntry(int offset)
        {
            startOffset = offset;
            kind = GlyphKind.Space;
            length = 0;
            components = EmptyArray<GlyphRange>.Get();
        }

        // Glyph group offset (Either complete glyph or first part of composite glyph)
        public int GetStartOffset() => startOffset;

        // Regular glyph, composite one or space glyph
        public GlyphKind GetKind() => kind;

        // How many bytes the glyph occupies to the next glyph group
        public int GetLength() => length;

        // Components for composite glyphs
        public IReadOnlyList<GlyphRange> GetComponents() => components;
    }

    // Various glyph types
    private enum GlyphKind
    {
        Space = 0, // These are spaces, which do not have an outline
        Simple = 1, // Regular glyph
        Composite = 2, // Composite glyph
    }
}

/// <summary>
/// Maps a contiguous, inclusive CID range onto consecutive glyph indices starting at
/// glyfIndexStart.
/// </summary>
internal struct IndexMapping
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int cidStart;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int cidEnd;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int glyfIndexStart;

    /// <summary>
    /// Throws ArgumentOutOfRangeException when cidEnd &lt; cidStart; equal ends give a one-CID
    /// range.
    /// </summary>
    public IndexMapping(int cidStart, int cidEnd, int glyfIndexStart)
    {
        if (cidEnd < cidStart)
            throw new ArgumentOutOfRangeException(Strings.CidRangeInvalid, Strings.CidEnd + String.Format(Strings.CidEndSmallerThanCidStart, cidStart, cidEnd, glyfIndexStart));

        this.cidStart = cidStart;
        this.cidEnd = cidEnd;
        this.glyfIndexStart = glyfIndexStart;
    }

    public bool Contains(int cid)
    {
        return cidStart <= cid && cid <= cidEnd;
    }

    /// <summary>
    /// For example, range 10..20 starting at glyph 100 maps CID 13 to 103, while CID 21 returns
    /// false with index 0.
    /// </summary>
    public bool TryMap(int cid, out int index)
    {
        index = default;
        if (Contains(cid))
        {
            index = glyfIndexStart + (cid - cidStart);
            return true;
        }
        else
        {
            return false;
        }
    }

    public override string ToString()
    {
        return String.Format(Strings.RangeToString, glyfIndexStart, cidStart, cidEnd);
    }
}


/// <summary>
/// Immutable holder: the constructor fills every field and each getter returns the stored value.
/// </summary>
internal sealed class ImportSettings : IInfoReader
{
    [DebugHidden]
    private readonly Lazy<IReadOnlyList<byte>> lazyBytes;
    private readonly PdfRectangle glyphInfo;
    private readonly int width;
    private readonly int height;
    private readonly Nullable<ColorSpaceKind> expiry;
    private readonly int offset;
    private readonly bool flag;
    private readonly LicenseState licenseState;
    private readonly bool alternateFlag;
    private readonly IReadOnlyList<decimal> amounts;
    private readonly bool isValid;
    private readonly bool isComplete;
    private readonly PdfDictionary metadata;
    private readonly IReadOnlyList<byte> bytes;
    private readonly ColorSpace colorSpace;

    internal ImportSettings(PdfRectangle glyphInfo, int width, int height, int offset, Nullable<ColorSpaceKind> expiry, bool flag, bool alternateFlag, LicenseState licenseState, bool isValid, IReadOnlyList<decimal> amounts, PdfDictionary linkedFontInfo, IReadOnlyList<byte> fontInUse, Lazy<IReadOnlyList<byte>> lazyBytes, ColorSpace colorSpace)
    {
        this.glyphInfo = glyphInfo;
        this.width = width;
        this.height = height;
        this.offset = offset;
        this.expiry = expiry;
        this.flag = flag;
        this.alternateFlag = alternateFlag;
        this.licenseState = licenseState;
        this.isValid = isValid;
        this.amounts = amounts;
        // linkedFontInfo is the one argument checked for null, which throws ArgumentNullException.
        this.metadata = linkedFontInfo ?? throw new ArgumentNullException(Strings.LinkedFontInfoNull);
        this.bytes = fontInUse;
        this.colorSpace = colorSpace;
        this.lazyBytes = lazyBytes;
    }

    public PdfRectangle GetGlyphInfo()
    {
        return this.glyphInfo;
    }

    public int GetWidth()
    {
        return this.width;
    }

    public int GetHeight()
    {
        return this.height;
    }

    public Nullable<ColorSpaceKind> GetExpiry()
    {
        return this.expiry;
    }

    public int GetOffset()
    {
        return this.offset;
    }

    public bool GetFlag()
    {
        return this.flag;
    }

    public LicenseState GetLicenseState()
    {
        return this.licenseState;
    }

    public bool GetAlternateFlag()
    {
        return this.alternateFlag;
    }

    public IReadOnlyList<decimal> GetAmounts()
    {
        return this.amounts;
    }

    public bool IsValid()
    {
        return this.isValid;
    }

    public bool IsComplete()
    {
        return this.isComplete;
    }

    [NonLocalized]
    public PdfDictionary Metadata => this.metadata;

    public IReadOnlyList<byte> GetBytes()
    {
        return this.bytes;
    }

    public ColorSpace GetColorSpace()
    {
        return this.colorSpace;
    }

    /// <summary>
    /// Returns false with a null output when no Lazy was given. Otherwise it reads Value, so the
    /// first call runs the lazy factory and later calls reuse its result.
    /// </summary>
    public bool TryGetBytes(out IReadOnlyList<byte> fontDataBlob)
    {
        fontDataBlob = null;
        if (this.lazyBytes == null)
        {
            return false;
        }
        fontDataBlob = this.lazyBytes.Value;
        return true;
    }

    public bool TryGetBuffer(out byte[] data)
    {
        return ArrayConverter.TryConvert(this, out data);
    }

    public override string ToString()
    {
        return String.Format(Strings.AutoCadLinetypeInfo_ToString, GetGlyphInfo().GetName(), GetGlyphInfo().GetStyle(), Metadata);
    }
}


/// <summary>
/// Implements IHwndWrapper over a native window handle, answering handle, liveness and coordinate
/// queries through NativeMethods.
/// </summary>
internal sealed class HwndWrapper : devDept.Eyeshot.MultiTouch.IHwndWrapper
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IntPtr handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler handleCreated;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler handleDestroyed;

    public HwndWrapper(IntPtr handle)
    {
        this.handle = handle;
        // These empty handlers keep each invocation list non-empty, so RaiseHandleDestroyed can
        // invoke handleDestroyed without a null check.
        this.HandleCreated += (object sender, EventArgs e) => { };
        this.HandleDestroyed += (object sender, EventArgs e) => { };
    }

    public IntPtr Handle
    {
        get { return handle; }
    }
    public object Source
    {
        get
        {
            return handle;
        }
    }

    public event EventHandler HandleCreated
    {
        // Lock-free subscribe: combine with the last seen list, then install it with
        // CompareExchange only if the field still holds that list. Otherwise retry with the newer
        // list, so concurrent subscribers are not lost. The other three accessors repeat this
        // pattern with Combine or Remove.
        add
        {
            EventHandler createdCopy = handleCreated;
            EventHandler createdOriginal;
            do
            {
                createdOriginal = createdCopy;
                EventHandler createdNew = (EventHandler)Delegate.Combine(createdOriginal, value);
                createdCopy = System.Threading.Interlocked.CompareExchange(ref handleCreated, createdNew, createdOriginal);
            } while ((object)createdCopy != (object)createdOriginal);
        }
        remove
        {
            EventHandler createdCopy = handleCreated;
            EventHandler createdOriginal;
            do
            {
                createdOriginal = createdCopy;
                EventHandler createdNew = (EventHandler)Delegate.Remove(createdOriginal, value);
                createdCopy = System.Threading.Interlocked.CompareExchange(ref handleCreated, createdNew, createdOriginal);
            } while ((object)createdCopy != (object)createdOriginal);
        }
    }
    public event EventHandler HandleDestroyed
    {
        add
        {
            EventHandler destroyedCopy = handleDestroyed;
            EventHandler destroyedOriginal;
            do
            {
                destroyedOriginal = destroyedCopy;
                EventHandler destroyedNew = (EventHandler)Delegate.Combine(destroyedOriginal, value);
                destroyedCopy = System.Threading.Interlocked.CompareExchange(ref handleDestroyed, destroyedNew, destroyedOriginal);
            } while ((object)destroyedCopy != (object)destroyedOriginal);
        }
        remove
        {
            EventHandler createdCopy = handleDestroyed;
            EventHandler createdOriginal;
            do
            {
                createdOriginal = createdCopy;
                EventHandler createdNew = (EventHandler)Delegate.Remove(createdOriginal, value);
                createdCopy = System.Threading.Interlocked.CompareExchange(ref handleDestroyed, createdNew, createdOriginal);
            } while ((object)createdCopy != (object)createdOriginal);
        }
    }
    public bool IsHandleCreated
    {
        // Reports whether the handle still names an existing window.
        get { return NativeMethods.IsWindow(handle); }
    }
    public System.Drawing.Point PointToClient(System.Drawing.Point point)
    {
        var inp = new devDept.Eyeshot.MultiTouch.Interop.POINT
        {
            x = point.X,
            y = point.Y
        };
        // Converts the screen coordinates to the window's client coordinates in place.
        NativeMethods.ScreenToClient(handle, ref inp);
        return new System.Drawing.Point(inp.x, inp.y);
    }

    /// <summary>
    /// Runs handleDestroyed's handlers on the calling thread.
    /// </summary>
    internal void RaiseHandleDestroyed()
    {
        handleDestroyed(this, EventArgs.Empty);
    }
}


/// <summary>
/// A text element stored as one TextLabel per line, saved and loaded as comma-separated fields.
/// </summary>
internal sealed class PointDataSet : DgnEntity
{
    public List<TextLabel> Points;
    public PointDataSet(string text, double x, double y, double[,] orientation, bool outline, string font, System.Drawing.Color color) : base(orientation, outline, font, color)
    {
        // in Eyeshot string supports multiple lines separated by system new line token, a Text needs multiple Text entities
        string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        // Each line becomes a label at the same x and y. An empty text yields one empty label,
        // because Split with None keeps empty strings.
        Points = new List<TextLabel>();
        foreach (String line in lines)
        {
            Points.Add(new TextLabel(line, x, y));
        }
        typeCode = 212;
        typeName = Strings.TextCode;
    }


    public PointDataSet(int red, int green, int blue, int linestyleId, bool visible, bool inBlockDefinition, int layerId) : base(red, green, blue, linestyleId, visible, inBlockDefinition, layerId)
    {
    }

    public override void SaveContent(Dictionary<string, int> levels)
    {
        base.SaveContent(levels);

        // Writes the label count, then twelve fields per label in the order LoadContent reads
        // them. The last label's text ends with ';' and every other field with ','.
        int m = Points.Count;
        AppendInt(m, ',');

        for (int i = 0; i < m; i++)
        {
            TextLabel t = Points[i];

            // The text length is written as its own field before the numeric fields.
            AppendInt(t.Text.Length, ',');
            AppendDouble(t.Width, ',');
            AppendDouble(t.Height, ',');
            AppendInt(t.Scale, ',');
            AppendDouble(t.Rotation, ',');
            AppendDouble(t.Offset, ',');
            AppendInt(t.Justification, ',');
            AppendInt(t.Style, ',');
            AppendDouble(t.Anchor.X, ',');
            AppendDouble(t.Anchor.Y, ',');
            AppendDouble(t.Anchor.Z, ',');

            if (i == m - 1)
            { AppendText(t.Text, ';'); }//separator
            else { AppendText(t.Text, ','); }
        }
    }

    /// <summary>
    /// Field 1 holds the count, and label i occupies fields 2 + 12i through 13 + 12i; label 1, for
    /// example, reads fields 14 to 25. Empty scale, rotation, offset, justification and style
    /// fields become 0.
    /// </summary>
    public override void LoadContent(string dgnText, List<ElementBase2> sheetsHeaders)
    {
        string[] data = ElementBase2.SplitFields(dgnText);

        int m = SerialHelper.ParseLeadingInt(data[1]);
        Points = new List<TextLabel>(m);

        // Any exception ends loading: labels parsed before it stay in Points and the rest are
        // dropped.
        try
        {
            for (int i = 0; i < m; i++)
            {
                TextLabel t;

                t.Length = SerialHelper.ParseLeadingInt(data[2 + (i * 12)]);

                t.Width = Utility.DoubleParse(data[3 + (i * 12)]);
                t.Height = Utility.DoubleParse(data[4 + (i * 12)]);

                String u = data[5 + (i * 12)];
                t.Scale = string.IsNullOrEmpty(u) ? (int)0 : SerialHelper.ParseLeadingInt(u);

                String v = data[6 + (i * 12)];
                t.Rotation = string.IsNullOrEmpty(v) ? 0 : Utility.DoubleParse(v);

                String w = data[7 + (i * 12)];
                t.Offset = string.IsNullOrEmpty(w) ? 0 : Utility.DoubleParse(w);

                String x = data[8 + (i * 12)];
                t.Justification = string.IsNullOrEmpty(x) ? 0 : SerialHelper.ParseLeadingInt(x);

                String y = data[9 + (i * 12)];
                t.Style = string.IsNullOrEmpty(y) ? 0 : SerialHelper.ParseLeadingInt(y);

                t.Anchor = new Point3D(Utility.DoubleParse(data[10 + (i * 12)]), Utility.DoubleParse(data[11 + (i * 12)]), Utility.DoubleParse(data[12 + (i * 12)]));

                t.Text = data[13 + (i * 12)];

                Points.Add(t);
            }
        }
        catch (Exception)
        {
        }
    }

    public override void WriteHeader(TextWriter sw, ref int numBytes)
    {
        // The count stays 0 without an owner. Otherwise it comes from characters[1] when
        // hasStrokeFontsComplete is set, else from characters[0].
        int numFonts = 0;

        if (owner != null)
        {
            if (hasStrokeFontsComplete)
            {
                numFonts = characters[1].GetCount();
            }
            else
            {
                numFonts = characters[0].GetCount();
            }
        }

        CalcEntity(sw, parameters, 0, 0, 0, numFonts, 0, numBytes, 0, 0);
        numBytes = numBytes + 2;
    }
}
