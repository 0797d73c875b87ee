/*
 * Reads and writes a font lookup record whose layout depends on the file format version in the
 * context. ReadMessage fills font.LookupData in a fixed field order; the sequence field, the
 * kerning list and the checksum appear only in certain version ranges. ValidateMessage encodes the
 * same LookupData fields in the same order through BlockEncoder, with the same gates for the
 * sequence and kerning fields. WriteMessage emits named header fields for versions up to
 * Release2007, bracketing each list and each list entry with paired Emitter calls. Field names and
 * type tags come from StringResources ids.
 */
using devDept;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;

internal sealed class RecordSerializer2
{
    public static void ReadChar(WriteContext context, ref char value, int position)
    {
        object Value = null;
        ServiceResolver.ReadTypedField(context, ref Value, StringResources.GetString(922894083), position);
        // Unboxing to char throws InvalidCastException if the returned object is not exactly a
        // char, and NullReferenceException if it is null.
        value = (char)Value;
    }

    public static void ReadUInt(WriteContext context, ref uint value, int position)
    {
        object Value = null;
        ServiceResolver.ReadTypedField(context, ref Value, StringResources.GetString(922894101), position);
        // Same unboxing rule as ReadChar, here requiring an exact uint.
        value = (uint)Value;
    }

    public static object[] ToObjectArray(char[] characters)
    {
        // Boxes each char into a new array of the same length; an empty input gives an empty
        // array.
        object[] objArray = new object[characters.Length];
        for (int index = 0; index < characters.Length; ++index)
            objArray[index] = (object)characters[index];
        return objArray;
    }

    public static void ReadMessage(
      WriteContext context,
      RecordState state,
      FontFile font,
      FontFile.Header header)
    {
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
            ServiceResolver.ReadUInt32Checked(context, ref font.LookupData.Sequence, StringResources.GetString(922893828), 0);
        ServiceResolver.ReadUIntValue(context, ref font.LookupData.Timestamp, 0);
        // The identifier is always reallocated and read as exactly 11 filtered characters.
        font.LookupData.Identifier = new char[11];
        ServiceResolver.ReadCharArrayFiltered(context, state, ref font.LookupData.Identifier, StringResources.GetString(922893403), 11, 0);
        ServiceResolver.ReadCharValue(context, ref font.LookupData.FirstMarker, 0);
        ServiceResolver.ReadCharValue(context, ref font.LookupData.SecondMarker, 0);
        ServiceResolver.ReadUShortField(context, ref font.LookupData.TableOffset, 0);
        ServiceResolver.ReadShortValue(context, ref font.LookupData.Adjustment, 0);
        ServiceResolver.ReadUShortField(context, ref font.LookupData.KerningCount, 0);
        if (ServiceResolver.IsAtMost(FormatVersion.Release2000, context))
        {
            font.LookupData.KerningEntries = new List<FontFile.KerningEntry>(6);
            // The loop count comes from header.KerningCount, not from the value just read into
            // LookupData. Capacity 6 is only an initial size; the list still grows as entries are
            // added.
            for (int index = 0; index < header.KerningCount; ++index)
            {
                FontFile.KerningEntry entry = new FontFile.KerningEntry();
                RecordSerializer2.ReadChar(context, ref entry.Key, 0);
                RecordSerializer2.ReadUInt(context, ref entry.LowValue, 0);
                RecordSerializer2.ReadUInt(context, ref entry.HighValue, 0);
                font.LookupData.KerningEntries.Add(entry);
            }
        }
        ServiceResolver.ReadUShortField(context, ref font.LookupData.LigatureCount, 0);
        // When the header count is zero, Ligatures is left as it was.
        if (header.LigatureCount > 0)
        {
            font.LookupData.Ligatures = new List<FontFile.LigatureEntry>((int)header.LigatureCount);
            for (int index = 0; index < header.LigatureCount; ++index)
            {
                FontFile.LigatureEntry ligature = new FontFile.LigatureEntry();
                RecordSerializer2.ReadChar(context, ref ligature.FirstGlyph, 0);
                RecordSerializer2.ReadChar(context, ref ligature.SecondGlyph, 0);
                // The FirstGlyph character value is used as the number of left codes; a value of 3
                // reads three codes.
                ligature.LeftCodes = new char[(int)ligature.FirstGlyph];
                ServiceResolver.qsa(context, ref ligature.LeftCodes, StringResources.GetString(922894083), (int)ligature.FirstGlyph);
                font.LookupData.Ligatures.Add(ligature);
            }
        }
        ServiceResolver.ReadShortValue(context, ref header.Reserved, 0);
        // Versions outside Release14–Release2000 stop after Reserved. Inside that range, the
        // checksum is the last field.
        if (!ServiceResolver.IsBetween(FormatVersion.Release14, FormatVersion.Release2000, context))
            return;
        ServiceResolver.ReadUInt64Checked(context, ref header.Checksum, 0);
    }

