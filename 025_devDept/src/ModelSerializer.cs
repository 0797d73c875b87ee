/*
 * Writes the fields of several record kinds from b.Header.wfj.hze into a StreamCursor. The field
 * order, the helper used for each field and its numeric code all depend on the target DwgVersion
 * and on switches in FeatureFlags2 and ModuleFeatureFlags. Every Write method shares one frame: it
 * keeps the incoming cursor c as objectDataStreamStart, creates a fresh objectDataEnd cursor, and
 * passes both with the record b and name a to ControlObjectWriter.olk. It then writes its fields
 * and returns what ControlObjectWriter.olm yields for a starting qfc of 0; most methods call olo
 * just before olm. Version tests come from several helpers (TextHelper.CheckBoundary,
 * BinaryWriter.tyx and tyy, VersionCheck.tjh, FeatureFlags2.guc), and some blocks assign header
 * fields before writing them, so the output can differ from what the record held.
 */
using System;
using System.Linq;
using System.Text;

internal sealed partial class ModelSerializer
{
    /// <summary>
    /// Writes the iaa profile record in one of three layouts. When gtz() holds, fields follow a
    /// single sequence ordered by code. Otherwise versions passing CheckBoundary(R_13) get one
    /// layout and all other versions get a third. Only the third layout calls olo; the gtz() layout
    /// ends with ols and olu instead.
    /// </summary>
    public static int WriteGeneralSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        // qfc is 0 going into olm at the end, and the method returns olm's result, so every path
        // through this method reports olm's value to the caller.
        var qfc = 0;
        // objectDataEnd starts as a new cursor and objectDataStreamStart holds c as passed in. olk
        // receives both before any field is written, and later calls to olo and olm take the same
        // pair in the same argument positions.
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        // Later steps such as the Mode packing and the OffsetY or OffsetZ derivations assign to
        // this header value before its fields are written.
        ProfileData3 header = b.Header.wfj.hze.iaa;
        // gvb receives Config by ref together with both cursors and d, so any change it makes to
        // Config is in place before the branch below starts writing.
        FeatureFlags2.gvb(b, c, objectDataEnd, d, ref header.Config);
        // When gtz() is true, fields go out in code order: points 10 to 15, colours 16 and 17,
        // doubles 40 to 44, 50 and 51, then the integer codes from 71 upward, with version blocks
        // after them.
        if (FeatureFlags2.gtz())
        {
            ControlObjectWriter.ole(c, header.Anchor, 10);
            ControlObjectWriter.ole(c, header.Pivot, 11);
            ControlObjectWriter.ole(c, header.Origin, 12);
            ControlObjectWriter.ole(c, header.Center, 13);
            ControlObjectWriter.ole(c, header.EndPoint, 14);
            ControlObjectWriter.ole(c, header.Reference, 15);
            ControlObjectWriter.omn(c, header.SecondaryColor, 16);
            ControlObjectWriter.omn(c, header.PrimaryColor, 17);
            ControlObjectWriter.ojw(c, header.OffsetX, StringLookup.GetString(1159859855), 40);
            ControlObjectWriter.ojw(c, header.OffsetZ, StringLookup.GetString(1159859855), 41);
            ControlObjectWriter.ojw(c, header.ScaleY, StringLookup.GetString(1159859855), 42);
            ControlObjectWriter.ojw(c, header.ScaleZ, StringLookup.GetString(1159859855), 43);
            ControlObjectWriter.ojw(c, header.Tolerance, StringLookup.GetString(1159859855), 44);
            ControlObjectWriter.ojw(c, header.Radius, StringLookup.GetString(1159859855), 50);
            ControlObjectWriter.ojw(c, header.ScaleX, StringLookup.GetString(1159859855), 51);
            // Versions passing CheckBoundary(R_13) write Code alone under 71. All other versions
            // fold Code and Layer into Mode and write Mode under 71 through omo.
            if (TextHelper.CheckBoundary(DwgVersion.R_13, c))
            {
                ControlObjectWriter.ojx(c, header.Code, StringLookup.GetString(1159869772), 71);
            }
            else
            {
                // Code is shifted two bits left and ORed with Layer, and the result is ORed into
                // Mode: Code 1 and Layer 2 give 4 | 2 = 6, so a Mode of 0 becomes 6.
                // Convert.ToChar throws OverflowException if the combined value is negative or
                // above the char range.
                header.Mode |= Convert.ToChar(header.Code << 2 | header.Layer);
                ControlObjectWriter.omo(c, header.Mode, 71);
            }

            ControlObjectWriter.ojy(c, header.Count, StringLookup.GetString(1159869827), 72);
            ControlObjectWriter.ojx(c, header.Option, StringLookup.GetString(1159869772), 73);
            ControlObjectWriter.ojx(c, header.Tier, StringLookup.GetString(1159869772), 74);
            ControlObjectWriter.ojx(c, header.Group, StringLookup.GetString(1159869772), 76);
            // Marker is boxed to object for okw, as Mode is in the R_13 layout.
            ControlObjectWriter.okw(c, (object)header.Marker, StringLookup.GetString(1159869827), 75);
            ControlObjectWriter.ojx(c, header.Symbol, StringLookup.GetString(1159869772), 77);
            ControlObjectWriter.ojy(c, header.Index, StringLookup.GetString(1159869827), 78);
            // Flag goes under 281 only when tyx(R_2000) holds; the third layout applies the same
            // test to Flag.
            if (BinaryWriter.tyx(DwgVersion.R_2000, c))
            {
                ControlObjectWriter.ojx(c, header.Flag, StringLookup.GetString(1159869772), 281);
            }

            // The guc(R_2000) block adds colours 110 to 112 through olc, the Finish handle 345, an
            // optional Coating handle 346, Stride under 79 and Ratio under 146.
            if (FeatureFlags2.guc(DwgVersion.R_2000, c))
            {
                ControlObjectWriter.olc(c, header.FillColor, 110);
                ControlObjectWriter.olc(c, header.LineColor, 111);
                ControlObjectWriter.olc(c, header.TextColor, 112);
                ControlObjectWriter.okk(c, header.Finish, StringLookup.GetString(1159884230), 5, 345);
                // Coating is written only for a nonzero Stride, while Stride itself always
                // follows. With Stride 0 the output goes straight from handle 345 to code 79. The
                // non-gtz path writes both handles regardless of Stride.
                if (header.Stride != 0)
                    ControlObjectWriter.okk(c, header.Coating, StringLookup.GetString(1159884215), 5, 346);
                ControlObjectWriter.okd(c, header.Stride, StringLookup.GetString(1159869730), 79);

                ControlObjectWriter.okb(c, header.Ratio, StringLookup.GetString(1159858483), 146);
            }

            // The R_2007 additions are Texture, Segments 60, Sides 61, Material and Shading, then
            // Kind 292, Level 282, Weight 141, Length 142 and Extras under 63.
            if (FeatureFlags2.guc(DwgVersion.R_2007, c))
            {
                ControlObjectWriter.okk(c, header.Texture, StringLookup.GetString(1159861675), 5, 348);
                ControlObjectWriter.okd(c, header.Segments, StringLookup.GetString(1159869730), 60);
                ControlObjectWriter.okd(c, header.Sides, StringLookup.GetString(1159869730), 61);
                ControlObjectWriter.okk(c, header.Material, StringLookup.GetString(1159883765), 4, 332);
                ControlObjectWriter.okk(c, header.Shading, StringLookup.GetString(1159883747), 5, 361);
                // When gue() is true, Kind and Level are set to character code 1 and Extras.ljv to
                // 250 before any of them is written, so these values replace the ones the record
                // held.
                if (FeatureFlags2.gue())
                {
                    header.Kind = Convert.ToChar(1);
                    header.Level = Convert.ToChar(1);
                    header.Extras.ljv = 250;
                }
                ControlObjectWriter.oke(c, header.Kind, StringLookup.GetString(1159766071), 292);
                ControlObjectWriter.ojx(c, header.Level, StringLookup.GetString(1159869772), 282);

                ControlObjectWriter.okb(c, header.Weight, StringLookup.GetString(1159858483), 141);
                ControlObjectWriter.okb(c, header.Length, StringLookup.GetString(1159858483), 142);
                ControlObjectWriter.ola(c, objectDataStreamStart, header.Extras, 63);
            }

            // This path ends with ols and olu, which take the record b and codes 4 and 3, then
            // goes to olm without calling olo.
            ControlObjectWriter.ols(b, c, 4);
            ControlObjectWriter.olu(b, c, 3);
        }
        else
        {
            // The R_13 layout writes OffsetX, OffsetZ, Origin and the two colours first, then the
            // scales, Mode, Anchor, Pivot and the integer fields, and leaves Radius, Center and
            // EndPoint to the end.
            if (TextHelper.CheckBoundary(DwgVersion.R_13, c))
            {
                ControlObjectWriter.ojw(c, header.OffsetX, StringLookup.GetString(1159859855), 40);
                ControlObjectWriter.ojw(c, header.OffsetZ, StringLookup.GetString(1159859855), 41);
                // With gts set, OffsetY is recomputed as OffsetZ times OffsetX: OffsetX 2.5 and
                // OffsetZ 4 give OffsetY 10. OffsetY is not written in this layout, so the result
                // is kept only in header.
                if (FeatureFlags2.gts) header.OffsetY = header.OffsetZ * header.OffsetX;
                ControlObjectWriter.ole(c, header.Origin, 12);
                ControlObjectWriter.omn(c, header.PrimaryColor, 17);
                ControlObjectWriter.omn(c, header.SecondaryColor, 16);
                ControlObjectWriter.ojw(c, header.ScaleX, StringLookup.GetString(1159859855), 51);
                ControlObjectWriter.ojw(c, header.ScaleY, StringLookup.GetString(1159859855), 42);
                ControlObjectWriter.ojw(c, header.ScaleZ, StringLookup.GetString(1159859855), 43);
                ControlObjectWriter.ojw(c, header.Tolerance, StringLookup.GetString(1159859855), 44);
                ControlObjectWriter.okw(c, (object)header.Mode, StringLookup.GetString(1159869827), 71);
                ControlObjectWriter.ole(c, header.Anchor, 10);
                ControlObjectWriter.ole(c, header.Pivot, 11);
                ControlObjectWriter.ojx(c, header.Code, StringLookup.GetString(1159869772), 71);
                ControlObjectWriter.ojy(c, header.Count, StringLookup.GetString(1159869827), 72);
                ControlObjectWriter.ojx(c, header.Option, StringLookup.GetString(1159869772), 73);
                ControlObjectWriter.ojx(c, header.Tier, StringLookup.GetString(1159869772), 74);
                ControlObjectWriter.ojx(c, header.Group, StringLookup.GetString(1159869772), 76);
                ControlObjectWriter.ole(c, header.Reference, 15);
                ControlObjectWriter.okw(c, (object)header.Marker, StringLookup.GetString(1159869827), 75);
                ControlObjectWriter.ojx(c, header.Symbol, StringLookup.GetString(1159869772), 77);
                ControlObjectWriter.ojy(c, header.Index, StringLookup.GetString(1159869827), 78);

                // Radius, Center and EndPoint close this layout. In the gtz() order they come
                // between the other points and doubles instead.
                ControlObjectWriter.ojw(c, header.Radius, StringLookup.GetString(1159859855), 50);
                ControlObjectWriter.ole(c, header.Center, 13);
                ControlObjectWriter.ole(c, header.EndPoint, 14);
            }
            else
            {
                // For versions failing CheckBoundary(R_13), doubles go through okb and colours
                // through olc. OffsetY and several later fields are written with code 0.
                ControlObjectWriter.okb(c, header.OffsetX, StringLookup.GetString(1159858483), 40);
                ControlObjectWriter.okb(c, header.OffsetY, StringLookup.GetString(1159858483), 0);
                if ((FeatureFlags2.gts))
                {
                    // With gts set, OffsetZ is derived as OffsetY / OffsetX: OffsetX 2 and OffsetY
                    // 10 give 5. A zero OffsetX yields 0.0 instead of the infinity or NaN that
                    // double division by zero would produce.
                    header.OffsetZ = !(header.OffsetX == 0.0) ? header.OffsetY / header.OffsetX : 0.0;
                }
                // OffsetZ is written only when gtw is set, so the value derived above can stay in
                // header without reaching the output.
                if (FeatureFlags2.gtw)
                {
                    ControlObjectWriter.okb(c, header.OffsetZ, StringLookup.GetString(1159858483), 0);
                }
                ControlObjectWriter.ole(c, header.Origin, 12);
                ControlObjectWriter.olc(c, header.PrimaryColor, 17);
                ControlObjectWriter.olc(c, header.SecondaryColor, 16);
                ControlObjectWriter.okb(c, header.ScaleX, StringLookup.GetString(1159858483), 51);
                ControlObjectWriter.okb(c, header.ScaleY, StringLookup.GetString(1159858483), 42);
                ControlObjectWriter.okb(c, header.ScaleZ, StringLookup.GetString(1159858483), 43);
                ControlObjectWriter.okb(c, header.Tolerance, StringLookup.GetString(1159858483), 44);
                ControlObjectWriter.omo(c, header.Mode, 71);
                if (BinaryWriter.tyx(DwgVersion.R_2000, c))
                {
                    ControlObjectWriter.ojx(c, header.Flag, StringLookup.GetString(1159869772), 281);
                }

                // In this layout the R_2007 block comes before the points and integer fields.
                // gue() forces Kind, Level and Extras.ljv the same way as in the gtz() layout.
                if (BinaryWriter.tyx(DwgVersion.R_2007, c))
                {
                    if (FeatureFlags2.gue())
                    {
                        header.Kind = Convert.ToChar(1);
                        header.Level = Convert.ToChar(1);
                        header.Extras.ljv = 250;
                    }
                    ControlObjectWriter.oke(c, header.Kind, StringLookup.GetString(1159766071), 292);
                    ControlObjectWriter.ojx(c, header.Level, StringLookup.GetString(1159869772), 282);

                    ControlObjectWriter.okb(c, header.Weight, StringLookup.GetString(1159858483), 141);
                    ControlObjectWriter.okb(c, header.Length, StringLookup.GetString(1159858483), 142);
                    ControlObjectWriter.ola(c, objectDataStreamStart, header.Extras, 63);
                }

                // The integer fields Code through Index are written here with oke, okd and omp,
                // not with the ojx and ojy used in the other two layouts. Code goes out under 0.
                ControlObjectWriter.ole(c, header.Anchor, 10);
                ControlObjectWriter.ole(c, header.Pivot, 11);
                ControlObjectWriter.oke(c, header.Code, StringLookup.GetString(1159766071), 0);
                ControlObjectWriter.okd(c, header.Count, StringLookup.GetString(1159869730), 72);
                ControlObjectWriter.oke(c, header.Option, StringLookup.GetString(1159766071), 73);
                ControlObjectWriter.omp(c, header.Tier, StringLookup.GetString(1159858490), 74);
                ControlObjectWriter.oke(c, header.Group, StringLookup.GetString(1159766071), 76);
                ControlObjectWriter.ole(c, header.Reference, 15);
                ControlObjectWriter.oke(c, header.Marker, StringLookup.GetString(1159766071), 75);
                ControlObjectWriter.oke(c, header.Symbol, StringLookup.GetString(1159766071), 77);
                ControlObjectWriter.okd(c, header.Index, StringLookup.GetString(1159869730), 78);
                ControlObjectWriter.okb(c, header.Radius, StringLookup.GetString(1159858483), 50);
                ControlObjectWriter.ole(c, header.Center, 13);
                ControlObjectWriter.ole(c, header.EndPoint, 14);
                // tyx(R_2000) adds Style under 0, Layer 65, colours 110 to 112, Ratio 146 and
                // Stride 79 here, instead of in a guc block.
                if (BinaryWriter.tyx(DwgVersion.R_2000, c))
                {
                    ControlObjectWriter.oke(c, header.Style, StringLookup.GetString(1159766071), 0);
                    ControlObjectWriter.oke(c, header.Layer, StringLookup.GetString(1159766071), 65);

                    ControlObjectWriter.olc(c, header.FillColor, 110);
                    ControlObjectWriter.olc(c, header.LineColor, 111);
                    ControlObjectWriter.olc(c, header.TextColor, 112);

                    ControlObjectWriter.okb(c, header.Ratio, StringLookup.GetString(1159858483), 146);
                    ControlObjectWriter.okd(c, header.Stride, StringLookup.GetString(1159869730), 79);
                }
                // Segments 60 and Sides 61 need tyx(R_2007) and follow the R_2000 fields.
                if (BinaryWriter.tyx(DwgVersion.R_2007, c))
                {
                    ControlObjectWriter.okd(c, header.Segments, StringLookup.GetString(1159869730), 60);
                    ControlObjectWriter.okd(c, header.Sides, StringLookup.GetString(1159869730), 61);
                }
                // olo runs only in this third layout; the R_13 layout reaches olm without it.
                ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);
            }

