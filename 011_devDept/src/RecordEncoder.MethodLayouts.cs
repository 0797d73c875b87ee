/*
 * Serializes several kinds of record taken from an ObjectRecord, one static method per kind. Every
 * method has the same signature and returns the int that Emitter gives back. Each one opens a
 * scope with BeginObject or BeginEntity. It then takes one block from b.Entries: the Value table
 * for object records, or the Key slots for entities. It writes that block's fields in a fixed
 * order and closes with the matching End call. FeatureFlags, FlagSwitches and ServiceResolver
 * version checks decide which fields appear. Field names come from StringResources by numeric id,
 * and compact mode drops every color field.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;

internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Emits the chunk table held at b.Entries.Value.Table.Table: its capacity, its table data, an
    /// optional priority, then its chunks and each chunk's buffer. When FeatureFlags.ReadsChunks is
    /// set, it first fills f.Chunks from the record. It then sets f.Limit to the number of chunks
    /// read, and that number bounds both chunk writes further down.
    /// </summary>
    public static int WriteMethodHeader(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e)
    {
        ChunkTable f;
        int g, h;
        WriteContext i;
        // j is handed to WriteTable as its last argument while it is still 0, and is only replaced
        // by EndObject's result on return.
        int j = 0;
        i = new WriteContext();
        WriteContext k = c;
        Emitter.BeginObject(c, b, a, e, i, k);
        f = b.Entries.Value.Table.Table;
        if (FeatureFlags.IsCompact())
        {
            Emitter.WriteSubclass(StringResources.GetString(922914850), c);
            ServiceResolver.IsAtLeast(FormatVersion.Release2000, c);
        }
        // In reading mode the capacity is read first and then used to resolve f.Stats. The
        // capacity held before the read is kept in m, and the stream position in l, so that a
        // change can be detected and the read repeated.
        if (FeatureFlags.IsReading)
        {
            long l = PrimitiveReader.GetPosition(c);
            uint m = f.Capacity;
            ServiceResolver.ReadUIntValue(c, ref f.Capacity, 0);
            ServiceResolver.ResolveObjectReference(c, f, ref f.Stats, f.Capacity);
            // If the capacity just read differs from the one held before, the stream is rewound to
            // l and both steps run again, so the second resolve uses the capacity now stored.
            // Example: Capacity is 0 beforehand and 8 is read, so the position is reset, 8 is read
            // again and Stats is resolved with 8.
            if (m != f.Capacity)
            {
                PrimitiveReader.SetPosition(c, l);
                ServiceResolver.ReadUIntValue(c, ref f.Capacity, 0);
                ServiceResolver.ResolveObjectReference(c, f, ref f.Stats, f.Capacity);
            }
        }
        else
        {
            // In writing mode the capacity goes out first, then the table itself with that same
            // capacity, cast to int, as its count.
            Emitter.WriteInt(StringResources.GetString(922914832), f.Capacity, c, 0);
            Emitter.WriteTable(f, (int)f.Capacity, c, j);
        }
        // The priority is written only when OptionOne is off and the context is at least
        // Release2000.
        if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release2000, c))
        {
            Emitter.WriteShort(StringResources.GetString(922938535), f.Priority, c, 280);
        }
        g = 0;
        if (FeatureFlags.ReadsChunks)
        {
            g = 0;
            // Chunks are read one at a time while the position of i stays below b.Offset. The
            // array grows by one slot before each read, so ReadRecordElement fills the new last
            // slot by ref.
            while (PrimitiveReader.GetPosition(i) < b.Offset)
            {
                if (g != 0)
                {
                    Array.Resize(ref f.Chunks, g + 1);
                }
                else
                {
                    f.Chunks = new Frame2[1];
                }
                ServiceResolver.ReadRecordElement(ServiceResolver.DefaultKind, b, i, d, ref f.Chunks[g], g, 0);
                // A null element ends the loop without being counted, so the array can end with
                // one null slot beyond Limit. Example: two reads succeed and the third yields
                // null; g is then 2, Chunks has length 3, and Limit becomes 2.
                if (f.Chunks[g] == null)
                {
                    if (g != 0)
                    {
                        break;
                    }
                    break;
                }
                g++;
            }
            // Limit is assigned only in this branch. Otherwise the value already in the table is
            // the count used below.
            f.Limit = (uint)g;
        }
        if (!FlagSwitches.EnableSecondFlags)
        {
            // The chunk list is written unless EnableSecondFlags is set, with Limit as its count.
            Emitter.WriteChunks(f.Chunks, StringResources.GetString(922914815), c, (int)f.Limit, 4, 0);
        }
        // Buffers follow for indexes 0 through Limit-1. The null check covers only the array, so
        // every slot below Limit must hold a chunk.
        if (!FlagSwitches.OptionOne && f.Chunks != null)
        {
            for (h = 0; h < (int)f.Limit; h++)
            {
                Emitter.WriteBuffer(f.Chunks[h].Buffer, c, 340);
            }
        }
        // EndObject's result is stored in j and returned as the method's only result.
        return j = Emitter.EndObject();
    }


    /// <summary>
    /// Writes the style block from b.Entries.Value.Table.Style as two subclass sections. The first
    /// is a common header with code, title and kind, plus summary and size from Version2018 on. The
    /// second holds the block's own fields in a fixed order. Only the color fields depend on
    /// compact mode; every other field is always written.
    /// </summary>
    public static int WriteRecordLayout(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e)
    {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        Emitter.BeginObject(c, b, a, e, f, g);
        StyleBlock h = b.Entries.Value.Table.Style;
        Emitter.WriteSubclass(StringResources.GetString(922914795), c);
        Emitter.WriteShort(StringResources.GetString(922914767), h.Code, c, 70);
        Emitter.WriteText(StringResources.GetString(922914742), h.Title, c, 3);
        Emitter.WriteBool(StringResources.GetString(922914731), h.Kind, c, 290);
        // Summary and size exist only from Version2018 on. For older contexts the header goes
        // straight on to the second subclass.
        if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, c))
        {
            Emitter.WriteText(StringResources.GetString(922914699), h.Summary, c, 300);
            Emitter.WriteInt(StringResources.GetString(922914680), h.Size, c, 90);
        }
        Emitter.WriteSubclass(StringResources.GetString(922914658), c);
        Emitter.WriteShort(StringResources.GetString(922891860), h.Level, c, 70);
        Emitter.WriteInt(StringResources.GetString(922892940), (int)h.Weight, c, 90);
        Emitter.WriteHandle(c, h.Origin, StringResources.GetString(922914631), 5, 340);
        // This and the later color fields are left out in compact mode. The doubles and handles
        // around them are written in either mode, so their relative order never changes.
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914608), h.Bounds, 62);
        }
        Emitter.WriteDouble(c, StringResources.GetString(922914585), h.Scale, 40);
        Emitter.WriteHandle(c, h.FirstReference, StringResources.GetString(922914561), 5, 340);
        Emitter.WriteHandle(c, h.SecondReference, StringResources.GetString(922914536), 5, 340);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914513), h.Margins, 62);
        }
        Emitter.WriteDouble(c, StringResources.GetString(922914488), h.Shift, 40);
        Emitter.WriteText(StringResources.GetString(922914464), h.Caption, c, 300);
        Emitter.WriteDouble(c, StringResources.GetString(922914428), h.Height, 40);
        Emitter.WriteHandle(c, h.TextStyle, StringResources.GetString(922914392), 5, 340);
        Emitter.WriteSignedInt(StringResources.GetString(922914374), (int)h.Placement, c, 90);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914355), h.TextColor, 62);
        }
        Emitter.WriteHandle(c, h.BlockReference, StringResources.GetString(922914332), 5, 340);
        Emitter.WriteSignedInt(StringResources.GetString(922914315), (int)h.BlockMode, c, 90);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914297), h.BlockColor, 62);
        }
        Emitter.WriteDouble(c, StringResources.GetString(922914275), h.BlockScale, 40);
        Emitter.WriteDouble(c, StringResources.GetString(922914252), h.Rotation, 40);
        Emitter.WriteHandle(c, h.Tertiary, StringResources.GetString(922914230), 5, 340);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914203), h.Border, 62);
        }
        Emitter.WriteDouble(c, StringResources.GetString(922914176), h.Bias, 40);
        Emitter.WriteInt(StringResources.GetString(922914148), (int)h.Extent, c, 90);
        Emitter.WriteDouble(c, StringResources.GetString(922914121), h.Gain, 40);
        Emitter.WriteInt(StringResources.GetString(922914098), (int)h.Capacity, c, 90);
        Emitter.WriteText(StringResources.GetString(922914072), h.Note, c, 300);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914048), h.FillColor, 62);
            Emitter.WriteColor(c, StringResources.GetString(922914030), h.OutlineColor, 62);
        }
        Emitter.WriteText(StringResources.GetString(922914009), h.Description, c, 300);
        Emitter.WriteDouble(c, StringResources.GetString(922913989), h.Gap, 40);
        Emitter.WriteInt(StringResources.GetString(922913971), h.Justification, c, 90);
        Emitter.WriteBool(StringResources.GetString(922913946), h.IsAnnotative, c, 290);
        Emitter.WriteBool(StringResources.GetString(922913929), h.IsLocked, c, 290);
        Emitter.WriteInt(StringResources.GetString(922913912), h.Direction, c, 0);
        Emitter.WriteDouble(c, StringResources.GetString(922913886), h.Ratio, 0);
        Emitter.WriteInt(StringResources.GetString(922913862), h.Attachment, c, 0);
        Emitter.WriteDouble(c, StringResources.GetString(922913841), h.BreakSize, 0);
        // ValueCount is written as a field of its own and is also the count handed to
        // WriteDoubleList below.
        Emitter.WriteInt(StringResources.GetString(922913816), h.ValueCount, c, 0);
        object[] i = null;
        if (h.Values != null)
        {
            // WriteDoubleList takes objects, so each double is boxed into an object array. A null
            // Values stays null and is passed on as is, with ValueCount still given as the count.
            i = Array.ConvertAll<double, object>(h.Values, value => value);
        }
        Emitter.WriteDoubleList(c, i, StringResources.GetString(922913793), (int)h.ValueCount, 40);
        return Emitter.EndObject();
    }


    /// <summary>
    /// Writes the profile block from Section53. The common header is the same as in
    /// WriteRecordLayout, reusing its name ids, but it is followed by a different subclass marker
    /// and a shorter field list. The handle writes here pass 340 and 0 as their last two arguments,
    /// where WriteRecordLayout passes 5 and 340. Primary passes 0 for both, so shared lines cannot
    /// simply be copied between the two methods.
    /// </summary>
    public static int WriteInterfaceLayout(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e)
    {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        Emitter.BeginObject(c, b, a, e, f, g);
        ProfileBlock h = b.Entries.Value.Table.Section53;
        Emitter.WriteSubclass(StringResources.GetString(922914795), c);
        Emitter.WriteShort(StringResources.GetString(922914767), h.Code, c, 70);
        Emitter.WriteText(StringResources.GetString(922914742), h.Title, c, 3);
        Emitter.WriteBool(StringResources.GetString(922914731), h.Kind, c, 290);
        if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, c))
        {
            Emitter.WriteText(StringResources.GetString(922914699), h.Summary, c, 300);
            Emitter.WriteInt(StringResources.GetString(922914680), h.Size, c, 90);
        }
        Emitter.WriteSubclass(StringResources.GetString(922913774), c);
        Emitter.WriteShort(StringResources.GetString(922891860), h.Level, c, 70);
        Emitter.WriteInt(StringResources.GetString(922892940), h.Weight, c, 90);
        Emitter.WriteHandle(c, h.Origin, StringResources.GetString(922914631), 340, 0);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914608), h.Bounds, 62);
        }
        Emitter.WriteDouble(c, StringResources.GetString(922914585), h.Scale, 40);
        Emitter.WriteText(StringResources.GetString(922914464), h.Caption, c, 300);
        Emitter.WriteDouble(c, StringResources.GetString(922913886), h.Ratio, 40);
        Emitter.WriteByte(StringResources.GetString(922913748), h.Alignment, c, 280);
        Emitter.WriteHandle(c, h.Primary, StringResources.GetString(922913721), 0, 0);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914513), h.Margins, 62);
        }
        // Shift passes 0 as its last argument here, while WriteRecordLayout passes 40 for the same
        // field.
        Emitter.WriteDouble(c, StringResources.GetString(922914488), h.Shift, 0);
        Emitter.WriteHandle(c, h.Secondary, StringResources.GetString(922913702), 340, 0);
        Emitter.WriteInt(StringResources.GetString(922913681), (int)h.Thickness, c, 90);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922913659), h.Padding, 62);
        }
        Emitter.WriteHandle(c, h.Tertiary, StringResources.GetString(922914230), 340, 0);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922914203), h.Border, 62);
        }
        Emitter.WriteDouble(c, StringResources.GetString(922914176), h.Bias, 40);
        Emitter.WriteInt(StringResources.GetString(922914148), h.Extent, c, 90);
        Emitter.WriteDouble(c, StringResources.GetString(922914121), h.Gain, 40);
        Emitter.WriteInt(StringResources.GetString(922914098), h.Capacity, c, 90);
        Emitter.WriteText(StringResources.GetString(922914072), h.Note, c, 300);
        Emitter.WriteHandle(c, h.Source, StringResources.GetString(922913633), 340, 0);
        Emitter.WriteInt(StringResources.GetString(922913610), h.Density, c, 90);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922913586), h.Spacing, 62);
        }
        Emitter.WriteHandle(c, h.Anchor, StringResources.GetString(922913558), 340, 0);
        Emitter.WriteInt(StringResources.GetString(922913535), h.Limit, c, 90);
        if (!FeatureFlags.IsCompact())
        {
            Emitter.WriteColor(c, StringResources.GetString(922913511), h.Inset, 62);
        }
        // Mark is the last field, a single byte, written just before the object is closed.
        Emitter.WriteByte(StringResources.GetString(922913488), h.Mark, c, 280);
        return Emitter.EndObject();
    }


    /// <summary>
    /// Writes the child list of Section49: the count, then a named group with one item per child.
    /// Each item holds the child's handle reference, its start and end index, and its title. The
    /// loop runs to ChildCount, so Children needs at least that many entries; a count of zero
    /// yields an empty group. The group is opened and closed with the same name id.
    /// </summary>
    public static int WriteFieldList(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e)
    {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        Emitter.BeginObject(c, b, a, e, f, g);
        SceneNode2 h = b.Entries.Value.Table.Section49;
        Emitter.WriteSubclass(StringResources.GetString(922913471), c);
        Emitter.WriteInt(StringResources.GetString(922913448), h.ChildCount, c, 90);
        Emitter.BeginGroup(StringResources.GetString(923223394), (object)h.ChildCount, c);
        for (int i = 0; i < h.ChildCount; i++)
        {
            Emitter.BeginGroupItem(c);
            WriteReference(h.Children[i].Handle, c, StringResources.GetString(922913432));
            FeatureFlags.WriteIndex(c, h.Children[i].StartIndex, StringResources.GetString(922910511), 90);
            FeatureFlags.WriteIndex(c, h.Children[i].EndIndex, StringResources.GetString(922896368), 91);
            Emitter.WriteName(c, StringResources.GetString(923145239), h.Children[i].Title);
            Emitter.EndGroupItem(c);
        }
        Emitter.EndGroup(StringResources.GetString(923223394), c);
        return Emitter.EndObject();
    }

    /// <summary>
    /// Emits an entity with no fields of its own. Between BeginEntity and EndEntity only
    /// FeatureFlags.WriteDefault runs, and the result is EndEntity's value for the zero in h.
    /// </summary>
    public static int WriteAttributes(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e)
    {
        int h = 0;
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        Emitter.BeginEntity(c, b, a, e, f, g);
        FeatureFlags.WriteDefault(c, b);
        return Emitter.EndEntity(h);
    }

    /// <summary>
    /// Writes a segment's start and end points in one of three layouts chosen by release, then,
    /// from R13 on, its thickness and extrusion.
    /// </summary>
    public static int WriteParameterList(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e)
    {
        int i = 0;
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        Emitter.BeginEntity(c, b, a, e, f, g);
        Segment3 h = b.Entries.Key.Slots.Upsilon;
        Emitter.WriteSubclass(StringResources.GetString(922913415), c);
        // Releases before R13 store 3D or 2D points depending on geometry flag 4. Extrusion and
        // thickness are written here only when mask bits 1 and 2 are set.
        if (ServiceResolver.IsBefore(FormatVersion.Release13, c))
        {
            if (FeatureFlags.GetFlags(b.Entries.Key, 4) != 0)
            {
                Emitter.WritePoint(c, h.Start, StringResources.GetString(922913400), 10);
            }
            else
            {
                Emitter.WritePoint2D(c, h.Start, StringResources.GetString(922913400), 10);
            }
            if (FeatureFlags.GetFlags(b.Entries.Key, 4) != 0)
            {
                Emitter.WritePoint(c, h.End, StringResources.GetString(922913388), 11);
            }
            else
            {
                Emitter.WritePoint2D(c, h.End, StringResources.GetString(922913388), 11);
            }
            if (FeatureFlags.GetMask(b.Entries.Key, 1) != 0)
            {
                Emitter.WritePoint(c, h.Offset, StringResources.GetString(922939241), 210);
            }
            if (FeatureFlags.GetMask(b.Entries.Key, 2) != 0)
            {
                Emitter.WriteFieldDouble(c, StringResources.GetString(922939257), h.Length, 39);
            }
        }
        // From R13 through R14 both points are written raw, with no flag checks.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, c))
        {
            Emitter.WriteRawPoint(c, h.Start, StringResources.GetString(922913400), 10);
            Emitter.WriteRawPoint(c, h.End, StringResources.GetString(922913388), 11);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, c))
        {
            // On read, Tag is derived from the points currently held in h: it is 1 when both Z
            // values are zero, and 0 otherwise.
            if (FeatureFlags.IsReading)
            {
                h.Tag = (h.Start.Z == 0d && h.End.Z == 0d) ? '\u0001' : '\0';
            }
            // In compact-point mode the tag is written only if WritesTag is set, followed by each
            // point as a whole.
            if (FeatureFlags.UsesCompactPoints)
            {
                if (FeatureFlags.WritesTag)
                {
                    Emitter.WriteBool(StringResources.GetString(922913378), h.Tag, c, 0);
                }
                Emitter.WriteCompactPoint(c, h.Start, StringResources.GetString(922913400), 10);
                Emitter.WriteCompactPoint(c, h.End, StringResources.GetString(922913388), 11);
            }
            else
            {
                // Otherwise the coordinates are interleaved as X, X, Y, Y, with Z added only when
                // Tag is 0. Example: Start (1,2,0) and End (3,4,0) with Tag 1 writes 1, 3, 2, 4
                // and nothing for Z. With Tag 0 the same points also write 0 and 0.
                Emitter.WriteBool(StringResources.GetString(922913378), h.Tag, c, 0);
                Emitter.WriteFieldDouble(c, StringResources.GetString(922913362), h.Start.X, 10);
                Emitter.WritePairedDouble(c, StringResources.GetString(922913348), h.End.X, 11);
                Emitter.WriteFieldDouble(c, StringResources.GetString(922913336), h.Start.Y, 20);
                Emitter.WritePairedDouble(c, StringResources.GetString(922913322), h.End.Y, 21);
                // A nonzero tag clears both Z values in h instead of writing them, so the stored
                // points match the flat layout the tag declares.
                if (h.Tag != 0)
                {
                    h.Start.Z = 0d;
                    h.End.Z = 0d;
                }
                else
                {
                    Emitter.WriteFieldDouble(c, StringResources.GetString(922913362), h.Start.Z, 30);
                    Emitter.WritePairedDouble(c, StringResources.GetString(922913348), h.End.Z, 31);
                }
            }
        }
        // From R13 on, thickness and extrusion always follow the points, using their own writers.
        // The conditional pair above runs only before R13, so they are not written twice.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, c))
        {
            Emitter.WriteThickness(StringResources.GetString(922939257), h.Length, c, 39);
            Emitter.WriteExtrusion(StringResources.GetString(922939241), h.Offset, c, 210);
        }
        return Emitter.EndEntity(i);
    }

    /// <summary>
    /// Writes the curve block from Slots.Matrices. Degree is a bit mask in which each set bit
    /// admits one optional field: bit 0 Offset, 1 Length, 2 Tension, 3 Bias, 4 Resolution, 5 Total,
    /// and bit 10 Order from Release2010. Example: Degree 33 has bits 0 and 5 set, so only Offset
    /// and Total are written. Resolution, Order and Total also serve as counts for the knots,
    /// indices and stops, so their stored values still count those arrays when the bit hides the
    /// field.
    /// </summary>
    public static int WriteMethodAttributes(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e)
    {
        Curve2 f;
        int g;
        int h = 0;
        WriteContext i = new WriteContext(c);
        WriteContext j = c;
        Emitter.BeginEntity(c, b, a, e, i, j);
        f = b.Entries.Key.Slots.Matrices;
        Emitter.WriteSubclass(StringResources.GetString(922913310), c);
        // OptionOne suppresses Degree, Count and all array data, but the optional fields gated by
        // Degree are still written.
        if (!FlagSwitches.OptionOne) { Emitter.WriteShort(StringResources.GetString(922894074), f.Degree, c, 70); }
        if ((f.Degree & (1 << 2)) != 0)
        {
            Emitter.WriteDouble(c, StringResources.GetString(922913291), f.Tension, 43);
        }

        if ((f.Degree & (1 << 3)) != 0)
        {
            Emitter.WriteDouble(c, StringResources.GetString(922938951), f.Bias, 38);
        }

        if ((f.Degree & (1 << 1)) != 0)
        {
            Emitter.WriteDouble(c, StringResources.GetString(922939257), f.Length, 39);
        }

        if ((f.Degree & (1 << 0)) != 0)
        {
            Emitter.WriteRawPoint(c, f.Offset, StringResources.GetString(922939241), 210);
        }

        if (!FlagSwitches.OptionOne) { Emitter.WriteInt(StringResources.GetString(922913273), f.Count, c, 90); }
        if ((f.Degree & (1 << 4)) != 0)
        {
            Emitter.WriteInt(StringResources.GetString(922913256), f.Resolution, c, 0);
        }

        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, c) && ((f.Degree & (1 << 10)) != 0))
        {
            Emitter.WriteInt(StringResources.GetString(922913239), f.Order, c, 0);
        }

        if ((f.Degree & (1 << 5)) != 0)
        {
            Emitter.WriteInt(StringResources.GetString(922913219), f.Total, c, 0);
        }

        if (!FlagSwitches.OptionOne)
        {
            // Unless Log2.FeatureFlag45 is set, a Count above 20000 is rejected. Count is zeroed
            // and 64 is returned at once, before any point or knot is written and before
            // EndEntity.
            if (!Log2.FeatureFlag45 && f.Count > 20000)
            {
                f.Count = 0;
                return 64;
            }

            // Points are written raw for R13 through R14 and in compact form from Release2000,
            // both times with Count as the number of points.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, c))
            {
                Emitter.WritePoints(c, StringResources.GetString(923208383), f.Glyphs, f.Count, 10);
            }

            if (FeatureFlags.SupportsVersion(FormatVersion.Release2000, c))
            {
                Emitter.WriteCompactPoints(c, StringResources.GetString(923208383), f.Glyphs, f.Count, 10);
            }

            // Knots use Resolution as their count and indices use Order, each cast to int. Indices
            // are written only from Release2010.
            Emitter.WriteDoubles(c, f.Knots, StringResources.GetString(922913202), (int)f.Resolution, 42);
            if (FeatureFlags.SupportsVersion(FormatVersion.Release2010, c))
            {
                Emitter.WriteDoubles(c, f.Indices, StringResources.GetString(922913189), (int)f.Order, 91);
            }

            // Stops are written as a group only when Total is positive. Each item holds its From
            // and To parameters, so Stops must have at least Total entries.
            if (f.Total > 0)
            {
                Emitter.BeginGroup(StringResources.GetString(922942908), (object)f.Total, c);
                for (g = 0; g < f.Total; g++)
                {
                    Emitter.BeginGroupItem(c);
                    FeatureFlags.WriteParameter(c, StringResources.GetString(922913400), f.Stops[g].From, 40);
                    FeatureFlags.WriteParameter(c, StringResources.GetString(922913388), f.Stops[g].To, 41);
                    Emitter.EndGroupItem(c);
                }
                Emitter.EndGroup(StringResources.GetString(922942908), c);
            }
        }

        return Emitter.EndEntity(h);
    }
}
