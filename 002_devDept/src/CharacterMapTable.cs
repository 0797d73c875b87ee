/*
 * Holds a language id and an ordered list of subtables, looks up glyph indexes across them, and
 * serialises itself with an offset table that is patched after the bodies are written. TryGetGlyph
 * and Load both walk the subtables in list order, so that order decides lookup priority and file
 * layout.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class CharacterMapTable : IKeyedItem, IStreamLoader
{
    private readonly FourCcTag mTag;
    private readonly UInt16 mLanguageId;
    private readonly IReadOnlyList<IScaleHost> mSubtables;
    public CharacterMapTable(UInt16 languageId, FourCcTag tag, IReadOnlyList<IScaleHost> subtables)
    {
        this.mSubtables = subtables;
        this.mLanguageId = languageId;
        this.mTag = tag;
    }

    public String GetDisplayName()
    {
        return "TOC";
    }

    public FourCcTag GetTag() => this.mTag;

    public UInt16 GetLanguageId()
    {
        return this.mLanguageId;
    }

    public IReadOnlyList<IScaleHost> GetSubtables()
    {
        return this.mSubtables;
    }

    /// <summary>
    /// Returns the first nonzero index any subtable gives for the code, in list order; zero counts
    /// as not found. An empty list fails at once with result 0.
    /// </summary>
    public Boolean TryGetGlyph(Int32 code, out Int32 result)
    {
        result = 0;
        if (this.GetSubtables().Count == 0)
        {
            return false;
        }
        IScaleHost symbolSubtable = null;
        foreach (IScaleHost entry1 in this.GetSubtables())
        {
            result = entry1.GetIndex(code);
            if (result != 0)
            {
                return true;
            }
            // Remembers the last subtable with flags 0 and Windows format, used only by the
            // fallback below.
            if (entry1.GetFlags() == 0 && entry1.GetFormat() == FormatKind.Windows)
            {
                symbolSubtable = entry1;
            }
        }
        // For codes 0 to 255 the fallback retries at three shifted values 256 apart: code 65 tries
        // 61505, then 61761, then 62017.
        if (symbolSubtable != null && code >= 0 && code <= 255)
        {
            result = symbolSubtable.GetIndex(code + 61440);
            if (result != 0)
            {
                return true;
            }
            result = symbolSubtable.GetIndex(code + 61696);
            if (result != 0)
            {
                return true;
            }
            result = symbolSubtable.GetIndex(code + 61952);
            if (result != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes rather than reads: the language id, the subtable count, then for each subtable its
    /// format, flags and a zero placeholder whose position is kept in array. The stream must be
    /// seekable.
    /// </summary>
    public void Load(Stream stream)
    {
        Int32 index;
        Int32 index2;
        Int32 i;
        Int64[] array;
        IScaleHost entry;
        Int64[] array1;
        Stream streamL = stream;
        Int64 position = streamL.Position;
        BinaryWriterHelper.WriteUInt16(streamL, this.GetLanguageId());
        BinaryWriterHelper.WriteUInt16(streamL, (UInt16)this.GetSubtables().Count);
        array = new Int64[GetSubtables().Count];
        for (index2 = 0; index2 < this.GetSubtables().Count; index2++)
        {
            entry = this.GetSubtables()[index2];
            BinaryWriterHelper.WriteUInt16(streamL, (UInt16)entry.GetFormat());
            BinaryWriterHelper.WriteUInt16(streamL, entry.GetFlags());
            array[index2] = streamL.Position;
            BinaryWriterHelper.WriteUInt32(streamL, 0u);
        }
        array1 = new Int64[GetSubtables().Count];
        for (i = 0; i < this.GetSubtables().Count; i++)
        {
            entry = this.GetSubtables()[i];
            if (!(entry is IStreamLoader diskElement))
            {
                throw new InvalidOperationException("Element of type " + entry.GetType().Name + " can't by converted to a disk element.");
            }
            // Offsets are relative to the position where this table began, so the first body's
            // offset equals the size of the header and records. A subtable that is not an
            // IStreamLoader throws here, after the earlier bytes have already been written.
            array1[i] = streamL.Position - position;
            diskElement.Load(streamL);
        }
        Int64 position2 = streamL.Position;
        // Goes back to overwrite each placeholder with its offset, then returns to the end so the
        // caller continues after the last body.
        for (index = 0; index < array.Length; index++)
        {
            Int64 num2 = array1[index];
            streamL.Seek(array[index], SeekOrigin.Begin);
            BinaryWriterHelper.WriteUInt32(streamL, (UInt32)num2);
        }
        streamL.Seek(position2, SeekOrigin.Begin);
    }
}
