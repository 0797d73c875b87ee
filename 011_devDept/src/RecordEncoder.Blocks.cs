/*
 * Reads a set of record kinds from a versioned stream into slots of an ObjectRecord. There is one
 * public static method per kind, and each returns EndObject's int, or 64 when a code fails
 * validation. Every method uses the same frame: copy the incoming WriteContext into a separate
 * handle context, let BeginObject possibly replace the text context, then fill one slot object by
 * passing its fields by ref to ServiceResolver and FeatureFlags read calls. All three contexts
 * then go to EndObject. Which fields are read depends on FormatVersion checks on the context, on
 * ShouldSkip, and on flag or count values read earlier in the same record.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Fills the HeaderRecord slot with a fixed sequence of reads and no version branches. First
    /// come the entity prefix and the common data into header.Source, then points, style and mode
    /// codes, thickness and elevation, and finally two handles into Source.
    /// </summary>
    public static int WriteHeaderFull(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        // handleContext is a copy of the incoming context and is used only for handle reads.
        // textContext starts as the main context and is passed by ref to BeginObject, which may
        // replace it, so it is only final after that call.
        WriteContext handleContext = new WriteContext(context);
        WriteContext textContext = context;
        ServiceResolver.BeginObject(context, document, name, objectType, handleContext, ref textContext);
        HeaderRecord header = document.Entries.Key.Slots.Header;
        FeatureFlags.ReadEntityPrefix(context, document);
        // ReadCommonData takes both the main and text contexts, so it has to come after
        // BeginObject has settled textContext.
        RecordEncoder.ReadCommonData(context, textContext, document, header.Source);
        _ = FeatureFlags.LegacyMode;
        ServiceResolver.ReadPoint3DChecked(ref header.Source.Normal, 0, context);
        ServiceResolver.ReadPoint3DChecked(ref header.Start, 13, context);
        ServiceResolver.ReadPoint3DChecked(ref header.Finish, 14, context);
        ServiceResolver.ReadPoint3DChecked(ref header.Corner, 15, context);
        ServiceResolver.ReadCharCode(context, ref header.Style, 70);
        ServiceResolver.ReadRangedDouble(ref header.Thickness, 41, context);
        ServiceResolver.ReadRangedDouble(ref header.Elevation, 42, context);
        ServiceResolver.ReadCharCode(context, ref header.Mode, 71);
        ServiceResolver.ReadPoint3DChecked(ref header.Direction, 16, context);
        ServiceResolver.ReadPoint3DChecked(ref header.Reference, 17, context);
        // As in most methods here, the version-13 data sits between the plain fields and the
        // closing handle reads. The trailer block is the exception: there it is read last.
        ServiceResolver.ReadVersion13Data(context, document);
        // Both handles go through handleContext with kind 5. The trailing argument is 0 for
        // Secondary and 2 for Owner, while the compact block passes 0 for both.
        ServiceResolver.ReadHandle(handleContext, 5, font, document, ref header.Source.Secondary, 0);
        ServiceResolver.ReadHandle(handleContext, 5, font, document, ref header.Source.Owner, 2);
        // EndObject receives the main, handle and text contexts, and its return value becomes the
        // method's result unchanged.
        int result = ServiceResolver.EndObject(context, handleContext, textContext, document, 0);
        return result;
    }

    /// <summary>
    /// Fills the Psi slot, a Segment4, with start, finish, normal and length plus two handles.
    /// Unlike the full header it makes no entity prefix call before the common data.
    /// </summary>
    public static int WriteHeaderCompact(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext textContext = context;
        ServiceResolver.BeginObject(context, document, name, objectType, handleContext, ref textContext);
        Segment4 segment = document.Entries.Key.Slots.Psi;
        RecordEncoder.ReadCommonData(context, textContext, document, segment.Source);
        _ = FeatureFlags.LegacyMode;
        // Up to R_9, Start and Finish come through ReadRawPoint, which takes the context before
        // the number. Later versions use ReadPoint3DChecked. Both paths fill the same two fields,
        // so code after the branch sees Start and Finish set either way.
        bool isEarlyRelease = ServiceResolver.IsAtMost(FormatVersion.R_9, context);
        if (isEarlyRelease)
        {
            ServiceResolver.ReadRawPoint(ref segment.Start, context, 13);
            ServiceResolver.ReadRawPoint(ref segment.Finish, context, 14);
        }
        else
        {
            ServiceResolver.ReadPoint3DChecked(ref segment.Start, 13, context);
            ServiceResolver.ReadPoint3DChecked(ref segment.Finish, 14, context);
        }
        ServiceResolver.ReadPoint3DChecked(ref segment.Source.Normal, 0, context);
        // Length is read after the normal and before the version-13 data. Like every value here it
        // is filled through a ref into the slot object, not returned.
        ServiceResolver.ReadRangedDouble(ref segment.Length, 0, context);
        ServiceResolver.ReadVersion13Data(context, document);
        ServiceResolver.ReadHandle(handleContext, 5, font, document, ref segment.Source.Secondary, 0);
        ServiceResolver.ReadHandle(handleContext, 5, font, document, ref segment.Source.Owner, 0);
        int result = ServiceResolver.EndObject(context, handleContext, textContext, document, 0);
        return result;
    }

    /// <summary>
    /// Fills the CameraRig Iota slot. Unlike the header blocks it reads no common data; the field
    /// set depends on the version range, the mode byte and the Axis code.
    /// </summary>
    public static int WriteExtendedBlock(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext textContext = context;
        ServiceResolver.BeginObject(context, document, name, objectType, handleContext, ref textContext);
        CameraRig camera = document.Entries.Key.Slots.Iota;
        _ = FlagSwitches.OptionOne;
        ServiceResolver.ReadPoint3DWrapper(ref camera.Eye, 10, context);
        // Only Release13 to Release14 read Scale as one whole point. From Release2000 on, Scale is
        // rebuilt from the mode byte below instead.
        bool isRelease13Or14 = ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context);
        if (isRelease13Or14)
        {
            ServiceResolver.ReadPoint3D(ref camera.Scale, 41, context);
        }
        bool isRelease2000 = ServiceResolver.IsAtLeast(FormatVersion.Release2000, context);
        if (isRelease2000)
        {
            _ = FeatureFlags.LegacyMode;
            // Scale is reset to 1,1,1 before the mode byte is read, so any component a branch does
            // not set stays at 1.
            camera.Scale.X = 1.0;
            camera.Scale.Y = 1.0;
            camera.Scale.Z = 1.0;
            // No separate scale point is read from Release2000 on; the mode byte below decides
            // the scale.
            _ = FeatureFlags.TraceStart;
            ServiceResolver.ReadCharFlag(context, ref camera.Mode, 0);
            // Worked cases: mode 3 keeps 1,1,1 and reads nothing more. Mode 1 fixes X at 1 and
            // reads Y and Z with 1.0 passed in. Mode 2 reads one bounded double, say 2.5, and
            // copies it to give 2.5,2.5,2.5. Any other mode, including 0, reads X, then reads Y
            // and Z with that X passed in.
            if (camera.Mode == 3)
            {
                camera.Scale.X = 1.0;
                camera.Scale.Y = 1.0;
                camera.Scale.Z = 1.0;
            }
            else if (camera.Mode == 1)
            {
                camera.Scale.X = 1.0;
                ServiceResolver.ReadBitDouble(ref camera.Scale.Y, 1.0, context, 42);
                ServiceResolver.ReadBitDouble(ref camera.Scale.Z, 1.0, context, 43);
            }
            else if (camera.Mode == 2)
            {
                ServiceResolver.ReadBoundedDouble(document, context, ref camera.Scale.X, 41);
                camera.Scale.Y = camera.Scale.X;
                camera.Scale.Z = camera.Scale.X;
            }
            else
            {
                ServiceResolver.ReadBoundedDouble(document, context, ref camera.Scale.X, 41);
                ServiceResolver.ReadBitDouble(ref camera.Scale.Y, camera.Scale.X, context, 42);
                ServiceResolver.ReadBitDouble(ref camera.Scale.Z, camera.Scale.X, context, 43);
            }
            _ = FeatureFlags.TraceEnd;
        }
        ServiceResolver.ReadDoubleWrapper(ref camera.Fov, 50, context);
        if (!FeatureFlags.ShouldSkip())
        {
            // Up is read only when ShouldSkip returns false; otherwise it keeps whatever value the
            // slot already held.
            ServiceResolver.ReadPoint3DWrapper(ref camera.Up, 0, context);
        }
        // Axis acts as a switch for the rest of the record. When it is nonzero, the plane count,
        // the Look and Right handles, the plane list and Pivot can follow. When it is zero, none
        // of them is read.
        ServiceResolver.ReadCharCode(context, ref camera.Axis, 0);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            if (camera.Axis != 0)
            {
                // PlaneCount is read only from Release2004 with a nonzero Axis. It is the count
                // handed to ReadHandleList further down, so both checks must stay in step with
                // that later call.
                ServiceResolver.ReadUIntValue(context, ref camera.PlaneCount, 0);
            }
        }
        ServiceResolver.ReadUShortField(context, ref camera.Width, 70);
        ServiceResolver.ReadUShortField(context, ref camera.Height, 71);
        ServiceResolver.ReadRangedDouble(ref camera.Near, 44, context);
        ServiceResolver.ReadRangedDouble(ref camera.Far, 45, context);
        ServiceResolver.ReadVersion13Data(context, document);
        ServiceResolver.ReadHandle(handleContext, 5, font, document, ref camera.Position, 0);
        // This range check goes through FeatureFlags, not ServiceResolver. Look and Right are read
        // with handle kind 4, one after the other.
        if (FeatureFlags.IsVersionInRange(FormatVersion.Release13, FormatVersion.Release2000, context))
        {
            if (camera.Axis != 0)
            {
                ServiceResolver.ReadHandle(handleContext, 4, font, document, ref camera.Look, 0);
                ServiceResolver.ReadHandle(handleContext, 4, font, document, ref camera.Right, 0);
            }
        }
        if (FeatureFlags.IsVersionAtLeast(FormatVersion.Release2004, context))
        {
            if (camera.Axis != 0)
            {
                // The list is read with handle kind 4 and the count read earlier, cast from uint
                // to int.
                ServiceResolver.ReadHandleList(handleContext, ref camera.Planes, (int)camera.PlaneCount, 4, font, document);
            }
        }
        if (camera.Axis != 0)
        {
            // Pivot uses handle kind 3 and depends only on Axis, not on version, so every version
            // with a nonzero Axis reads it.
            ServiceResolver.ReadHandle(handleContext, 3, font, document, ref camera.Pivot, 0);
        }
        int result = ServiceResolver.EndObject(context, handleContext, textContext, document, 0);
        return result;
    }

    /// <summary>
    /// Fills the ParticleEmitter Delta slot, which has two layouts. Release13 to Release14 read the
    /// fields one after another. Release2000 and later read a key byte whose bits decide which
    /// fields follow. Then a common tail of versioned codes, texts and a handle is read.
    /// </summary>
    public static int WriteStatusBlock(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext textContext = context;
        ServiceResolver.BeginObject(context, document, name, objectType, handleContext, ref textContext);
        ParticleEmitter emitter = document.Entries.Key.Slots.Delta;
        ServiceResolver.IsAbove(FormatVersion.Release13, context);
        bool isRelease13Or14 = ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context);
        if (isRelease13Or14)
        {
            if (!FeatureFlags.ShouldSkip())
            {
                ServiceResolver.ReadRangedDouble(ref emitter.Scale, 30, context);
                ServiceResolver.ReadRawPoint(ref emitter.Origin, context, 10);
            }
            ServiceResolver.ReadRawPoint(ref emitter.Target, context, 0);
            ServiceResolver.ReadPoint3DChecked(ref emitter.Offset, 0, context);
            ServiceResolver.ReadDoubleWrapper(ref emitter.Duration, 39, context);
            ServiceResolver.ReadDoubleWrapper(ref emitter.Delay, 51, context);
            FeatureFlags.ShouldSkip();
            ServiceResolver.ReadDoubleWrapper(ref emitter.Opacity, 50, context);
            ServiceResolver.ReadRangedDouble(ref emitter.Rotation, 40, context);
            FeatureFlags.ReadScaledDouble(ref emitter.Speed, 41, context);
            ServiceResolver.ReadText(context, ref emitter.Label, document, textContext, 1);
            FeatureFlags.ReadShortCode(context, ref emitter.Flags, 71);
            FeatureFlags.ReadShortCode(context, ref emitter.Layer, 72);
            ServiceResolver.ReadUShortField(context, ref emitter.Priority, 0);
            FeatureFlags.ShouldSkip();
        }
        bool isRelease2000 = FeatureFlags.IsVersionAtLeast(FormatVersion.Release2000, context);
        if (isRelease2000)
        {
            // key starts at '\0' and is stored on emitter.Key. A clear bit means its field follows
            // in the data. A set bit means the field is not read and keeps its previous value,
            // except Speed, which is forced to 1.0.
            char key = '\0';
            ServiceResolver.ReadCharValue(context, ref key, 0);
            emitter.Key = key;
            if (!FeatureFlags.ShouldSkip())
            {
                // Bit map: 0x01 Scale, 0x02 Target, 0x04 Delay, 0x08 ('\b') Opacity, 0x10 Speed,
                // 0x20 (' ') Flags, 0x40 ('@') Layer, 0x80 Priority. For example, key 0x12 skips
                // Target, sets Speed to 1.0, and reads every other field that ShouldSkip allows.
                if ((key & '\u0001') == '\0')
                {
                    ServiceResolver.ReadBoundedDouble(document, context, ref emitter.Scale, 30);
                }
                ServiceResolver.ReadRawPoint(ref emitter.Origin, context, 10);
            }
            if (!FeatureFlags.ShouldSkip())
            {
                if ((key & '\u0002') == '\0')
                {
                    // Target is read with Origin's X and Y passed in, so Origin has to be filled
                    // first. That happens in the preceding block, unless ShouldSkip skipped it.
                    ServiceResolver.ReadPoint2DBits(ref emitter.Target, emitter.Origin.X, emitter.Origin.Y, context, 0);
                }
                ServiceResolver.ReadPoint3DBits(context, ref emitter.Offset, 0);
                ServiceResolver.ReadDoubleValue(context, ref emitter.Duration, 0);
            }
            if (!FeatureFlags.ShouldSkip())
            {
                if ((key & '\u0004') == '\0')
                {
                    ServiceResolver.ReadBoundedDouble(document, context, ref emitter.Delay, 51);
                }
                if ((key & '\b') == '\0')
                {
                    FeatureFlags.ReadDefaultedDouble(document, context, ref emitter.Opacity, 50);
                }
                ServiceResolver.ReadBoundedDouble(document, context, ref emitter.Rotation, 40);
                if ((key & '\u0010') == '\0')
                {
                    ServiceResolver.ReadBoundedDouble(document, context, ref emitter.Speed, 41);
                }
                else
                {
                    emitter.Speed = 1.0;
                }
            }
            ServiceResolver.ReadText(context, ref emitter.Label, document, textContext, 1);
            // These tests use emitter.Key instead of the local key. They hold the same value,
            // because the key was stored on the emitter right after it was read.
            if ((emitter.Key & ' ') == '\0')
            {
                ServiceResolver.ReadUShortField(context, ref emitter.Flags, 71);
            }
            if ((emitter.Key & '@') == '\0')
            {
                ServiceResolver.ReadUShortField(context, ref emitter.Layer, 72);
            }
            if ((emitter.Key & '\u0080') == '\0')
            {
                ServiceResolver.ReadUShortField(context, ref emitter.Priority, 0);
            }
            FeatureFlags.ShouldSkip();
        }
        FeatureFlags.ShouldSkip();
        bool isRelease2010 = ServiceResolver.IsAtLeast(FormatVersion.Release2010, context);
        if (isRelease2010)
        {
            // From Release2010, Code is checked by ValidateCode with 10. A nonzero result clears
            // Code and returns 64 at once, before Name or any later field is read and before
            // EndObject runs.
            ServiceResolver.ReadCharValue(context, ref emitter.Code, 0);
            uint num = FeatureFlags.ValidateCode(emitter.Code, 10);
            if (num != 0u)
            {
                emitter.Code = '\0';
                return 64;
            }
        }
        bool isRelease2018 = FeatureFlags.IsVersionAtLeast(FormatVersion.Version2018, context);
        if (isRelease2018)
        {
            ServiceResolver.ReadCharValue(context, ref emitter.Tag, 0);
            // Tag above 1 reads the End handle and Count, and Count above 1 additionally reads
            // Symbol, Link and Stride. For example, Tag 2 with Count 1 reads End and Count only,
            // while Tag 0 or 1 reads nothing here.
            bool hasEnd = (int)emitter.Tag > 1;
            if (hasEnd)
            {
                ServiceResolver.ReadHandle(handleContext, 0, font, document, ref emitter.End, 340);
                ServiceResolver.ReadUShortField(context, ref emitter.Count, 70);
                bool hasSymbol = (int)emitter.Count > 1;
                if (hasSymbol)
                {
                    ServiceResolver.ReadCharValue(context, ref emitter.Symbol, 0);
                    ServiceResolver.ReadHandle(handleContext, 0, font, document, ref emitter.Link, 0);
                    ServiceResolver.ReadUShortField(context, ref emitter.Stride, 0);
                }
            }
        }
        ServiceResolver.ReadText(context, ref emitter.Name, document, textContext, 0);
        ServiceResolver.ReadUShortField(context, ref emitter.Index, 0);
        ServiceResolver.ReadCharValue(context, ref emitter.Mode, 70);
        bool isRelease2007 = ServiceResolver.IsAtLeast(FormatVersion.Release2007, context);
        if (isRelease2007)
        {
            // Shape is read only from Release2007. Mode, read just above, is always read, so both
            // share the same number.
            ServiceResolver.ReadCharCode(context, ref emitter.Shape, 70);
        }
        bool hasVariant = ServiceResolver.IsAtLeast(FormatVersion.Release2010, context);
        if (hasVariant)
        {
            ServiceResolver.ReadCharValue(context, ref emitter.Variant, 0);
            // Variant follows the same rule as Code: on a nonzero ValidateCode result it is
            // cleared and the method returns 64 before Caption, the version-13 data and the Start
            // handle.
            uint num = FeatureFlags.ValidateCode(emitter.Variant, 10);
            if (num != 0u)
            {
                emitter.Variant = '\0';
                return 64;
            }
        }
        ServiceResolver.ReadText(context, ref emitter.Caption, document, textContext, 0);
        ServiceResolver.ReadVersion13Data(context, document);
        ServiceResolver.ReadHandle(handleContext, 5, font, document, ref emitter.Start, 0);
        int result = ServiceResolver.EndObject(context, handleContext, textContext, document, 0);
        return result;
    }

    /// <summary>
    /// Fills the OrderRecord Slopes slot. First come three points, amounts, counts and a memo, then
    /// an owner handle, followed by version-gated blocks. A nonzero Tier from Version2018 adds a
    /// second pass over several of the same fields.
    /// </summary>
    public static int WriteTrailerBlock(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext textContext = context;
        ServiceResolver.BeginObject(context, document, name, objectType, handleContext, ref textContext);
        OrderRecord order = document.Entries.Key.Slots.Slopes;
        ServiceResolver.ReadPoint3DChecked(ref order.Placed, 10, context);
        ServiceResolver.ReadPoint3DChecked(ref order.Shipped, 210, context);
        ServiceResolver.ReadPoint3DChecked(ref order.Delivered, 11, context);
        // Tax, Discount and Freight are read only when ShouldSkip returns false. Within that
        // block, Discount is read only from Release2007.
        if (!FeatureFlags.ShouldSkip())
        {
            ServiceResolver.ReadRangedDouble(ref order.Tax, 41, context);
            bool isRelease2007 = ServiceResolver.IsAtLeast(FormatVersion.Release2007, context);
            if (isRelease2007)
            {
                ServiceResolver.ReadRangedDouble(ref order.Discount, 46, context);
            }
            ServiceResolver.ReadRangedDouble(ref order.Freight, 40, context);
        }
        ServiceResolver.ReadUShortField(context, ref order.LineCount, 71);
        ServiceResolver.ReadUShortField(context, ref order.PackCount, 72);
        ServiceResolver.ReadRangedDouble(ref order.Subtotal, 0, context);
        ServiceResolver.ReadRangedDouble(ref order.Total, 0, context);
        ServiceResolver.ReadText(context, ref order.Memo, document, textContext, 1);
        // Courier goes through FeatureFlags.ReadOwnerHandle with kind 5, ahead of every version
        // check, so all versions read it.
        FeatureFlags.ReadOwnerHandle(handleContext, 5, font, document, ref order.Courier, 7);
        bool isRelease2000 = ServiceResolver.IsAtLeast(FormatVersion.Release2000, context);
        if (isRelease2000)
        {
            ServiceResolver.ReadUShortField(context, ref order.Sequence, 73);
            ServiceResolver.ReadRangedDouble(ref order.Margin, 44, context);
            ServiceResolver.ReadCharCode(context, ref order.Grade, 0);
        }
        bool isRelease2004 = ServiceResolver.IsAtLeast(FormatVersion.Release2004, context);
        if (isRelease2004)
        {
            ServiceResolver.ReadUIntDelegate(context, ref order.Batch, 90);
            // The mask is 16 when context.Version is above 29, else 1. For example, Batch 17
            // (0x11) passes either way, while Batch 1 passes only at Version 29 or below.
            bool hasHistory = ((long)order.Batch & (((int)context.Version > 29) ? 16L : 1L)) != 0L;
            if (hasHistory)
            {
                ServiceResolver.ReadUIntValue(context, ref order.Lot, 45);
                // Lot, History and Serial are read only when that mask bit is set. History is
                // handed to ReadColor with the text context rather than passed by ref.
                ServiceResolver.ReadColor(context, textContext, order.History, 63);
                ServiceResolver.ReadUIntValue(context, ref order.Serial, 441);
            }
        }
        bool isRelease2018 = ServiceResolver.IsAtLeast(FormatVersion.Version2018, context);
        if (isRelease2018)
        {
            ServiceResolver.ReadCharCode(context, ref order.Tier, 0);
            // A nonzero Tier opens a second section that reads Delivered, Placed, Tax, Discount,
            // Subtotal and Total again. Those reads replace the values stored earlier in this
            // method.
            bool hasTier = order.Tier != 0;
            if (hasTier)
            {
                FeatureFlags.ShouldSkip();
                ServiceResolver.ReadUShortField(context, ref order.Version, 0);
                // Version is validated like the emitter codes. A nonzero result zeroes Version and
                // returns 64 before the version-13 data and EndObject.
                uint num = FeatureFlags.ValidateCode(order.Version, 10);
                if (num != 0u)
                {
                    order.Version = 0;
                    return 64;
                }
                ServiceResolver.ReadCharCode(context, ref order.Status, 70);
                ServiceResolver.ReadHandle(handleContext, 5, font, document, ref order.Sender, 0);
                ServiceResolver.ReadUIntValue(context, ref order.Pallets, 0);
                if (!FeatureFlags.ShouldSkip())
                {
                    ServiceResolver.ReadPoint3DChecked(ref order.Delivered, 11, context);
                    ServiceResolver.ReadPoint3DChecked(ref order.Placed, 10, context);
                }
                ServiceResolver.ReadRangedDouble(ref order.Tax, 40, context);
                ServiceResolver.ReadRangedDouble(ref order.Discount, 41, context);
                if (!FeatureFlags.ShouldSkip())
                {
                    ServiceResolver.ReadRangedDouble(ref order.Subtotal, 43, context);
                    ServiceResolver.ReadRangedDouble(ref order.Total, 42, context);
                }
                ServiceResolver.ReadUShortField(context, ref order.Cartons, 71);
                // Cartons 0 reads nothing further. Cartons 1 sets ReadingCount to 0 and reads
                // Items. Cartons 2 or more reads ReadingCount instead of Items. Every nonzero
                // value then goes on to read Length, Width, Category and Class.
                bool hasCartons = order.Cartons != 0;
                if (hasCartons)
                {
                    bool isSingleCarton = order.Cartons == 1;
                    if (isSingleCarton)
                    {
                        order.ReadingCount = 0u;
                        ServiceResolver.ReadUIntValue(context, ref order.Items, 72);
                    }
                    else
                    {
                        ServiceResolver.ReadUIntValue(context, ref order.ReadingCount, 72);
                    }
                    ServiceResolver.ReadRangedDouble(ref order.Length, 44, context);
                    ServiceResolver.ReadRangedDouble(ref order.Width, 45, context);
                    ServiceResolver.ReadCharCode(context, ref order.Category, 73);
                    ServiceResolver.ReadCharCode(context, ref order.Class, 74);
                    // Readings are read only when Category is 0 and Cartons is exactly 2, using
                    // ReadingCount as the count. For example, Cartons 2, ReadingCount 3 and
                    // Category 0 read three values.
                    bool hasReadings = order.Category == 0 && order.Cartons == 2;
                    if (hasReadings)
                    {
                        ServiceResolver.ReadValues(context, ref order.Readings, StringResources.GetString(922894092), order.ReadingCount, document, 46);
                    }
                }
            }
        }
        // Here the version-13 data comes after every field and handle, just before EndObject,
        // unlike in the other methods.
        ServiceResolver.ReadVersion13Data(context, document);
        int result = ServiceResolver.EndObject(context, handleContext, textContext, document, 0);
        return result;
    }

    /// <summary>
    /// Fills the StrokeStyle Curves slot: codes and counts, a flag value with a point array, four
    /// points, then version-dependent extras and two closing handles.
    /// </summary>
    public static int WriteSummaryBlock(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext textContext = context;
        ServiceResolver.BeginObject(context, document, name, objectType, handleContext, ref textContext);
        StrokeStyle stroke = document.Entries.Key.Slots.Curves;
        FeatureFlags.ShouldSkip();
        ServiceResolver.ReadCharCode(context, ref stroke.Glyph, 0);
        FeatureFlags.ShouldSkip();
        ServiceResolver.ReadUShortField(context, ref stroke.Rows, 73);
        ServiceResolver.ReadUShortField(context, ref stroke.Columns, 72);
        FeatureFlags.ShouldSkip();
        ServiceResolver.ReadUIntValue(context, ref stroke.Flags, 76);
        // Flags is read first and then passed by ref together with Points, so the array read
        // receives the value just read and can update it.
        ServiceResolver.ReadHandleArray(context, ref stroke.Points, ref stroke.Flags, document, 10);
        ServiceResolver.ReadPoint3DWrapper(ref stroke.Start, 0, context);
        ServiceResolver.ReadPoint3DWrapper(ref stroke.Control, 210, context);
        ServiceResolver.ReadPoint3DWrapper(ref stroke.End, 211, context);
        ServiceResolver.ReadPoint3DWrapper(ref stroke.Pivot, 212, context);
        // Apex is read only from Release14 to Release2007, and Radius only from Release13 to
        // Release14. Other versions leave those fields as they were.
        bool hasApex = ServiceResolver.IsBetween(FormatVersion.Release14, FormatVersion.Release2007, context);
        if (hasApex)
        {
            ServiceResolver.ReadPoint3DWrapper(ref stroke.Apex, 0, context);
        }
        bool hasRadius = ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context);
        if (hasRadius)
        {
            ServiceResolver.ReadRangedDouble(ref stroke.Radius, 0, context);
        }
        ServiceResolver.ReadRangedDouble(ref stroke.Angle, 0, context);
        ServiceResolver.ReadRangedDouble(ref stroke.Sweep, 0, context);
        ServiceResolver.ReadCharCode(context, ref stroke.Cap, 0);
        ServiceResolver.ReadCharCode(context, ref stroke.Join, 0);
        ServiceResolver.ReadUShortField(context, ref stroke.Miter, 0);
        bool isRelease13Or14 = ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context);
        // In this range, Limit, the dash and gap codes, Phase, Cycle, Hue and Shade are read one
        // after another, before Tint.
        if (isRelease13Or14)
        {
            ServiceResolver.ReadRangedDouble(ref stroke.Limit, 0, context);
            ServiceResolver.ReadCharCode(context, ref stroke.Dash, 0);
            ServiceResolver.ReadCharCode(context, ref stroke.Gap, 0);
            ServiceResolver.ReadUShortField(context, ref stroke.Phase, 0);
            ServiceResolver.ReadUShortField(context, ref stroke.Cycle, 77);
            ServiceResolver.ReadCharCode(context, ref stroke.Hue, 0);
            ServiceResolver.ReadCharCode(context, ref stroke.Shade, 0);
        }
        bool isLegacy = FeatureFlags.LegacyMode;
        // Tint depends on the global LegacyMode flag, not on the context's format version.
        if (isLegacy)
        {
            ServiceResolver.ReadCharCode(context, ref stroke.Tint, 75);
        }
        bool isRelease2000 = ServiceResolver.IsAtLeast(FormatVersion.Release2000, context);
        if (isRelease2000)
        {
            // From Release2000, Hue and Shade are read here, after Tint, rather than in the
            // Release13 to Release14 block above.
            ServiceResolver.ReadCharCode(context, ref stroke.Hue, 0);
            ServiceResolver.ReadCharCode(context, ref stroke.Shade, 0);
        }
        ServiceResolver.ReadVersion13Data(context, document);
        bool isRelease13 = ServiceResolver.IsAtLeast(FormatVersion.Release13, context);
        if (isRelease13)
        {
            // Primary uses handle kind 2 and is read only from Release13. Secondary below is
            // always read, with kind 5.
            ServiceResolver.ReadHandle(handleContext, 2, font, document, ref stroke.Primary, 340);
        }
        ServiceResolver.ReadHandle(handleContext, 5, font, document, ref stroke.Secondary, 0);
        int result = ServiceResolver.EndObject(context, handleContext, textContext, document, 0);
        return result;
    }
}
