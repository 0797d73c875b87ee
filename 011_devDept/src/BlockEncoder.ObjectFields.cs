/*
 * Writes fields of drawing objects through a WriteContext, pairing each value with an integer
 * group code and a format tag such as "BD", "SN", "B" or "BS". Most public methods forward to a
 * lower-level writer; the ones that do real work branch on context.vwl or on the owner's version
 * to decide which fields exist. WriteBlockHeader emits a fixed sequence of mesh fields with one of
 * two transform sub-records. ResolveNodeLinks fills missing link fields and chains an entity to
 * the record returned by FindPreviousSibling. The versioned variants change context.vwl for a
 * single call and restore it afterwards.
 */
using System;
using System.Linq;

internal sealed partial class BlockEncoder
{
    /// <summary>
    /// Writes the three axes as separate pairs with codes spaced by 10, so code 10 gives 10, 20 and
    /// 30, then logs one line holding first's coordinates and the base code.
    /// </summary>
    public static void WriteCoordinateTriple(WriteContext context, Vector33 first, Vector33 second, int code)
    {
        ComputeCharResult(context, first.X, second.X, code);
        ComputeCharResult(context, first.Y, second.Y, code + 10);
        ComputeCharResult(context, first.Z, second.Z, code + 20);
        Log2.LogWriter3.Write(string.Format("{0}{1}{2} {3} {4}{5}{6}{7}", new object[8]
        {
            "(:text-string \"",
            "\" . ",
            first.X,
            first.Y,
            first.Z,
            StringResources.GetString(922949242),
            code,
            StringResources.GetString(923228430)
        }));
    }

    /// <summary>
    /// True only for versions 0, 1 and 2.
    /// </summary>
    public static bool IsLegacyVersion(uint version)
    {
        if (version <= 2u)
        {
            return true;
        }
        return false;
    }

    public static void WriteDoubleField(WriteContext context, double value, string format, int code)
    {
        WriteDoubleAlt(context, value, "BD", code);
    }

    /// <summary>
    /// Runs PrimitiveReader.roo first, then logs the size under code; the further entries are
    /// logged only when context.vwl is at or above Release2010.
    /// </summary>
    public static void WriteEntityCommon(WriteContext context, WriteContext target, TextStyle2 style, int code)
    {
        PrimitiveReader.roo(context, target, style);
        Log2.LogWriter3.Write(StringResources.GetString(922968874), style.Size, code);
        if (context.vwl >= FormatVersion.Release2010)
        {
            // The color goes under code + 358, so code 62 logs it under 420.
            Log2.LogWriter3.Write(StringResources.GetString(922968837), style.Color, code + 420 - 62);
            Log2.LogWriter3.Write(StringResources.GetString(922968802), style.Leading);
            // Bit 0 of style.Leading gates the font name and bit 1 the font family; both are
            // logged when both bits are set, as with Leading 3.
            if (Convert.ToBoolean(style.Leading & 1))
            {
                Log2.LogWriter3.Write(StringResources.GetString(922968770), style.FontName);
            }
            if (Convert.ToBoolean(style.Leading & 2))
            {
                Log2.LogWriter3.Write(StringResources.GetString(922968739), style.FontFamily);
            }
        }
    }

    /// <summary>
    /// A null value writes nothing.
    /// </summary>
    public static void WriteOptionalString(WriteContext context, string value, int code)
    {
        if (value != null)
        {
            PrimitiveReader.rnt(context, value);
        }
    }

    public static void WriteObjectLink(WriteContext context, WriteContext target)
    {
        PrimitiveReader.rpl(context, target);
    }

