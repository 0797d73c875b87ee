using System;

/// <summary>
/// Moves one record's fields between an ObjectRecord and a WriteContext in a fixed order.
/// ExchangeBuffers fills the record through PrimitiveReader and ServiceResolver, while PackBuffers
/// and UnpackBuffers emit the same fields through Emitter and BlockEncoder. All three follow one
/// layout: a leading count field, a size check that can reject it with code 64, two fields gated by
/// format version, and entries 3 and 4, which come before or after an early exit depending on
/// FlagSwitches.OptionOne. Each returns 0 when it finishes or stops at the early exit.
/// </summary>
internal sealed class BufferExchange
{
    public BufferExchange()
    {
    }
    public static int ExchangeBuffers(WriteContext vlars, WriteContext qPt, ObjectRecord P_VARS, FontFile QL)
    {
        P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd = PrimitiveReader.rmb(vlars);
        // The field is cast to long before it is multiplied by the integer from
        // CodeTables.KindNames[23], so a large uint value cannot overflow 32 bits. If the product
        // exceeds ServiceResolver.qsp, the field is zeroed and 64 is returned with nothing more
        // read.
        if (FlagSwitches.EnableSecondFlags && (long)P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd * Convert.ToInt32(CodeTables.KindNames[23]) > ServiceResolver.qsp(qPt, P_VARS))
        {
            P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd = 0u;
            return 64;
        }
        // These fields exist only from the given format version on, and IsAtLeast checks the version of
        // vlars.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, vlars))
        {
            P_VARS.Entries.Value.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd = PrimitiveReader.rmc(vlars);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, vlars))
        {
            P_VARS.Entries.Value.dje_zPXW28W2PHNPJX5JYA46ND_ejd = PrimitiveReader.rmc(vlars);
        }
        // With OptionOne set, entries 3 and 4 are read here from vlars, 3 then 4, before the early
        // exit. Otherwise they are read at the end from qPt in the opposite order.
        if (FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            ServiceResolver.qss(vlars, 3, QL, P_VARS, ref P_VARS.Entries.Value.dje_zA4G538L2WHTL9W27XSLN4_ejd);
            ServiceResolver.qsn(4, P_VARS, vlars, QL);
        }
        // Unless OptionFive or EnableFirstFlags is set, a record for which ObjectFactory.nau is
        // true stops here with 0 and skips the Release13 field below.
        if (!FlagSwitches.OptionFive && !FlagSwitches.EnableFirstFlags && ObjectFactory.nau(P_VARS))
        {
            return 0;
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            // The same reference field that entry 3 receives through qss is passed here, read from
            // qPt.
            ServiceResolver.qsm(qPt, 4, QL, P_VARS, ref P_VARS.Entries.Value.dje_zA4G538L2WHTL9W27XSLN4_ejd, 0);
        }
        if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            ServiceResolver.qsn(4, P_VARS, qPt, QL);
            ServiceResolver.qss(qPt, 3, QL, P_VARS, ref P_VARS.Entries.Value.dje_zA4G538L2WHTL9W27XSLN4_ejd);
        }
        return 0;
    }

    public static int PackBuffers(WriteContext vlars, WriteContext qPt, ObjectRecord P_VARS)
    {
        // The count is emitted before the size check, so an oversized value has already been
        // written when it is zeroed and 64 is returned.
        Emitter.moh(StringResources.GetString(922928568), P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd, vlars, 0);
        if (FlagSwitches.EnableSecondFlags && (long)P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd * Convert.ToInt32(CodeTables.KindNames[23]) > ServiceResolver.qsp(qPt, P_VARS))
        {
            P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd = 0u;
            return 64;
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, vlars))
        {
            Emitter.mok(StringResources.GetString(922928531), P_VARS.Entries.Value.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd, vlars, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, vlars))
        {
            Emitter.mok(StringResources.GetString(922928495), P_VARS.Entries.Value.dje_zPXW28W2PHNPJX5JYA46ND_ejd, vlars, 0);
        }
        // Entries 3 and 4 go out before the early exit only with OptionOne set. Otherwise they go
        // out at the end as 4 then 3, the same split and order that ExchangeBuffers uses.
        if (FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            Emitter.mnp(vlars, P_VARS, 3);
            Emitter.mno(vlars, P_VARS, 4);
        }
        // With neither OptionFive nor EnableFirstFlags set, nau decides whether the Release13
        // field and any late entries are skipped.
        if (!FlagSwitches.OptionFive && !FlagSwitches.EnableFirstFlags && ObjectFactory.nau(P_VARS))
        {
            return 0;
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            Emitter.mna(vlars, P_VARS.Entries.Value.dje_zA4G538L2WHTL9W27XSLN4_ejd, StringResources.GetString(922928119), 4, 330);
        }
        if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            Emitter.mno(vlars, P_VARS, 4);
            Emitter.mnp(vlars, P_VARS, 3);
        }
        return 0;
    }

    public static int UnpackBuffers(WriteContext vlars, WriteContext qPt, ObjectRecord P_VARS)
    {
        // Written before the size check, as in PackBuffers, so the zeroing that follows does not
        // take back what was already written.
        BlockEncoder.WriteUInt32Alt(vlars, P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd, StringResources.GetString(922894101), 0);
        if (FlagSwitches.EnableSecondFlags && (long)P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd * Convert.ToInt32(CodeTables.KindNames[23]) > ServiceResolver.qsp(qPt, P_VARS))
        {
            P_VARS.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd = 0u;
            return 64;
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, vlars))
        {
            BlockEncoder.WriteCharAlt(vlars, P_VARS.Entries.Value.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd, StringResources.GetString(923160805), 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, vlars))
        {
            BlockEncoder.WriteCharAlt(vlars, P_VARS.Entries.Value.dje_zPXW28W2PHNPJX5JYA46ND_ejd, StringResources.GetString(923160805), 0);
        }
        // The version gates and the OptionOne branches match the other two methods, so each field
        // appears under the same conditions in all three.
        if (FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            BlockEncoder.EmitVersionTag(P_VARS, vlars, 3);
            BlockEncoder.EmitNameEntries(P_VARS, vlars, 4);
        }
        if (!FlagSwitches.OptionFive && !FlagSwitches.EnableFirstFlags && ObjectFactory.nau(P_VARS))
        {
            return 0;
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            BlockEncoder.WriteRecordForward(vlars, P_VARS.Entries.Value.dje_zA4G538L2WHTL9W27XSLN4_ejd, StringResources.GetString(922928119), 4, 330);
        }
        if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release13, vlars))
        {
            BlockEncoder.EmitNameEntries(P_VARS, vlars, 4);
            BlockEncoder.EmitVersionTag(P_VARS, vlars, 3);
        }
        return 0;
    }
}
