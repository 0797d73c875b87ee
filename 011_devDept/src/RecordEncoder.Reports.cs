internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Writes one record's configuration block field by field into the context. The format version
    /// carried in context decides which fields go out, which Emitter helper writes each one, and in
    /// what order. The same field can be written by several version-gated groups with different
    /// helpers. The common header comes first, then the handle stream, then the gated groups in the
    /// fixed sequence below, and the result of saveSimpleEntity is returned unchanged.
    /// </summary>
    public static int WriteFullReport(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType type)
    {
        // The handle context starts empty here, unlike WriteSummaryReport, which builds it from
        // the caller's context; it is only handed to the header writer and the handle-stream
        // writer.
        WriteContext handleContext = new WriteContext();
        // mainContext is assigned straight from context, so the header writer receives the
        // caller's context both as its first argument and as the main context.
        WriteContext mainContext = context;
        // The common header is emitted before any block field, so it has to stay ahead of every
        // gated group below.
        Emitter.saveObjectCommonData(context, record, name, type, handleContext, mainContext);
        // Every field written in this method comes from this one block, reached through the
        // record's Entries.Value.Table.Section20 path.
        ConfigBlock4 block = record.Entries.Value.Table.Section20;
        if (FeatureFlags.flagForExtractDwg())
        {
            // Copying Grade into ExtractInfo.DictionaryHandle has to happen before the next call,
            // because ExtractInfo is handed to it by reference; when the flag is off, whatever
            // DictionaryHandle already holds is passed instead.
            block.ExtractInfo.DictionaryHandle = block.Grade;
        }

        // ExtractInfo is passed by ref, so the callee sees the handle set just above, and any
        // change it makes lands in block.ExtractInfo.
        FeatureFlags.saveObjectHandleHandlesStream(record, context, handleContext, font, ref block.ExtractInfo);

        // Each call here pairs a field with a string resource and a trailing number; the
        // Release13–Release14 group below repeats most of these pairings and differs mainly in
        // which Emitter helpers it calls.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            // Handle-like fields in this group go through saveHandle, while the matching lines in
            // the next group use saveHandleDwg with identical strings and numbers.
            Emitter.saveHandle(StringResources.GetString(922912332), block.LeftBracket, context, 71);
            Emitter.saveHandle(StringResources.GetString(922912319), block.RightBracket, context, 72);
            Emitter.saveHandle(StringResources.GetString(922912306), block.LeftParen, context, 73);
            Emitter.saveHandle(StringResources.GetString(922912293), block.RightParen, context, 74);
            Emitter.saveHandle(StringResources.GetString(922912280), block.Comma, context, 75);
            Emitter.saveHandle(StringResources.GetString(922912267), block.Colon, context, 76);
            Emitter.saveHandle(StringResources.GetString(922912254), block.Semicolon, context, 170);
            Emitter.saveHandle(StringResources.GetString(922912241), block.Dot, context, 172);
            Emitter.saveHandle(StringResources.GetString(922912227), block.Dash, context, 173);
            Emitter.saveHandle(StringResources.GetString(922912214), block.Plus, context, 174);
            Emitter.saveHandle(StringResources.GetString(922912201), block.Star, context, 175);
            // Every saveBangByteDwg call in this method passes the same extra string resource
            // before its number.
            Emitter.saveBangByteDwg(StringResources.GetString(922912187), block.ColumnWidth, context, StringResources.GetString(922894083), 171);
            Emitter.saveBangByteDwg(StringResources.GetString(922912173), block.RowHeight, context, StringResources.GetString(922894083), 78);
            Emitter.saveHandle(StringResources.GetString(922912160), block.Separator, context, 281);
            Emitter.saveHandle(StringResources.GetString(922912147), block.Terminator, context, 282);
            Emitter.saveBangByteDwg(StringResources.GetString(922912134), block.OffsetX, context, StringResources.GetString(922894083), 283);
            Emitter.saveBangByteDwg(StringResources.GetString(922912120), block.OffsetY, context, StringResources.GetString(922894083), 280);
            Emitter.saveBangByteDwg(StringResources.GetString(922912106), block.OffsetZ, context, StringResources.GetString(922894083), 287);
            Emitter.saveHandle(StringResources.GetString(922912093), block.Escape, context, 288);
            Emitter.saveBangByteDwg(StringResources.GetString(922912080), block.RefCount, context, StringResources.GetString(922894083), 284);
            Emitter.saveBangByteDwg(StringResources.GetString(922912066), block.Margin, context, StringResources.GetString(922894083), 285);
            Emitter.saveBangByteDwg(StringResources.GetString(922912052), block.Spacing, context, StringResources.GetString(922894083), 286);
            Emitter.saveBangByteDwg(StringResources.GetString(922912037), block.AppFlags, context, StringResources.GetString(922894083), 77);
            // Tabs through Outset go through saveHandleRef here; the next group writes the same
            // six fields with saveBangDwg.
            Emitter.saveHandleRef(StringResources.GetString(922912024), block.Tabs, context, 270);
            Emitter.saveHandleRef(StringResources.GetString(922912010), block.Repeat, context, 275);
            Emitter.saveHandleRef(StringResources.GetString(922911995), block.Gap, context, 271);
            Emitter.saveHandleRef(StringResources.GetString(922911982), block.Border, context, 272);
            Emitter.saveHandleRef(StringResources.GetString(922911968), block.Inset, context, 273);
            Emitter.saveHandleRef(StringResources.GetString(922911954), block.Outset, context, 274);
            // The doubles from Scale to Sharpness use saveDouble here and saveDoubleDwg in every
            // other group that writes them.
            Emitter.saveDouble(context, StringResources.GetString(922911939), block.Scale, 40);
            Emitter.saveDouble(context, StringResources.GetString(922911924), block.Rotation, 41);
            Emitter.saveDouble(context, StringResources.GetString(922911911), block.Pitch, 42);
            Emitter.saveDouble(context, StringResources.GetString(922911898), block.Yaw, 43);
            Emitter.saveDouble(context, StringResources.GetString(922911885), block.Roll, 44);
            Emitter.saveDouble(context, StringResources.GetString(922911872), block.Fov, 45);
            Emitter.saveDouble(context, StringResources.GetString(922911859), block.Near, 46);
            Emitter.saveDouble(context, StringResources.GetString(922911846), block.Far, 47);
            Emitter.saveDouble(context, StringResources.GetString(922911834), block.Aspect, 48);
            Emitter.saveDouble(context, StringResources.GetString(922911822), block.Opacity, 140);
            Emitter.saveDouble(context, StringResources.GetString(922911809), block.Brightness, 141);
            Emitter.saveDouble(context, StringResources.GetString(922911796), block.Contrast, 142);
            Emitter.saveDouble(context, StringResources.GetString(922911783), block.Saturation, 143);
            Emitter.saveDouble(context, StringResources.GetString(922911769), block.Hue, 144);
            Emitter.saveDouble(context, StringResources.GetString(922911755), block.Tint, 145);
            Emitter.saveDouble(context, StringResources.GetString(922911742), block.Speed, 146);
            Emitter.saveDouble(context, StringResources.GetString(922911728), block.Sharpness, 147);
            // Title through ColorIndex carry the numbers 3 to 7; the next group writes the same
            // five with saveInt as well.
            Emitter.saveInt(StringResources.GetString(922911715), block.Title, context, 3);
            Emitter.saveInt(StringResources.GetString(922911701), block.Description, context, 4);
            Emitter.saveInt(StringResources.GetString(922911686), block.Author, context, 5);
            Emitter.saveInt(StringResources.GetString(922911671), block.Version, context, 6);
            Emitter.saveInt(StringResources.GetString(922911655), block.ColorIndex, context, 7);
            // Numbers 176 to 178 carry Retries, Delay and Interval here, whereas the next group
            // and the Release2000 group put BodyStyle, CaptionStyle and FooterStyle under those
            // same numbers.
            Emitter.saveBangByteDwg(StringResources.GetString(922911639), block.Retries, context, StringResources.GetString(922894083), 176);
            Emitter.saveBangByteDwg(StringResources.GetString(922911623), block.Delay, context, StringResources.GetString(922894083), 177);
            Emitter.saveBangByteDwg(StringResources.GetString(922911607), block.Interval, context, StringResources.GetString(922894083), 178);
        }

        // Mirrors the group above field for field and number for number, switching to the Dwg
        // helpers; for example, LeftBracket still goes with 71 but through saveHandleDwg.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            Emitter.saveHandleDwg(StringResources.GetString(922912332), block.LeftBracket, context, 71);
            Emitter.saveHandleDwg(StringResources.GetString(922912319), block.RightBracket, context, 72);
            Emitter.saveHandleDwg(StringResources.GetString(922912306), block.LeftParen, context, 73);
            Emitter.saveHandleDwg(StringResources.GetString(922912293), block.RightParen, context, 74);
            Emitter.saveHandleDwg(StringResources.GetString(922912280), block.Comma, context, 75);
            Emitter.saveHandleDwg(StringResources.GetString(922912267), block.Colon, context, 76);
            Emitter.saveHandleDwg(StringResources.GetString(922912254), block.Semicolon, context, 170);
            Emitter.saveHandleDwg(StringResources.GetString(922912241), block.Dot, context, 172);
            Emitter.saveHandleDwg(StringResources.GetString(922912227), block.Dash, context, 173);
            Emitter.saveHandleDwg(StringResources.GetString(922912214), block.Plus, context, 174);
            Emitter.saveHandleDwg(StringResources.GetString(922912201), block.Star, context, 175);
            Emitter.saveBangByteDwg(StringResources.GetString(922912187), block.ColumnWidth, context, StringResources.GetString(922894083), 171);
            Emitter.saveBangByteDwg(StringResources.GetString(922912173), block.RowHeight, context, StringResources.GetString(922894083), 78);
            Emitter.saveHandleDwg(StringResources.GetString(922912160), block.Separator, context, 281);
            Emitter.saveHandleDwg(StringResources.GetString(922912147), block.Terminator, context, 282);
            Emitter.saveBangByteDwg(StringResources.GetString(922912134), block.OffsetX, context, StringResources.GetString(922894083), 283);
            Emitter.saveBangByteDwg(StringResources.GetString(922912120), block.OffsetY, context, StringResources.GetString(922894083), 280);
            Emitter.saveBangByteDwg(StringResources.GetString(922912106), block.OffsetZ, context, StringResources.GetString(922894083), 287);
            Emitter.saveHandleDwg(StringResources.GetString(922912093), block.Escape, context, 288);
            Emitter.saveBangByteDwg(StringResources.GetString(922912080), block.RefCount, context, StringResources.GetString(922894083), 284);
            Emitter.saveBangByteDwg(StringResources.GetString(922912066), block.Margin, context, StringResources.GetString(922894083), 285);
            Emitter.saveBangByteDwg(StringResources.GetString(922912052), block.Spacing, context, StringResources.GetString(922894083), 286);
            Emitter.saveBangByteDwg(StringResources.GetString(922912037), block.AppFlags, context, StringResources.GetString(922894083), 77);
            // Tabs, Repeat, Gap, Border, Inset and Outset go through saveBangDwg here, with 270,
            // 275 and 271 to 274 in the same order as above.
            Emitter.saveBangDwg(StringResources.GetString(922912024), block.Tabs, context, 270);
            Emitter.saveBangDwg(StringResources.GetString(922912010), block.Repeat, context, 275);
            Emitter.saveBangDwg(StringResources.GetString(922911995), block.Gap, context, 271);
            Emitter.saveBangDwg(StringResources.GetString(922911982), block.Border, context, 272);
            Emitter.saveBangDwg(StringResources.GetString(922911968), block.Inset, context, 273);
            Emitter.saveBangDwg(StringResources.GetString(922911954), block.Outset, context, 274);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911939), block.Scale, 40);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911924), block.Rotation, 41);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911911), block.Pitch, 42);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911898), block.Yaw, 43);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911885), block.Roll, 44);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911872), block.Fov, 45);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911859), block.Near, 46);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911846), block.Far, 47);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911834), block.Aspect, 48);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911822), block.Opacity, 140);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911809), block.Brightness, 141);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911796), block.Contrast, 142);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911783), block.Saturation, 143);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911769), block.Hue, 144);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911755), block.Tint, 145);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911742), block.Speed, 146);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911728), block.Sharpness, 147);
            Emitter.saveInt(StringResources.GetString(922911715), block.Title, context, 3);
            Emitter.saveInt(StringResources.GetString(922911701), block.Description, context, 4);
            Emitter.saveInt(StringResources.GetString(922911686), block.Author, context, 5);
            Emitter.saveInt(StringResources.GetString(922911671), block.Version, context, 6);
            Emitter.saveInt(StringResources.GetString(922911655), block.ColorIndex, context, 7);
            // The three style fields take 176 to 178 through saveTypeByteDwg, the same calls the
            // Release2000 group makes later.
            Emitter.saveTypeByteDwg(context, StringResources.GetString(922911591), block.BodyStyle, 176);
            Emitter.saveTypeByteDwg(context, StringResources.GetString(922911577), block.CaptionStyle, 177);
            Emitter.saveTypeByteDwg(context, StringResources.GetString(922911563), block.FooterStyle, 178);
        }
        // This check takes no context, so Author, Version and ColorIndex (5 to 7) are written
        // whenever the layout flag is set, whatever the format version.
        if (FeatureFlags.isLegacyLayout())
        {
            Emitter.saveInt(StringResources.GetString(922911686), block.Author, context, 5);
            Emitter.saveInt(StringResources.GetString(922911671), block.Version, context, 6);
            Emitter.saveInt(StringResources.GetString(922911655), block.ColorIndex, context, 7);
        }
        // Title and Description use saveIntDwg here rather than saveInt, followed by the nine
        // doubles numbered 40 to 48 in ascending order.
        if (FeatureFlags.checkApiVersion(FormatVersion.Release2000, context))
        {
            Emitter.saveIntDwg(StringResources.GetString(922911715), block.Title, context, 3);
            Emitter.saveIntDwg(StringResources.GetString(922911701), block.Description, context, 4);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911939), block.Scale, 40);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911924), block.Rotation, 41);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911911), block.Pitch, 42);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911898), block.Yaw, 43);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911885), block.Roll, 44);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911872), block.Fov, 45);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911859), block.Near, 46);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911846), block.Far, 47);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911834), block.Aspect, 48);
        }

        // Kept apart from the later Release2007 checks because the writes are sequential: Gamma,
        // Exposure, Samples and TitleStyle (49, 50, 69, 70) must land before the 71–79 group that
        // follows.
        if (ServiceResolver.IsAbove(FormatVersion.Release2007, context))
        {
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911549), block.Gamma, 49);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911536), block.Exposure, 50);
            Emitter.saveBangDwg(StringResources.GetString(922911520), block.Samples, context, 69);
            Emitter.saveTypeByteDwg(context, StringResources.GetString(922911505), block.TitleStyle, 70);
        }
        // LeftBracket to Colon take 71 to 76 here; AppFlags and RowHeight use saveBangDwg, without
        // the extra string argument that saveBangByteDwg receives in the Release13 groups.
        if (ServiceResolver.IsAbove(FormatVersion.Release2000, context))
        {
            Emitter.saveHandleDwg(StringResources.GetString(922912332), block.LeftBracket, context, 71);
            Emitter.saveHandleDwg(StringResources.GetString(922912319), block.RightBracket, context, 72);
            Emitter.saveHandleDwg(StringResources.GetString(922912306), block.LeftParen, context, 73);
            Emitter.saveHandleDwg(StringResources.GetString(922912293), block.RightParen, context, 74);
            Emitter.saveHandleDwg(StringResources.GetString(922912280), block.Comma, context, 75);
            Emitter.saveHandleDwg(StringResources.GetString(922912267), block.Colon, context, 76);
            Emitter.saveBangDwg(StringResources.GetString(922912037), block.AppFlags, context, 77);
            Emitter.saveBangDwg(StringResources.GetString(922912173), block.RowHeight, context, 78);
            // Mode is cast to ushort before writing; if its type is wider, the unchecked
            // conversion keeps only the low 16 bits, so 65537 would be written as 1.
            Emitter.saveBangDwg(StringResources.GetString(922911487), (ushort)block.Mode, context, 79);
        }

        if (ServiceResolver.IsAbove(FormatVersion.Release2007, context))
        {
            // DifferenceCount is narrowed to ushort the same way as Mode, so 70000 would come out
            // as 4464.
            Emitter.saveBangDwg(StringResources.GetString(922911473), (ushort)block.DifferenceCount, context, 90);
        }

        // The numbers in this group rise strictly from 140 to 289 and end with 340, so it sits
        // after the 90 write and before the 290 write.
        if (FeatureFlags.checkApiVersion(FormatVersion.Release2000, context))
        {
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911822), block.Opacity, 140);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911809), block.Brightness, 141);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911796), block.Contrast, 142);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911783), block.Saturation, 143);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911769), block.Hue, 144);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911755), block.Tint, 145);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911742), block.Speed, 146);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911728), block.Sharpness, 147);
            // Timeout (148) is written only in this group.
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911457), block.Timeout, 148);
            Emitter.saveHandleDwg(StringResources.GetString(922912254), block.Semicolon, context, 170);
            // ColumnWidth goes through saveBangDwg here, without the extra string that the
            // Release13 groups pass for the same field.
            Emitter.saveBangDwg(StringResources.GetString(922912187), block.ColumnWidth, context, 171);
            Emitter.saveHandleDwg(StringResources.GetString(922912241), block.Dot, context, 172);
            Emitter.saveHandleDwg(StringResources.GetString(922912227), block.Dash, context, 173);
            Emitter.saveHandleDwg(StringResources.GetString(922912214), block.Plus, context, 174);
            Emitter.saveHandleDwg(StringResources.GetString(922912201), block.Star, context, 175);
            Emitter.saveTypeByteDwg(context, StringResources.GetString(922911591), block.BodyStyle, 176);
            Emitter.saveTypeByteDwg(context, StringResources.GetString(922911577), block.CaptionStyle, 177);
            Emitter.saveTypeByteDwg(context, StringResources.GetString(922911563), block.FooterStyle, 178);
            // Batch (179) and Threshold, Limit, Quota and Capacity (276–279) appear only in this
            // group.
            Emitter.saveBangDwg(StringResources.GetString(922911441), block.Batch, context, 179);
            Emitter.saveBangDwg(StringResources.GetString(922911995), block.Gap, context, 271);
            Emitter.saveBangDwg(StringResources.GetString(922911982), block.Border, context, 272);
            Emitter.saveBangDwg(StringResources.GetString(922911968), block.Inset, context, 273);
            Emitter.saveBangDwg(StringResources.GetString(922911954), block.Outset, context, 274);
            Emitter.saveBangDwg(StringResources.GetString(922912010), block.Repeat, context, 275);
            Emitter.saveBangDwg(StringResources.GetString(922911427), block.Threshold, context, 276);
            Emitter.saveBangDwg(StringResources.GetString(922911413), block.Limit, context, 277);
            Emitter.saveBangDwg(StringResources.GetString(922911398), block.Quota, context, 278);
            Emitter.saveBangDwg(StringResources.GetString(922911384), block.Capacity, context, 279);
            Emitter.saveBangDwg(StringResources.GetString(922912120), block.OffsetY, context, 280);
            Emitter.saveHandleDwg(StringResources.GetString(922912160), block.Separator, context, 281);
            Emitter.saveHandleDwg(StringResources.GetString(922912147), block.Terminator, context, 282);
            Emitter.saveBangDwg(StringResources.GetString(922912134), block.OffsetX, context, 283);
            Emitter.saveBangDwg(StringResources.GetString(922912080), block.RefCount, context, 284);
            // Window and Stride take the strings and numbers 285 and 286 that Margin and Spacing
            // use in the Release13 groups.
            Emitter.saveBangDwg(StringResources.GetString(922912066), block.Window, context, 285);
            Emitter.saveBangDwg(StringResources.GetString(922912052), block.Stride, context, 286);
            Emitter.saveHandleDwg(StringResources.GetString(922912093), block.Escape, context, 288);
            // OffsetZ takes 289 and a different string here, whereas the Release13 groups write it
            // under 287.
            Emitter.saveBangDwg(StringResources.GetString(922911369), block.OffsetZ, context, 289);
            // PrimaryRef is written with 340 here; the Release13 check further down writes it
            // again, with the same string and numbers, only when the version is before Release14.
            Emitter.StandardDrawExtend(context, block.PrimaryRef, StringResources.GetString(922911354), 5, 340);
        }

        if (ServiceResolver.IsAbove(FormatVersion.Release2007, context))
        {
            // Layer (290) has to follow the 340 write, which is why this Release2007 check stands
            // apart from the two above.
            Emitter.saveHandleDwg(StringResources.GetString(922911339), block.Layer, context, 290);
        }

        if (FeatureFlags.checkApiVersion(FormatVersion.Release2010, context))
        {
            Emitter.saveHandleDwg(StringResources.GetString(922911324), block.Channel, context, 295);
            // Bias, Prefix, Energy and Suffix all pass 0 as their number, unlike the Channel write
            // just before, which uses 295.
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911302), block.Bias, 0);
            Emitter.saveIntDwg(StringResources.GetString(922911286), block.Prefix, context, 0);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911270), block.Energy, 0);
            Emitter.saveIntDwg(StringResources.GetString(922911257), block.Suffix, context, 0);
        }

        if (FeatureFlags.checkApiVersion(FormatVersion.Release2000, context))
        {
            // Sign and Offset are written as handle lists through FeatureFlags rather than
            // Emitter, with 371 and 372.
            FeatureFlags.saveHandleList(StringResources.GetString(922911244), block.Sign, context, 371);
            FeatureFlags.saveHandleList(StringResources.GetString(922911231), block.Offset, context, 372);
        }

        if (FeatureFlags.checkApiVersion(FormatVersion.Release13, context))
        {
            // Grade is written with 0 and then copied into ExtractInfo.DictionaryHandle, the same
            // assignment the extract flag makes near the top.
            Emitter.saveHandleDwg(StringResources.GetString(922938344), block.Grade, context, 0);
            block.ExtractInfo.DictionaryHandle = block.Grade;
            // For pre-Release14 output, PrimaryRef is placed right after Grade; the Release2000
            // group writes it earlier in the sequence.
            if (ServiceResolver.IsBefore(FormatVersion.Release14, context))
            {
                Emitter.StandardDrawExtend(context, block.PrimaryRef, StringResources.GetString(922911354), 5, 340);
            }
        }

        if (FeatureFlags.checkApiVersion(FormatVersion.Release2000, context))
        {
            // The four further references follow PrimaryRef with 341 to 344, each passing 5 before
            // its number as PrimaryRef does.
            Emitter.StandardDrawExtend(context, block.SecondaryRef, StringResources.GetString(922911218), 5, 341);
            Emitter.StandardDrawExtend(context, block.TertiaryRef, StringResources.GetString(922911202), 5, 342);
            Emitter.StandardDrawExtend(context, block.QuaternaryRef, StringResources.GetString(922911189), 5, 343);
            Emitter.StandardDrawExtend(context, block.QuinaryRef, StringResources.GetString(922911175), 5, 344);
        }

        if (FeatureFlags.checkApiVersion(FormatVersion.Release2007, context))
        {
            // The last three references continue the run with 345 to 347.
            Emitter.StandardDrawExtend(context, block.SenaryRef, StringResources.GetString(922911161), 5, 345);
            Emitter.StandardDrawExtend(context, block.SeptenaryRef, StringResources.GetString(922911146), 5, 346);
            Emitter.StandardDrawExtend(context, block.OctonaryRef, StringResources.GetString(922911131), 5, 347);
        }

        // The method returns whatever saveSimpleEntity returns; nothing computed here feeds it.
        return Emitter.saveSimpleEntity();
    }

    /// <summary>
    /// Writes a shorter record from segment data: the header, paragraph data for the segment's
    /// extent, then fixed strings around the start, end, flags and two doubles, and finally two
    /// references. The version decides which integer helper is used and what order the doubles
    /// take.
    /// </summary>
    public static int WriteSummaryReport(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType type)
    {
        // result is never changed in this method, so saveSimpleEntityExt always receives 0.
        int result = 0;
        // Unlike WriteFullReport, the handle context is built from the caller's context rather
        // than created empty.
        WriteContext handleContext = new WriteContext(context);
        WriteContext mainContext = context;
        // The Ext header variant takes the same arguments, in the same order, as
        // saveObjectCommonData in WriteFullReport.
        Emitter.saveObjectCommonDataExt(context, record, name, type, handleContext, mainContext);
        // The segment comes from the record's Entries.Key.Slots.Chi path, not the Entries.Value
        // path the full report reads.
        Segment5 segment = record.Entries.Key.Slots.Chi;
        // Paragraph data for the extent is written right after the header and before any of the
        // segment's own fields.
        sParaWrite(context, record, segment.Extent);
        // A fixed string resource goes out before Start and End; it carries no field value.
        Emitter.saveStringToBw(StringResources.GetString(922911116), context);
        // Before R_9, Start and End use saveIntToBw; otherwise they use saveBangByteToBw. Both
        // branches keep the numbers 13 and 14 and the same strings.
        if (ServiceResolver.IsBefore(FormatVersion.R_9, context))
        {
            Emitter.saveIntToBw(context, segment.Start, StringResources.GetString(922911089), 13);
            Emitter.saveIntToBw(context, segment.End, StringResources.GetString(922911073), 14);
        }
        else
        {
            Emitter.saveBangByteToBw(context, segment.Start, StringResources.GetString(922911089), 13);
            Emitter.saveBangByteToBw(context, segment.End, StringResources.GetString(922911073), 14);
        }

        // Flags is written with 0 whatever the version.
        Emitter.saveBangByteToBw(context, segment.Extent.Flags, StringResources.GetString(922911057), 0);

        // Both the order and the numbers of the two doubles depend on version: before R_12,
        // Curvature (50) precedes Length (52); otherwise Length comes first with 0 and Curvature
        // follows with 50.
        if (ServiceResolver.IsBefore(FormatVersion.R_12, context))
        {
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911044), segment.Curvature, 50);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922938246), segment.Length, 52);
        }
        else
        {
            Emitter.saveDoubleDwg(context, StringResources.GetString(922938246), segment.Length, 0);
            Emitter.saveDoubleDwg(context, StringResources.GetString(922911044), segment.Curvature, 50);
        }

        // A second fixed string separates the numeric fields from the two references.
        Emitter.saveStringToBw(StringResources.GetString(922911025), context);
        // StyleRef and PoolRef both pass 5 and 0, unlike the full report's references, which use
        // 340 and up.
        Emitter.StandardDrawExtend(context, segment.Extent.StyleRef, StringResources.GetString(922910998), 5, 0);
        Emitter.StandardDrawExtend(context, segment.Extent.PoolRef, StringResources.GetString(922918072), 5, 0);
        return Emitter.saveSimpleEntityExt(result);
    }
}