            // These guc blocks run after both non-gtz layouts, so both end with the Material,
            // Texture and Shading handles for R_2007, followed by the Finish and Coating handles
            // for R_2000.
            if (FeatureFlags2.guc(DwgVersion.R_2007, c))
            {
                ControlObjectWriter.okk(c, header.Material, StringLookup.GetString(1159883765), 4, 332);
                ControlObjectWriter.okk(c, header.Texture, StringLookup.GetString(1159861675), 5, 348);
                ControlObjectWriter.okk(c, header.Shading, StringLookup.GetString(1159883747), 3, 361);
            }

            if (FeatureFlags2.guc(DwgVersion.R_2000, c))
            {
                ControlObjectWriter.okk(c, header.Finish, StringLookup.GetString(1159884230), 5, 345);
                ControlObjectWriter.okk(c, header.Coating, StringLookup.GetString(1159884215), 5, 346);
            }
        }
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }
    /// <summary>
    /// Writes the icf frame record. An optional zqp field goes before or after the zqq count and
    /// its items. When gts is set, a loop then calls okm on objectDataEnd for each zqu slot.
    /// Finally the aaeu of up to zqt entries is written.
    /// </summary>
    public static int WriteFrameSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        FrameData header = b.Header.wfj.hze.icf;

        // zqp goes under 280 ahead of the count when gtz() holds and tyx(R_2000) passes.
        if (FeatureFlags2.gtz() && BinaryWriter.tyx(DwgVersion.R_2000, c))
            ControlObjectWriter.okd(c, header.zqp, StringLookup.GetString(1159869730), 280);

        if (FeatureFlags2.gtt)
        {
            // xx records the position Signer.zif reports for c before the count, and InitialSize
            // keeps zqq, so a change to zqq during omq can be detected.
            long xx = Signer.zif(c);
            var InitialSize = header.zqq;
            ControlObjectWriter.okc(c, header.zqq, StringLookup.GetString(1159869755), 0);
            ControlObjectWriter.omq(c, header, header.zqq);
            // If zqq no longer equals InitialSize after omq, Signer.zjc receives the saved
            // position and the count and items are written again with the new zqq. For example, a
            // zqq of 3 that becomes 5 is written a second time as 5, followed by its items.
            if (InitialSize != header.zqq)
            {
                Signer.zjc(c, xx);
                ControlObjectWriter.okc(c, header.zqq, StringLookup.GetString(1159869755), 0);
                ControlObjectWriter.omq(c, header, header.zqq);
            }
        }
        else
        {
            // Without gtt, the count and items are written once and zqq is not checked.
            ControlObjectWriter.okc(c, header.zqq, StringLookup.GetString(1159869755), 0);
            ControlObjectWriter.omq(c, header, header.zqq);
        }

        // When EnableCore is off and tyx(R_2000) passes, zqp goes under 280 after the items.
        if (!ModuleFeatureFlags.EnableCore && BinaryWriter.tyx(DwgVersion.R_2000, c)) ControlObjectWriter.okd(c, header.zqp, StringLookup.GetString(1159869730), 280);

        // olo runs before the loop below, which works only on objectDataEnd.
        ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);

        // The loop continues while Signer.zif(objectDataEnd) is below b.MinValue. It grows zqu
        // before each okm call and stops early when the current slot is still null afterwards.
        if (FeatureFlags2.gts)
        {
            int index = 0;
            while (Signer.zif(objectDataEnd) < b.MinValue)
            {
                if (index != 0)
                {
                    // On each pass the array is resized to (index + 1) * 8 slots: 8 for index 0,
                    // 16 for index 1, 24 for index 2. Array.Resize keeps existing entries and
                    // fills new slots with default values.
                    Array.Resize(ref header.zqu, (int)(index + 1) * 8);
                }
                else
                {
                    Array.Resize(ref header.zqu, 8);
                }

                ControlObjectWriter.okm(objectDataEnd, header.zqu[index], index, BinaryWriter.tyt);
                // A null slot ends the loop without being counted. For example, two filled slots
                // then a null one leave index at 2, so zqt becomes 2 while zqu holds 24 slots.
                if (header.zqu[index] == null)
                {
                    break;
                }

                index++;
            }

            // zqt is set only when gts is set. Otherwise it keeps whatever value the record
            // already held, and that value is used as the count below.
            header.zqt = (uint)index;
        }

        // gvd is called with zqt and 10000 before zqt is used as the count for the writes below.
        FeatureFlags2.gvd(header.zqt, 10000);
        // With rendering disabled, oko receives objectDataEnd, zqu, zqt converted to int, and 4.
        if (!ModuleFeatureFlags.EnableRendering)
            ControlObjectWriter.oko(objectDataEnd, header.zqu, (int)header.zqt, 4);
        // With EnableCore on, the aaeu of each of the first zqt entries goes to FieldWriter.qit
        // under 340. The Length check skips an empty array, but a nonempty zqu must hold at least
        // zqt non-null entries.
        if (ModuleFeatureFlags.EnableCore &&
            header.zqu.Length != 0)
        {
            for (var i = 0;
                i < (long)header.zqt;
                i++)
                FieldWriter.qit(header.zqu[i].aaeu, c, 340);
        }
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }

    /// <summary>
    /// Writes no fields for this record: only olk and olm run, with no olo between them.
    /// </summary>
    public static int WriteHeaderSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }

    /// <summary>
    /// Writes the icd series record. A name block depends on tyy(R_2007). A shared tail of counts,
    /// doubles and flags follows. Last come exactly three category records, each with its own list
    /// of bit-flag records.
    /// </summary>
    public static int WriteSeriesSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        ChartData header = b.Header.wfj.hze.icd;

        // When tyy(R_2007) holds, only acui is written, plus acus and acut.ujm if gub() is true.
        // Otherwise the full set from acup to acuw is written, with acuw going through
        // FeatureFlags2 helpers.
        if (BinaryWriter.tyy(DwgVersion.R_2007, c))
        {
            ControlObjectWriter.oli(c, header.acui, objectDataStreamStart, 3);
            if (FeatureFlags2.gub())
            {
                ControlObjectWriter.okk(c, header.acus, StringLookup.GetString(1159965427), 3);
                ControlObjectWriter.oli(c, header.acut.ujm, objectDataStreamStart, 300);
            }
        }
        else
        {
            ControlObjectWriter.ojx(c, header.acup, StringLookup.GetString(1159869772), 70);
            ControlObjectWriter.oli(c, header.acui, objectDataStreamStart, 3);
            ControlObjectWriter.okc(c, header.acuq, StringLookup.GetString(1159869755), 0);
            ControlObjectWriter.okc(c, header.acur, StringLookup.GetString(1159869755), 0);
            ControlObjectWriter.okk(c, header.acus, StringLookup.GetString(1159965427), 3);
            // acuw.ujk and acuw.ujl use the same lookup string with codes 90 and 91. ujm then goes
            // through gvl with objectDataStreamStart under 300.
            FeatureFlags2.guu(StringLookup.GetString(1159881791), header.acuw.ujk, c, 90);
            FeatureFlags2.guu(StringLookup.GetString(1159881791), header.acuw.ujl, c, 91);
            FeatureFlags2.gvl(c, objectDataStreamStart, header.acuw.ujm, 300);
        }
        // Both branches continue here with acuk 70, acuj 71, acul 40, acum 41 and the two flags
        // under 280 and 281.
        ControlObjectWriter.okd(c, header.acuk, StringLookup.GetString(1159869730), 70);
        ControlObjectWriter.okd(c, header.acuj, StringLookup.GetString(1159869730), 71);

        ControlObjectWriter.okb(c, header.acul, StringLookup.GetString(1159858483), 40);
        ControlObjectWriter.okb(c, header.acum, StringLookup.GetString(1159858483), 41);

        ControlObjectWriter.oke(c, header.acun, StringLookup.GetString(1159766071), 280);
        ControlObjectWriter.oke(c, header.acuo, StringLookup.GetString(1159766071), 281);

        // The category count is fixed at 3 and stored in acux before the loop, so acux does not
        // follow the length of acuy. acuy must hold at least three records for the loop to index.
        const int numAmmCategoryRecords = 3;
        header.acux = numAmmCategoryRecords;
        var aij = 0;
        for (aij = 0; aij < numAmmCategoryRecords; aij++)
        {
            var ammCategoryRecord = header.acuy[aij];

            // The first field of each category, znl, goes to objectDataEnd through omt rather than
            // to c.
            ControlObjectWriter.omt(objectDataEnd, ammCategoryRecord.znl, StringLookup.GetString(1159882849), 5, 7);
            ControlObjectWriter.onj(c, ammCategoryRecord.znm, StringLookup.GetString(1159858483), 140);
            ControlObjectWriter.okd(c, ammCategoryRecord.znn, StringLookup.GetString(1159869730), 170);
            ControlObjectWriter.onk(c, objectDataStreamStart, ammCategoryRecord.zno, 62);
            ControlObjectWriter.onk(c, objectDataStreamStart, ammCategoryRecord.znp, 63);
            ControlObjectWriter.oke(c, ammCategoryRecord.znq, StringLookup.GetString(1159766071), 283);
            // znr is set to 6 for every category, whatever the number of entries zns actually
            // holds; the inner loop runs over zns.Length.
            var aik = 6;
            ammCategoryRecord.znr = (uint)aik;
            for (var i = 0; i < ammCategoryRecord.zns.Length; i++)
            {
                var ammBitFlagRecord = ammCategoryRecord.zns[i];
                // The codes step with the entry index: entry 0 uses 274, 28 and 64, and entry 2
                // uses 276, 30 and 66. Six entries therefore end at 279, 33 and 69.
                ControlObjectWriter.okx(c, (object)ammBitFlagRecord.tjt, StringLookup.GetString(1159869730), 274 + i);
                ControlObjectWriter.oke(c, ammBitFlagRecord.tju, StringLookup.GetString(1159766071), 28 + i);
                ControlObjectWriter.onk(c, objectDataStreamStart, ammBitFlagRecord.tjv, 64 + i);
            }

            // For R_2007, each category adds znt 90, znu 91, and znv through gvo, which takes
            // objectDataStreamStart and not c.
            if (VersionCheck.tjh(DwgVersion.R_2007, c))
            {
                ControlObjectWriter.okc(c, ammCategoryRecord.znt, StringLookup.GetString(1159869755), 90);
                ControlObjectWriter.okc(c, ammCategoryRecord.znu, StringLookup.GetString(1159869755), 91);
                FeatureFlags2.gvo(objectDataStreamStart, ammCategoryRecord.znv, 1);
            }
        }

        ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }

    /// <summary>
    /// Writes the icb axis record after a ChartSetup.pqy call on c and b. yfb goes out in one of
    /// two positions, chosen by version.
    /// </summary>
    public static int WriteAxisSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        AxisData header = b.Header.wfj.hze.icb;

        ChartSetup.pqy(c, b);
        ControlObjectWriter.okd(c, header.yfa, StringLookup.GetString(1159869730), 70);
        // For versions passing CheckBoundary(R_2007), yfb goes through oki under 300. Further
        // down, when tyx(R_2007) holds, it goes through oli under 0.
        if (TextHelper.CheckBoundary(DwgVersion.R_2007, c))
        {
            ControlObjectWriter.oki(c, header.yfb, 300);
        }
        ControlObjectWriter.okb(c, header.yfc, StringLookup.GetString(1159858483), 140);
        ControlObjectWriter.okb(c, header.yfd, StringLookup.GetString(1159858483), 141);
        ControlObjectWriter.oke(c, header.yfe, StringLookup.GetString(1159766071), 290);

        if (BinaryWriter.tyx(DwgVersion.R_2007, c))
        {
            // With EnableRendering, objectDataStreamStart is reassigned from c and b.Terminator is
            // set to character code 1 before oli. olo and olm then receive this reassigned value.
            if (ModuleFeatureFlags.EnableRendering)
            {
                objectDataStreamStart = c;
                b.Terminator = Convert.ToChar(1);
            }
            ControlObjectWriter.oli(c, header.yfb, objectDataStreamStart, 0);
        }

        ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }
    /// <summary>
    /// Writes the ibr layout record in this order: a version-gated count, a long run of shorts,
    /// doubles and flags, the oez triple in one of two forms, and version-gated trailing shorts.
    /// Four handles come after olo.
    /// </summary>
    public static int WriteLayoutSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        LayoutData header = b.Header.wfj.hze.ibr;
        // For R_2010, odt goes under 179. When gue() is true it is first forced to 2. After
        // writing, it is passed to gvd with 10.
        if (VersionCheck.tjh(DwgVersion.R_2010, c))
        {
            if (FeatureFlags2.gue())
            {
                header.odt = 2;
            }
            ControlObjectWriter.okd(c, header.odt, StringLookup.GetString(1159869730), 179);
            FeatureFlags2.gvd(header.odt, 10);
        }
        // The codes in this run do not ascend (170, 171, 172, 90, 40, 41, 173 and so on). The
        // written order is the statement order, so moving a line changes the output.
        ControlObjectWriter.okd(c, header.odu, StringLookup.GetString(1159869730), 170);
        ControlObjectWriter.okd(c, header.odv, StringLookup.GetString(1159869730), 171);
        ControlObjectWriter.okd(c, header.odw, StringLookup.GetString(1159869730), 172);
        ControlObjectWriter.okc(c, header.odx, StringLookup.GetString(1159869755), 90);
        ControlObjectWriter.okb(c, header.ody, StringLookup.GetString(1159858483), 40);
        ControlObjectWriter.okb(c, header.odz, StringLookup.GetString(1159858483), 41);
        ControlObjectWriter.okd(c, header.oea, StringLookup.GetString(1159869730), 173);
        // oeb, oer and oey go through ola with objectDataStreamStart under 91, 93 and 94; the
        // plain values around them are written to c alone.
        ControlObjectWriter.ola(c, objectDataStreamStart, header.oeb, 91);
        ControlObjectWriter.okc(c, (uint)header.oed, StringLookup.GetString(1159869755), 92);
        ControlObjectWriter.oke(c, header.oee, StringLookup.GetString(1159766071), 290);
        ControlObjectWriter.okb(c, header.oeg, StringLookup.GetString(1159858483), 42);
        ControlObjectWriter.oke(c, header.oef, StringLookup.GetString(1159766071), 291);
        ControlObjectWriter.okb(c, header.oeh, StringLookup.GetString(1159858483), 43);
        ControlObjectWriter.oli(c, header.oei, objectDataStreamStart, 3);
        ControlObjectWriter.okb(c, header.oek, StringLookup.GetString(1159858483), 44);
        ControlObjectWriter.oli(c, header.oel, objectDataStreamStart, 300);
        ControlObjectWriter.okd(c, header.oen, StringLookup.GetString(1159869730), 174);
        ControlObjectWriter.okd(c, header.oeo, StringLookup.GetString(1159869730), 178);
        ControlObjectWriter.okd(c, header.oep, StringLookup.GetString(1159869730), 175);
        ControlObjectWriter.okd(c, header.oeq, StringLookup.GetString(1159869730), 176);
        ControlObjectWriter.ola(c, objectDataStreamStart, header.oer, 93);
        ControlObjectWriter.okb(c, header.oes, StringLookup.GetString(1159858483), 45);
        ControlObjectWriter.oke(c, header.oet, StringLookup.GetString(1159766071), 292);
        // oev is written under 297 when oeu is nonzero or c.LeftNode as an int is at least 27.
        // Inside this block, gtw sets oeu to character code 1 and passes it with a lookup string
        // to FieldWriter.qkd.
        if (header.oeu != 0 || (int)c.LeftNode >= 27)
        {
            ControlObjectWriter.oke(c, header.oev, StringLookup.GetString(1159766071), 297);
            if (FeatureFlags2.gtw)
            {
                header.oeu = Convert.ToChar(1);
                FieldWriter.qkd(StringLookup.GetString(1159964954), header.oeu, c);
            }
        }
        ControlObjectWriter.okb(c, header.oew, StringLookup.GetString(1159858483), 46);
        ControlObjectWriter.ola(c, objectDataStreamStart, header.oey, 94);
        // With gtw set, oez is written as one value through FieldWriter.qiz. Otherwise its parts
        // adjr, adjs and adjt go out separately under 47, 49 and 140.
        if (FeatureFlags2.gtw)
        {
            FieldWriter.qiz(c, header.oez, StringLookup.GetString(1159882562));
        }
        else
        {
            ControlObjectWriter.okb(c, header.oez.adjr, StringLookup.GetString(1159858483), 47);
            ControlObjectWriter.okb(c, header.oez.adjs, StringLookup.GetString(1159858483), 49);
            ControlObjectWriter.okb(c, header.oez.adjt, StringLookup.GetString(1159858483), 140);
        }
        ControlObjectWriter.oke(c, header.ofa, StringLookup.GetString(1159766071), 293);
        ControlObjectWriter.okb(c, header.ofb, StringLookup.GetString(1159858483), 141);
        ControlObjectWriter.oke(c, header.ofc, StringLookup.GetString(1159766071), 294);
        ControlObjectWriter.okd(c, header.ofd, StringLookup.GetString(1159869730), 177);
        ControlObjectWriter.okb(c, header.ofe, StringLookup.GetString(1159858483), 142);
        ControlObjectWriter.oke(c, header.off, StringLookup.GetString(1159766071), 295);
        ControlObjectWriter.oke(c, header.ofg, StringLookup.GetString(1159766071), 296);
        ControlObjectWriter.okb(c, header.ofh, StringLookup.GetString(1159858483), 143);
        // The R_2010 tail writes ofi, ofj and ofk with codes 271, 273 and 272, in that order.
        if (VersionCheck.tjh(DwgVersion.R_2010, c))
        {
            ControlObjectWriter.okd(c, header.ofi, StringLookup.GetString(1159869730), 271);
            ControlObjectWriter.okd(c, header.ofj, StringLookup.GetString(1159869730), 273);
            ControlObjectWriter.okd(c, header.ofk, StringLookup.GetString(1159869730), 272);
        }
        // The four handles 340 to 343 are written after olo, unlike most fields in this file,
        // which come before it.
        ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);
        ControlObjectWriter.okk(c, header.oec, StringLookup.GetString(1159883223), 5, 340);
        ControlObjectWriter.okk(c, header.oej, StringLookup.GetString(1159882815), 5, 341);
        ControlObjectWriter.okk(c, header.oem, StringLookup.GetString(1159882849), 5, 342);
        ControlObjectWriter.okk(c, header.oex, StringLookup.GetString(1159882556), 5, 343);
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }

    /// <summary>
    /// Writes the ibl label record: aacg under 280 and aach under 1 through oli, then olo and olm.
    /// </summary>
    public static int WriteLabelSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        LabelData header = b.Header.wfj.hze.ibl;
        ControlObjectWriter.ojx(c, header.aacg, StringLookup.GetString(1159869772), 280);
        ControlObjectWriter.oli(c, header.aach, objectDataStreamStart, 1);
        ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }
    /// <summary>
    /// Writes no fields: only olk and olm run, as in WriteHeaderSection.
    /// </summary>
    public static int WriteEmptySection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }
    /// <summary>
    /// Writes the ice view record in one of two layouts split at R_2010, after optionally seeding
    /// defaults. The older layout returns 64 early when hlb lies outside -360 to 360.
    /// </summary>
    public static int WriteViewSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        ViewData header = b.Header.wfj.hze.ice;

        // When tyy(R_2007) holds and gts is set, hlb and hlh are set to 1.0, and hlj, hlr, hll,
        // hln and hmb to 1, 3, 6, 2 and 1. These values replace what the record held before
        // anything is written.
        if (BinaryWriter.tyy(DwgVersion.R_2007, c) && FeatureFlags2.gts)
        {
            header.hlb = 1.0;
            header.hlh = 1.0;
            header.hlj = 1;
            header.hlr = 3;
            header.hll = 6;
            header.hln = 2;
            header.hmb = 1;

            // Inside that block, tyx(R_2010) also sets hjx to character code 1 and the eight
            // fields hlc, hlg, hli, hlk, hlm, hlo, hlq and hls to 1.
            if (BinaryWriter.tyx(DwgVersion.R_2010, c))
            {
                header.hjx = Convert.ToChar(1);
                header.hlc = 1;
                header.hlg = 1;
                header.hli = 1;
                header.hlk = 1;
                header.hlm = 1;
                header.hlo = 1;
                header.hlq = 1;
                header.hls = 1;
            }
        }
        // Both layouts begin with hju under 2 through oli and hjv under 70.
        ControlObjectWriter.oli(c, header.hju, objectDataStreamStart, 2);
        ControlObjectWriter.okc(c, header.hjv, StringLookup.GetString(1159869755), 70);

        // The layout for versions before R_2010 writes each value once. The layout further down writes each
        // value followed by a 176 flag (or 175 or 177).
        if (TextHelper.CheckBoundary(DwgVersion.R_2010, c))
        {
            ControlObjectWriter.okc(c, header.hjy, StringLookup.GetString(1159869755), 71);
            ControlObjectWriter.okc(c, header.hka, StringLookup.GetString(1159869755), 72);
            ControlObjectWriter.okc(c, header.hkc, StringLookup.GetString(1159869755), 73);
            if (FeatureFlags2.gtz())
                ControlObjectWriter.okc(c, header.hki, StringLookup.GetString(1159869755), 90);
            ControlObjectWriter.okb(c, header.hke, StringLookup.GetString(1159858483), 40);
            ControlObjectWriter.okb(c, header.hkg, StringLookup.GetString(1159858483), 41);
            FeatureFlags2.gtz();
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hkk, 63);
            ControlObjectWriter.okc(c, header.hki, StringLookup.GetString(1159869755), 0);
            ControlObjectWriter.okc(c, header.hkm, StringLookup.GetString(1159869755), 74);
            ControlObjectWriter.okc(c, header.hko, StringLookup.GetString(1159869755), 91);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hkq, 64);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hks, 65);
            ControlObjectWriter.okc(c, header.hku, StringLookup.GetString(1159869755), 75);
            if (FeatureFlags2.gtz())
                ControlObjectWriter.okd(c, header.hkz, StringLookup.GetString(1159869730), 175);
            ControlObjectWriter.okb(c, header.hlb, StringLookup.GetString(1159858483), 42);
            // Right after hlb is written, a value outside -360 to 360 is reset to 0 and the method
            // returns 64, skipping the remaining fields, olo and olm. For example, 400 stops here,
            // while -360 and 360 pass.
            if (header.hlb < -360 || header.hlb > 360)
            {
                header.hlb = 0;
                return 64;
            }

            ControlObjectWriter.okc(c, header.hld, StringLookup.GetString(1159869755), 92);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hlf, 66);
            ControlObjectWriter.okb(c, header.hlh, StringLookup.GetString(1159858483), 43);
            ControlObjectWriter.okc(c, header.hlj, StringLookup.GetString(1159869730), 76);
            ControlObjectWriter.okc(c, header.hll, StringLookup.GetString(1159869730), 77);
            ControlObjectWriter.okc(c, header.hln, StringLookup.GetString(1159869755), 78);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hlp, 67);
            ControlObjectWriter.okc(c, header.hlr, StringLookup.GetString(1159869730), 79);
            ControlObjectWriter.ojx(c, (object)header.hlt, StringLookup.GetString(1159869772), 170);
            ControlObjectWriter.okc(c, header.hlv, StringLookup.GetString(1159869730), 171);
            // gvd is called with hlv and 5000 right after hlv is written; the R_2010 layout does
            // the same.
            FeatureFlags2.gvd(header.hlv, 5000);
            ControlObjectWriter.oke(c, header.hlx, StringLookup.GetString(1159766071), 290);
            ControlObjectWriter.okc(c, header.hlz, StringLookup.GetString(1159869730), 174);
            ControlObjectWriter.okc(c, header.hmb, StringLookup.GetString(1159869730), 93);
            ControlObjectWriter.okc(c, header.hmg, StringLookup.GetString(1159869755), 173);
            ControlObjectWriter.okb(c, header.hme, StringLookup.GetString(1159858483), 44);
            // Within this layout, hmi under 45 is added for versions passing tjh(R_2007).
            if (VersionCheck.tjh(DwgVersion.R_2007, c))
                ControlObjectWriter.okb(c, header.hmi, StringLookup.GetString(1159858483), 45);
        }

        // The newer layout pairs each value with its own flag field, mostly under code 176. Only
        // one of this branch and the one above runs for a given version.
        if (VersionCheck.tjh(DwgVersion.R_2010, c))
        {
            // With gtt set, hjw is forced to 2 before it is written under 177.
            if (FeatureFlags2.gtt)
                header.hjw = 2;
            ControlObjectWriter.okd(c, header.hjw, StringLookup.GetString(1159869730), 177);
            ControlObjectWriter.oke(c, header.hjx, StringLookup.GetString(1159766071), 291);
            ControlObjectWriter.okc(c, header.hjy, StringLookup.GetString(1159869755), 71);
            ControlObjectWriter.okd(c, header.hjz, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hka, StringLookup.GetString(1159869755), 72);
            ControlObjectWriter.okd(c, header.hkb, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hkc, StringLookup.GetString(1159869755), 73);
            ControlObjectWriter.okd(c, header.hkd, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hki, StringLookup.GetString(1159869730), 90);
            ControlObjectWriter.okd(c, header.hkj, StringLookup.GetString(1159869730), 0);
            ControlObjectWriter.okb(c, header.hke, StringLookup.GetString(1159858483), 40);
            ControlObjectWriter.okd(c, header.hkf, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okb(c, header.hkg, StringLookup.GetString(1159858483), 41);
            ControlObjectWriter.okd(c, header.hkh, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hkk, 63);
            ControlObjectWriter.okd(c, header.hkl, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hkm, StringLookup.GetString(1159869755), 74);
            ControlObjectWriter.okd(c, header.hkn, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hko, StringLookup.GetString(1159869755), 91);
            ControlObjectWriter.okd(c, header.hkp, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hkq, 64);
            ControlObjectWriter.okd(c, header.hkr, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hks, 65);
            ControlObjectWriter.okd(c, header.hkt, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hku, StringLookup.GetString(1159869755), 75);
            ControlObjectWriter.okd(c, header.hky, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okd(c, header.hkz, StringLookup.GetString(1159869730), 175);
            ControlObjectWriter.okd(c, header.hla, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okb(c, header.hlb, StringLookup.GetString(1159858483), 42);
            ControlObjectWriter.okd(c, header.hlc, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hld, StringLookup.GetString(1159869755), 92);
            ControlObjectWriter.okd(c, header.hle, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hlf, 66);
            ControlObjectWriter.okd(c, header.hlg, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okb(c, header.hlh, StringLookup.GetString(1159858483), 43);
            ControlObjectWriter.okd(c, header.hli, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hlj, StringLookup.GetString(1159869730), 76);
            ControlObjectWriter.okd(c, header.hlk, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hll, StringLookup.GetString(1159869755), 77);
            ControlObjectWriter.okd(c, header.hlm, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hln, StringLookup.GetString(1159869755), 78);
            ControlObjectWriter.okd(c, header.hlo, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okd(c, header.hlo, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.ola(c, objectDataStreamStart, header.hlp, 67);
            ControlObjectWriter.okd(c, header.hlq, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hlr, StringLookup.GetString(1159869730), 79);
            ControlObjectWriter.okd(c, header.hls, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.ojx(c, (object)header.hlt, StringLookup.GetString(1159869772), 170);
            ControlObjectWriter.okd(c, header.hlu, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hlv, StringLookup.GetString(1159869730), 171);
            FeatureFlags2.gvd(header.hlv, 5000);
            ControlObjectWriter.okd(c, header.hlw, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.oke(c, header.hlx, StringLookup.GetString(1159766071), 290);
            ControlObjectWriter.okd(c, header.hly, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hmb, StringLookup.GetString(1159869730), 93);
            ControlObjectWriter.okd(c, header.hmc, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okc(c, header.hmg, StringLookup.GetString(1159869730), 173);
            ControlObjectWriter.okd(c, header.hmh, StringLookup.GetString(1159869730), 176);
            ControlObjectWriter.okb(c, header.hme, StringLookup.GetString(1159858483), 44);
            ControlObjectWriter.okd(c, header.hmf, StringLookup.GetString(1159869730), 176);
        }

        // After either layout, gtz() adds hjx under 291 when tyy(R_2007) holds, and then hmi under
        // 45.
        if (FeatureFlags2.gtz())
        {
            if (BinaryWriter.tyy(DwgVersion.R_2007, c))
                ControlObjectWriter.oke(c, header.hjx, StringLookup.GetString(1159766071), 291);
            ControlObjectWriter.okb(c, header.hmi, StringLookup.GetString(1159858483), 45);
        }

        ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }
    /// <summary>
    /// Writes the ibq text record. Two names come first, then a fixed sequence in which kdf takes a
    /// value with three codes and kdh takes a value with seven codes plus the starting cursor. For
    /// R_2007, six more values go through FeatureFlags2.gut.
    /// </summary>
    public static int WriteTextSection(string a, ParsedRecord2 b, StreamCursor c, DecodeState d, DwgObjectType e)
    {
        var qfc = 0;
        var objectDataEnd = new StreamCursor();
        StreamCursor objectDataStreamStart = c;
        ControlObjectWriter.olk(c, objectDataEnd, objectDataStreamStart, b, a);

        TextData header = b.Header.wfj.hze.ibq;

        ControlObjectWriter.oli(c, header.iqz, objectDataStreamStart, 1);
        ControlObjectWriter.oli(c, header.ira, objectDataStreamStart, 2);
        // kdf receives c, a value and three codes: irb uses 70, 40 and 90, and irc on the next
        // line uses 71, 41 and 91.
        kdf(c, header.irb, 70, 40, 90);
        kdf(c, header.irc, 71, 41, 91);
        // kdh receives c, objectDataStreamStart, a value and seven codes. For ird these are 42,
        // 72, 3, 73, 74, 75 and 43, and later groups shift each code to a new value.
        kdh(c, objectDataStreamStart, header.ird, 42, 72, 3, 73, 74, 75, 43);
        if (FeatureFlags2.gtz())
            VersionCheck.tjh(DwgVersion.R_2007, c);

        kdf(c, header.irf, 76, 45, 92);
        // ire is written under 44 only when gtz() holds. It is then written under 0 in every case,
        // after irg.
        if (FeatureFlags2.gtz())
            ControlObjectWriter.okb(c, header.ire, StringLookup.GetString(1159858483), 44);
        kdh(c, objectDataStreamStart, header.irg, 46, 77, 4, 78, 79, 170, 47);
        ControlObjectWriter.okb(c, header.ire, StringLookup.GetString(1159858483), 0);
        kdh(c, objectDataStreamStart, header.irh, 48, 171, 6, 172, 173, 174, 49);
        ControlObjectWriter.okb(c, header.iri, StringLookup.GetString(1159858483), 140);
        kdh(c, objectDataStreamStart, header.irj, 141, 175, 7, 176, 177, 178, 142);
        kdh(c, objectDataStreamStart, header.irk, 143, 179, 8, 270, 271, 272, 144);
        ControlObjectWriter.okb(c, header.irl, StringLookup.GetString(1159858483), 145);
        kdh(c, objectDataStreamStart, header.irm, 146, 273, 9, 274, 275, 276, 147);

        // For tjh(R_2007), six values go through gut with codes 148, 149, 468, 93, 94 and 282.
        // irx, iry and irz are cast to double first.
        if (VersionCheck.tjh(DwgVersion.R_2007, c))
        {
            FeatureFlags2.gut(StringLookup.GetString(1159882180), header.iru, c, 148);
            FeatureFlags2.gut(StringLookup.GetString(1159882199), header.irv, c, 149);
            FeatureFlags2.gut(StringLookup.GetString(1159882239), header.irw, c, 468);
            FeatureFlags2.gut(StringLookup.GetString(1159881738), (double)header.irx, c, 93);
            FeatureFlags2.gut(StringLookup.GetString(1159881747), (double)header.iry, c, 94);
            FeatureFlags2.gut(StringLookup.GetString(1159881791), (double)header.irz, c, 282);
        }

        ControlObjectWriter.olo(c, objectDataEnd, objectDataStreamStart, b, d);
        return qfc = ControlObjectWriter.olm(c, objectDataEnd, objectDataStreamStart, b, d, qfc);
    }
}
