/// <summary>
/// Writes and dumps a record's fields in one of two layouts chosen by the same test. When
/// state.yxw.zab is below 26 and zdv is below 3, a short layout is used; otherwise a longer one
/// adds zdy, zdz and zea, each passed 16 and its own name. WriteRecord sends the fields through
/// BinaryWriter and DumpRecord lists them by name through FieldWriter, and their branches cover the
/// same fields in the same order. ModuleFeatureFlags.EnableGeometry also decides which fields
/// appear.
/// </summary>
internal sealed class RecordCodec
{
    public static int WriteRecord(StreamCursor cursor, DecodeState state, ParsedRecord2 inWriter, DecodeState.RecordFields sref)
    {
        // The layout test right after depends on zdv, so zdv has to be handled first.
        BinaryWriter.uch(cursor, ref sref.zdv, StringLookup.GetString(1159869870), 0);
        // For example zab 25 with zdv 2 takes the short layout, while zab 25 with zdv 3, or zab 26
        // with any zdv, takes the long one.
        if ((int)state.yxw.zab < 26 && sref.zdv < 3)
        {
            BinaryWriter.ucn(cursor, ref sref.zdx, 0);
            // With the flag off only zdw follows; with it on, zec, zed and zeb follow instead.
            if (!ModuleFeatureFlags.EnableGeometry)
                BinaryWriter.uch(cursor, ref sref.zdw, StringLookup.GetString(1159869870), 0);
            else
            {
                BinaryWriter.ucn(cursor, ref sref.zec, 0);
                BinaryWriter.ucn(cursor, ref sref.zed, 0);
                BinaryWriter.ucn(cursor, ref sref.zeb, 0);
            }
        }
        else
        {
            BinaryWriter.ucn(cursor, ref sref.zdx, 0);
            // In the long layout zdw appears only with the flag off, while zeb, zec and zed always
            // appear, each after one of the three longer fields.
            if (!ModuleFeatureFlags.EnableGeometry)
            {
                BinaryWriter.uch(cursor, ref sref.zdw, StringLookup.GetString(1159869870), 0);
            }
            BinaryWriter.ucl(cursor, inWriter, ref sref.zdy, StringLookup.GetString(1159868442), 16, 0);
            BinaryWriter.ucn(cursor, ref sref.zeb, 0);
            BinaryWriter.ucl(cursor, inWriter, ref sref.zdz, StringLookup.GetString(1159868449), 16, 0);
            BinaryWriter.ucn(cursor, ref sref.zec, 0);
            BinaryWriter.ucl(cursor, inWriter, ref sref.zea, StringLookup.GetString(1159868488), 16, 0);
            BinaryWriter.ucn(cursor, ref sref.zed, 0);
        }
        return 0;
    }

    public static int DumpRecord(StreamCursor cursor, DecodeState state, DecodeState.RecordFields sref)
    {
        FieldWriter.qjz(StringLookup.GetString(1159868503), sref.zdv, cursor, 0);
        // Same test and order as WriteRecord, so for the same state a dump lists the fields that
        // were written.
        if ((int)state.yxw.zab < 26 && sref.zdv < 3)
        {
            FieldWriter.qme(StringLookup.GetString(1159868515), sref.zdx, cursor, 0);
            if (!ModuleFeatureFlags.EnableGeometry)
                FieldWriter.qjz(StringLookup.GetString(1159868558), sref.zdw, cursor, 0);
            else
            {
                FieldWriter.qme(StringLookup.GetString(1159868568), sref.zec, cursor, 0);
                FieldWriter.qme(StringLookup.GetString(1159868590), sref.zed, cursor, 0);
                FieldWriter.qme(StringLookup.GetString(1159788092), sref.zeb, cursor, 0);
            }
        }
        else
        {
            FieldWriter.qme(StringLookup.GetString(1159868515), sref.zdx, cursor, 0);
            if (!ModuleFeatureFlags.EnableGeometry)
            {
                FieldWriter.qjz(StringLookup.GetString(1159868558), sref.zdw, cursor, 0);
            }
            FieldWriter.qmc(StringLookup.GetString(1159868442), cursor, sref.zdy, 16, 0);
            FieldWriter.qme(StringLookup.GetString(1159788092), sref.zeb, cursor, 0);
            FieldWriter.qmc(StringLookup.GetString(1159868449), cursor, sref.zdz, 16, 0);
            FieldWriter.qme(StringLookup.GetString(1159868568), sref.zec, cursor, 0);
            FieldWriter.qmc(StringLookup.GetString(1159868488), cursor, sref.zea, 16, 0);
            FieldWriter.qme(StringLookup.GetString(1159868590), sref.zed, cursor, 0);
        }
        return 0;
    }
}