    /// <summary>
    /// Returns 0 except for records whose type field is 0 at Release2000 or later, which return
    /// ExecuteEntry's result. Layer records at Release2000 or later write an AcDbSymbolTableRecord
    /// marker with the 330 code, then their name entries, then their version tag, in that order.
    /// </summary>
    public static int BuildEntityFlags(ObjectRecord record, WriteContext context, WriteContext output)
    {
        int dxf_result = 0;
        if (record.dje_zC66NCAB398UJQYUW2DPAD_ejd == dje_zXTYDKS96ZH4RE9ANY96XQMTLDEAK29R64S6M7F7T_ejd.DWG_TYPE_LAYER)
        {
            if (context.vwl >= FormatVersion.Release2000)
            {
                WriteRecord(output, record.Entries.Value.dje_zA4G538L2WHTL9W27XSLN4_ejd, "AcDbSymbolTableRecord", 4, 330);
                EmitNameEntries(record, output, 4);
                EmitVersionTag(record, output, 3);
            }
        }
        else if (record.dje_zC66NCAB398UJQYUW2DPAD_ejd == 0 && context.vwl >= FormatVersion.Release2000)
        {
            dxf_result = ExecuteEntry(context, output, record);
        }
        return dxf_result;
    }

    public static void WriteEntityRef(WriteContext context, Frame2 frame, string format, int length, int code)
    {
        WriteRecordForward(context, frame, format, length, code);
    }

    public static void WriteStringRef(WriteContext context, string value, WriteContext target, int code)
    {
        WriteStringTo(context, value, target, code);
    }

    /// <summary>
    /// WriteRealValue and WriteRealValueOffset make the same call, as do WriteObjectField and
    /// WriteObjectAlt2.
    /// </summary>
    public static void WriteRealValue(WriteContext context, double value, string format, int code)
    {
        WriteDoubleAlt(context, value, format, code);
    }

    public static void WriteRealValueOffset(WriteContext context, double value, string format, int code)
    {
        WriteDoubleAlt(context, value, format, code);
    }

    public static void WriteCharField(WriteContext context, char value, string format, int code)
    {
        WriteCharAlt(context, value, format, code);
    }

    public static void WriteShortField(WriteContext context, ushort value, string format, int code)
    {
        WriteUInt16Alt(context, value, format, code);
    }

    public static void WriteEntityCommonPair(WriteContext context, WriteContext target, TextStyle2 style, int code)
    {
        WriteHeader(context, target, style, code);
    }

    public static void WriteCharValue(WriteContext context, char value, string format, int code)
    {
        WriteChar(context, value, format, code);
    }

    /// <summary>
    /// Versions below Release2010 are pinned to Release2004 for this call only; the saved value
    /// goes back into context.vwl after WriteEntityCommon returns, so callers see it unchanged.
    /// </summary>
    public static void WriteEntityCommonVersioned(WriteContext context, WriteContext target, TextStyle2 style, int code)
    {
        var destwl = context.vwl;
        if (context.vwl < FormatVersion.Release2010)
        {
            context.vwl = FormatVersion.Release2004;
        }
        WriteEntityCommon(context, target, style, code);
        context.vwl = destwl;
    }

    public static void WriteObjectField(WriteContext context, object value, string format, int code)
    {
        WriteByFormat(context, value, format, code);
    }

    public static void WriteObjectRecord(WriteContext context, object value, string format, int code)
    {
        WriteBoxed(context, value, format, code);
    }

    public static void WriteObjectAlt2(WriteContext context, object value, string format, int code)
    {
        WriteByFormat(context, value, format, code);
    }

    /// <summary>
    /// handles is passed by ref, so qsu may replace the array before the loop indexes it; count is
    /// not adjusted, so the array must hold at least count entries afterwards. Returns 0 after
    /// writing at least one pair and 64 when count is 0.
    /// </summary>
    public static int WriteHandleArray(WriteContext context, ObjectRecord record, Point2D3[] handles, uint count, int code)
    {
        ServiceResolver.qsu(context, ref handles, 32, count, record);
        if (count > 0)
        {
            for (uint index = 0u; index < count; index++)
            {
                WritePair(context, handles[index], code);
            }
            return 0;
        }
        return 64;
    }