    public static int WriteMessage(
      WriteContext context,
      FontFile font,
      FontFile.Header header)
    {
        // Later versions return 0 without writing anything; the other path also returns 0.
        if (!ServiceResolver.IsAtMost(FormatVersion.Release2007, context))
            return 0;
        Emitter.mof(StringResources.GetString(922893222), header.Sequence, context, 0);
        Emitter.moh(StringResources.GetString(922944806), header.Timestamp, context, 0);
        Emitter.mql(StringResources.GetString(922893403), context, header.Identifier, 11, 0);
        Emitter.moe(StringResources.GetString(922948368), header.FirstMarker, context, 0);
        Emitter.moe(StringResources.GetString(922948353), header.SecondMarker, context, 0);
        Emitter.mog(StringResources.GetString(922891754), header.TableOffset, context, 0);
        Emitter.moc(StringResources.GetString(922948289), header.Adjustment, context, 0);
        Emitter.mog(StringResources.GetString(922944792), header.KerningCount, context, 0);
        // KerningEntries is dereferenced without a null check, while Ligatures below is checked
        // for null and for emptiness.
        if (header.KerningEntries.Count > 0)
        {
            Emitter.mon(StringResources.GetString(922948274), header.KerningEntries, context);
            for (int index = 0; index < header.KerningEntries.Count; ++index)
            {
                FontFile.KerningEntry entry = header.KerningEntries[index];
                Emitter.moq(context);
                Emitter.mro(StringResources.GetString(922944730), entry.Key, context, 0);
                Emitter.mrf(StringResources.GetString(922944806), entry.LowValue, context, 0);
                Emitter.mrf(StringResources.GetString(922893222), entry.HighValue, context, 0);
                Emitter.mor(context);
            }
            Emitter.mop(StringResources.GetString(922948274), context);
        }
        if (header.Ligatures != null && header.Ligatures.Count > 0)
        {
            Emitter.mon(StringResources.GetString(922944820), header.Ligatures, context);
            for (int index = 0; index < header.Ligatures.Count; ++index)
            {
                FontFile.LigatureEntry ligature = header.Ligatures[index];
                Emitter.moq(context);
                // Writes SecondGlyph under the key name, then LeftCodes with FirstGlyph as the
                // count. FirstGlyph itself is not written as a separate field.
                Emitter.mro(StringResources.GetString(922944730), ligature.SecondGlyph, context, 0);
                object[] codes = RecordSerializer2.ToObjectArray(ligature.LeftCodes);
                Emitter.mpl(context, codes, StringResources.GetString(922944707), ligature.FirstGlyph, 0);
                Emitter.mor(context);
            }
            Emitter.mop(StringResources.GetString(922944820), context);
        }
        if (CodeTables.IsWithinRange(FormatVersion.Release14, FormatVersion.Release2000, context))
            Emitter.mqs(StringResources.GetString(922944755), header.Checksum, context, 0);
        return 0;
    }

    public static int ValidateMessage(
      WriteContext context,
      WriteContext target,
      FontFile font,
      FontFile.Header header,
      RecordState state)
    {
        // Writes into context in the order ReadMessage reads, and returns 0.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2000, context))
            BlockEncoder.WriteUInt32(context, font.LookupData.Sequence, StringResources.GetString(922893828), 0);
        BlockEncoder.WriteUInt32Alt(context, font.LookupData.Timestamp, StringResources.GetString(922894101), 0);
        // The identifier is written with its own length, which is 11 after ReadMessage.
        BlockEncoder.WriteCharBuffer(context, font.LookupData.Identifier, font.LookupData.Identifier.Length, 0);
        BlockEncoder.WriteChar(context, font.LookupData.FirstMarker, StringResources.GetString(922894083), 0);
        BlockEncoder.WriteChar(context, font.LookupData.SecondMarker, StringResources.GetString(922894083), 0);
        BlockEncoder.WriteUInt16Alt(context, font.LookupData.TableOffset, StringResources.GetString(922894110), 0);
        BlockEncoder.WriteInt16(context, font.LookupData.Adjustment, StringResources.GetString(922893993), 0);
        BlockEncoder.WriteUInt16Alt(context, font.LookupData.KerningCount, StringResources.GetString(922894110), 0);
        if (CodeTables.IsAtOrBelow(FormatVersion.Release2000, context))
        {
            // For versions up to Release2000, KerningEntries must be non-null.
            for (int index = 0; index < font.LookupData.KerningEntries.Count; ++index)
            {
                FontFile.KerningEntry entry = font.LookupData.KerningEntries[index];
                BlockEncoder.WriteCharValue(context, entry.Key, StringResources.GetString(922894083), 0);
                BlockEncoder.WriteUInt32Alt(context, entry.LowValue, StringResources.GetString(922894083), 0);
                BlockEncoder.WriteUInt32Alt(context, entry.HighValue, StringResources.GetString(922894083), 0);
            }
        }
        BlockEncoder.WriteUInt16Alt(context, font.LookupData.LigatureCount, StringResources.GetString(922894110), 0);
        if (font.LookupData.LigatureCount > 0)
        {
            // The loop runs to LigatureCount, so Ligatures must hold at least that many entries.
            for (int index = 0; index < font.LookupData.LigatureCount; ++index)
            {
                FontFile.LigatureEntry ligature = font.LookupData.Ligatures[index];
                BlockEncoder.WriteCharValue(context, ligature.FirstGlyph, StringResources.GetString(922894083), 0);
                BlockEncoder.WriteCharValue(context, ligature.SecondGlyph, StringResources.GetString(922894083), 0);
                // The left codes are boxed inline, as ToObjectArray does, and written with
                // FirstGlyph as the count.
                BlockEncoder.WriteObjectArrayForward(context, System.Array.ConvertAll<char, object>(ligature.LeftCodes, (Converter<char, object>) (x => (object) x)), StringResources.GetString(922894083), ligature.FirstGlyph, 0);
            }
        }
        return 0;
    }
}