    public static void WriteStringLink(WriteContext context, string value, WriteContext target, int code)
    {
        WriteStringTo(context, value, target, code);
    }

    public static void WriteObjectArray(WriteContext context, object[] values, string format, int count, int code)
    {
        WriteObjects(context, values, format, count, code);
    }

    /// <summary>
    /// Same version pinning as WriteEntityCommonVersioned, wrapped around WriteHeader instead.
    /// </summary>
    public static void WriteEntityCommonPairVersioned(WriteContext context, WriteContext target, TextStyle2 style, int code)
    {
        var destwl = context.vwl;
        if (context.vwl < FormatVersion.Release2010)
        {
            context.vwl = FormatVersion.Release2004;
        }
        WriteHeader(context, target, style, code);
        context.vwl = destwl;
    }

    public static void WriteObjectValue(WriteContext context, object value, string format, int code)
    {
        WriteAnyValue(context, value, format, code);
    }

    public static void WriteObjectValueAlt(WriteContext context, object value, string format, int code)
    {
        WriteGenericValue(context, value, format, code);
    }

    public static void WriteObjectPlain(WriteContext context, object value, string format, int code)
    {
        LogObjectWithLevel(context, value, format, code);
    }

    /// <summary>
    /// True when context.vwm reads as a negative int, or when bit 0x40 of file.Height is set.
    /// </summary>
    public static bool ShouldWriteHandle(WriteContext context, FontFile file)
    {
        if ((int)context.vwm < 0 || (file.Height & 0x40) == 64)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same first test as ShouldWriteHandle, without the Height bit.
    /// </summary>
    public static bool IsNegativeCount(WriteContext context)
    {
        if ((int)context.vwm < 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Writes the first count frames, each under the "REACTORS" tag with the same code and subCode;
    /// count 0 writes nothing.
    /// </summary>
    public static void WriteEntityList(WriteContext context, FontFile file, ObjectRecord record, Frame2[] frames, uint count, int code, int subCode)
    {
        if (count > 0)
        {
            uint total = count;
            for (int i = 0; i < total; i++)
            {
                ForwardStringDump(context, frames[i], "REACTORS", code, subCode);
            }
        }
    }

    /// <summary>
    /// Both ids and numIds go by ref to CheckCount, so the loop uses whatever array and count it
    /// leaves.
    /// </summary>
    public static void WriteEntityArray(WriteContext context, Vector33[] ids, uint numIds, ObjectRecord record, int code)
    {
        ServiceResolver.CheckCount(context, ref ids, 35, ref numIds, record);
        if (numIds > 0)
        {
            for (uint index = 0u; index < numIds; index++)
            {
                WriteEnvelope(context, ids[index], code);
            }
        }
    }

    /// <summary>
    /// Writes the mesh fields in a fixed order: radius, center, scale, pivots and four short
    /// values, then the 290 flag that picks the branch. A nonzero flag writes the first transform
    /// sub-record; otherwise the 296 flag decides whether the second one is written. Codes 110 to
    /// 112 and the 297 flag close the record in every case.
    /// </summary>
    public static void WriteBlockHeader(WriteContext context, WriteContext source, WriteContext target, ObjectRecord record, FontFile file, MeshRecord mesh)
    {
        _ = FeatureFlags.uga;
        WriteDoubleAlt(context, mesh.BoundsRadius, "BD", 40);
        WriteTriple(context, mesh.BoundsCenter, 10);
        WriteDoubleAlt(context, mesh.Scale, "BD", 41);
        WriteDoubleAlt(context, mesh.PivotX, "BD", 140);
        WriteDoubleAlt(context, mesh.PivotY, "BD", 145);
        WriteUInt16Alt(context, mesh.dje_zYE7Z3JGJP8Z937Q_ejd, "SN", 174);
        WriteUInt16Alt(context, mesh.dje_zQ6CHVR3LNDZXJKZ_ejd, "SN", 175);
        WriteUInt16Alt(context, mesh.dje_zGU6SS27KLWFU7C5ZDUNQKMXHLBVA_ejd, "SN", 176);
        WriteUInt16Alt(context, mesh.dje_zCRDGA3ED2NGX5YZ_ejd, "SN", 177);
        WriteCharAlt(context, mesh.dje_zVT4WBC7RGUQF7V8SQWRDF_ejd, "B", 290);
        if (mesh.dje_zVT4WBC7RGUQF7V8SQWRDF_ejd != 0)
        {
            // With FeatureFlags.ufx set, nvr is tagged 2 for this sub-record before its fields are
            // written; the other branch tags 1.
            if (FeatureFlags.ufx)
            {
                mesh.Transform.dje_z6VMHLW8Q_ejd.nvr = '\u0002';
            }
            WriteStringTo(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z9UJABFS2T4G4VCA_ejd, target, 304);
            WriteTriple(context, mesh.Transform.dje_z6VMHLW8Q_ejd.nvs, 11);
            WriteRecordForward(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zT4YJCRHP_ejd, "BL", 5, 340);
            WriteTriple(context, mesh.Transform.dje_z6VMHLW8Q_ejd.nvt, 12);
            WriteTriple(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zZK5QB5EM_ejd, 13);
            WriteDoubleAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.nvu, "BD", 42);
            WriteDoubleAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zDYB69HJC_ejd, "BD", 43);
            WriteDoubleAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zJNEYRV4W_ejd, "BD", 44);
            WriteDoubleAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zMPWL9MHNWAVJ5VQU4P83M75FLB8Q_ejd, "BD", 45);
            WriteUInt16Alt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zGTWRE4RLPXH494NQPJWKC4K82HEA_ejd, "SN", 170);
            WriteHeader(context, target, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z8WSHP5YS_ejd, 90);
            WriteUInt16Alt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z8W9Q7WLK_ejd, "SN", 171);
            WriteUInt16Alt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zTAAXBBYR_ejd, "SN", 172);
            WriteHeader(context, target, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zFWFGH67Y2GBQ3QZ_ejd, 91);
            WriteDoubleAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zP323HT4M27TWFGQ_ejd, "BD", 141);
            WriteUInt32Alt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zMGXJ8AM3MQAPGCEXAPSUG2Q4WGEA_ejd, "BS", 92);
            WriteCharAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zBJJRXH35CBPGW9Z_ejd, "B", 291);
            WriteCharAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z2VHWPRSK5GGDW4VNADVED_ejd, "B", 292);
            WriteUInt16Alt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z2DLWG84M9HZ279Z_ejd, "SN", 173);
            WriteCharAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zHP6Y8YMBEHA6UW2_ejd, "B", 293);
            WriteDoubleAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zGFX7K9DYG6JQ562_ejd, "BD", 142);
            WriteDoubleAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zEMAW7E5BHBFHXT8D8WEDZ_ejd, "BD", 143);
            WriteCharAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zL23VPVSGBMY46TDRBJV53P68HDXUYQZYC3_ejd, "B", 294);
            // The array length goes out under code 0, and the 144 values follow only when it is
            // nonzero, with that length as the element count.
            WriteUInt32Alt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z49CHBUTC9MGDJEFFZBG3V_ejd, "BS", 0);
            if (mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z49CHBUTC9MGDJEFFZBG3V_ejd != 0)
            {
                WriteObjectArray(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zX8QBRCXJAFFSGX2_ejd.Cast<object>().ToArray(), "BD", (int)mesh.Transform.dje_z6VMHLW8Q_ejd.dje_z49CHBUTC9MGDJEFFZBG3V_ejd, 144);
            }
            WriteCharAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zWH2G5BNXUAAASNZ_ejd, "B", 295);
            WriteCharAlt(context, mesh.Transform.dje_z6VMHLW8Q_ejd.dje_zPQMHW4RM_ejd, "B", 0);
            FeatureFlags.ugf();
        }
        else
        {
            WriteCharAlt(context, mesh.dje_z6L5XL955SC4HD2JMNJ855_ejd, "B", 296);
            if (mesh.dje_z6L5XL955SC4HD2JMNJ855_ejd != 0)
            {
                if (FeatureFlags.ufx)
                {
                    mesh.Transform.dje_zDRFXVANP_ejd.nvr = '\u0001';
                }
                WriteRecordForward(context, mesh.Transform.dje_zDRFXVANP_ejd.dje_zFTEHX3M7ZHAF8F2_ejd, "CL", 4, 341);
                WriteTriple(context, mesh.Transform.dje_zDRFXVANP_ejd.nvs, 14);
                WriteTriple(context, mesh.Transform.dje_zDRFXVANP_ejd.nvt, 15);
                WriteTriple(context, mesh.Transform.dje_zDRFXVANP_ejd.dje_zUABT8SZK_ejd, 16);
                WriteDoubleAlt(context, mesh.Transform.dje_zDRFXVANP_ejd.nvu, "BD", 46);
                WriteHeader(context, target, mesh.Transform.dje_zDRFXVANP_ejd.dje_z8WSHP5YS_ejd, 93);
                // Writes 16 doubles from this array under code 47.
                DumpDoubleArray(context, mesh.Transform.dje_zDRFXVANP_ejd.dje_zNJ3TUYT5_ejd, "BD", 16, 47);
            }
        }
        WriteTriple(context, mesh.dje_z7299FK6X_ejd, 110);
        WriteTriple(context, mesh.dje_zTHEG7FXTPTFWV62_ejd, 111);
        WriteTriple(context, mesh.dje_z3GEVY9G97GGP8NA_ejd, 112);
        WriteCharAlt(context, mesh.dje_z5KX9P6E6VAE5694E5XVJ6FUSC45A_ejd, "B", 297);
    }

    /// <summary>
    /// Records whose type field is 0 use the Key side of Entries, all others the Value side. A null
    /// link is marked by a flag from Release2010 on, or created with ObjectFactory.naq kind 3 at
    /// Release2000 and later. Entities whose Length is neither 5 nor 6 then get their sibling
    /// fields set, against FindPreviousSibling between Release2000 and Release2004, and by flag
    /// alone at other versions.
    /// </summary>
    public static void ResolveNodeLinks(ref ObjectRecord record)
    {
        FontFile owner = record.Owner;
        _ = record.Title;
        bool isEntity = record.dje_zC66NCAB398UJQYUW2DPAD_ejd == 0;
        if (isEntity ? (record.Entries.Key.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd == null) : (record.Entries.Value.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd == null))
        {
            if (owner.CharMap.dje_zSSJR9MXT_ejd >= FormatVersion.Release2010)
            {
                if (isEntity)
                {
                    record.Entries.Key.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd = '\u0001';
                }
                else
                {
                    record.Entries.Value.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd = '\u0001';
                }
            }
            else if (owner.CharMap.dje_zSSJR9MXT_ejd >= FormatVersion.Release2000 && !isEntity)
            {
                record.Entries.Value.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd = ObjectFactory.naq(owner, 3L, 0uL, record);
            }
            else if (owner.CharMap.dje_zSSJR9MXT_ejd >= FormatVersion.Release2000 & isEntity)
            {
                record.Entries.Key.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd = ObjectFactory.naq(owner, 3L, 0uL, record);
            }
        }
        if (isEntity)
        {
            ChannelData data = record.Entries.Key;
            // Holds only when the version is exactly Release2000, since both bounds are
            // Release2000.
            if (owner.CharMap.dje_zSSJR9MXT_ejd >= FormatVersion.Release2000 && owner.CharMap.dje_zSSJR9MXT_ejd <= FormatVersion.Release2000 && data.dje_zREU9672DZ69M5DLEDL4RR_ejd < 3)
            {
                data.dje_zFM3KX3W8TX245KUH666RQ_ejd = '\u0001';
            }
            // Records of length 5 or 6 skip all sibling handling, here and in the else branch
            // below.
            if (owner.CharMap.dje_zSSJR9MXT_ejd >= FormatVersion.Release2000 && owner.CharMap.dje_zSSJR9MXT_ejd <= FormatVersion.Release2004 && record.Length != 6 && record.Length != 5)
            {
                ObjectRecord previous = FindPreviousSibling(record);
                data.dje_zWQGQ37MXFEY9GSQ_ejd = null;
                if (previous != null)
                {
                    // Non-consecutive checksums, such as 7 after 4, give each record a naq kind 4
                    // link built from the other's Details value; consecutive ones, such as 5 after
                    // 4, clear the link and set the flag to the character '1'.
                    if (previous.Checksum + 1 != record.Checksum)
                    {
                        previous.Entries.Key.dje_zZDCN8XJPXZF6NNQ_ejd = '\0';
                        previous.Entries.Key.dje_zWQGQ37MXFEY9GSQ_ejd = ObjectFactory.naq(owner, 4L, (ulong)record.Details.dje_zR7UXH43T_ejd, previous);
                        data.dje_zZDCN8XJPXZF6NNQ_ejd = '\0';
                        data.dje_z3UCE6U8VZDSBCL2_ejd = ObjectFactory.naq(owner, 4L, (ulong)previous.Details.dje_zR7UXH43T_ejd, previous);
                    }
                    else
                    {
                        data.dje_z3UCE6U8VZDSBCL2_ejd = null;
                        data.dje_zZDCN8XJPXZF6NNQ_ejd = '1';
                    }
                }
                else if (record.Length == 4)
                {
                    data.dje_zZDCN8XJPXZF6NNQ_ejd = '\0';
                    data.dje_z3UCE6U8VZDSBCL2_ejd = ObjectFactory.naq(owner, 4L, 0uL, null);
                    data.dje_zWQGQ37MXFEY9GSQ_ejd = ObjectFactory.naq(owner, 4L, 0uL, null);
                }
                else
                {
                    data.dje_z3UCE6U8VZDSBCL2_ejd = null;
                    data.dje_zZDCN8XJPXZF6NNQ_ejd = '1';
                }
            }
            else if (record.Length != 6 && record.Length != 5)
            {
                data.dje_zZDCN8XJPXZF6NNQ_ejd = '1';
            }
        }
    }

    /// <summary>
    /// Returns null for records whose type field is nonzero. The only candidate is owner.Records at
    /// index owner.Length, checked only when owner.Length is below both record.Checksum and
    /// owner.Checksum; it must also have type field 0 and the same dje_z67BTYN95LH7Y782_ejd value
    /// in its Key entries, and SEQEND or ENDBLK candidates are rejected.
    /// </summary>
    public static ObjectRecord FindPreviousSibling(ObjectRecord record)
    {
        FontFile owner = record.Owner;
        if (record.dje_zC66NCAB398UJQYUW2DPAD_ejd != 0)
        {
            return null;
        }
        if (owner.Length < record.Checksum && owner.Length < owner.Checksum)
        {
            ObjectRecord candidate = owner.Records[(int)owner.Length];
            if (candidate.dje_zC66NCAB398UJQYUW2DPAD_ejd == 0 && candidate.Entries.Key.dje_z67BTYN95LH7Y782_ejd == record.Entries.Key.dje_z67BTYN95LH7Y782_ejd)
            {
                if (candidate.Kind == ObjectType.DWG_TYPE_SEQEND || candidate.Kind == ObjectType.DWG_TYPE_ENDBLK)
                {
                    return null;
                }
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Holds a record's handle, its position in the file and the size of its data.
    /// </summary>
    public sealed class ObjectRecordRef
    {
        public ulong Handle;
        public long FilePosition;
        public uint DataSize;
    }
}
