/*
 * Resolves names to members of a document's entry table or channel slots, opens and initializes
 * encoding sessions, and closes blocks by writing diagnostics and merging a separate section
 * context into the output. A session runs in order: OpenSession runs gan and, on success,
 * InitializeSession installs a fresh ChannelData in Entries.Key, so any later ResolveTypeByName
 * lookup into Key.Slots reads that new object. When a block closes, FinishBlock or
 * ReportIfDiagnostic calls WriteDiagnostics, which sets Revision and EndTicks from the output
 * position and appends a 12-unit header and then the section's contents to the output. The
 * remaining helpers write version-gated records, padding and vector values to a WriteContext.
 */
using System;

internal sealed partial class BlockEncoder
{
    /// <summary>
    /// Maps a name to one field of document.Entries, from either Value.Table or Key.Slots, and
    /// returns it as object. It dispatches first on the name's length, then on one character
    /// (name[3] for length 13, name[0] otherwise), and only then does an exact string comparison
    /// against a resource string. A name reaches a comparison only when both its length and the
    /// checked character match a case label. Null, unknown or wrongly cased names fall through to
    /// the ArgumentException at the end.
    /// </summary>
    public static object ResolveTypeByName(string name, ObjectRecord document)
    {
        // A null name skips every case and ends at the throw below rather than failing on
        // name.Length.
        if (name != null)
        {
            switch (name.Length)
            {
                case 13:
                    // Only names of length 13 are split on their fourth character. Every other
                    // length group splits on the first character.
                    switch (name[3])
                    {
                        case 'C':
                            if (name == StringResources.GetString(922890933))
                            {
                                return document.Entries.Value.Table.dje_z2UG5ZFAJCPBSKN2_ejd;
                            }
                            break;
                        case 'E':
                            if (name == StringResources.GetString(922890894))
                            {
                                return document.Entries.Value.Table.dje_zNE5PNMAQJWRPW6YH4H9WQ_ejd;
                            }
                            break;
                        case 'I':
                            if (name == StringResources.GetString(922890720))
                            {
                                return document.Entries.Value.Table.Section17;
                            }
                            break;
                        case 'L':
                            if (name == StringResources.GetString(922890874))
                            {
                                return document.Entries.Value.Table.dje_zZ7CBVYK2ABH4RFQ_ejd;
                            }
                            break;
                        case 'P':
                            if (name == StringResources.GetString(922890842))
                            {
                                return document.Entries.Value.Table.dje_z8B7BWZNQ7RSZED2SZPPLF_ejd;
                            }
                            break;
                        case 'R':
                            if (name == StringResources.GetString(922890752))
                            {
                                return document.Entries.Value.Table.dje_zHVUKNUAF62T4U8METDGFC_ejd;
                            }
                            break;
                        case 'T':
                            if (name == StringResources.GetString(922887079))
                            {
                                return document.Entries.Value.Table.dje_z4ZFYN39MEQH2DNPS5WJ47B8ZF4TQ_ejd;
                            }
                            break;
                    }

                    break;
                case 12:
                    switch (name[0])
                    {
                        case 'B':
                            if (name == StringResources.GetString(922890913))
                            {
                                return document.Entries.Value.Table.dje_zDGGJFS4JK9USSH2_ejd;
                            }
                            break;
                        case 'C':
                            if (name == StringResources.GetString(922887252))
                            {
                                return document.Entries.Value.Table.dje_zWJM8PZUT33H6X8HJM7MB62HLGLDQ_ejd;
                            }
                            break;
                        case 'M':
                            if (name == StringResources.GetString(922886256))
                            {
                                return document.Entries.Value.Table.dje_z3RXZLWCLKN5UH5TQZJE4VAB9A82A_ejd;
                            }
                            break;
                        case 'V':
                            if (name == StringResources.GetString(922890810))
                            {
                                return document.Entries.Value.Table.dje_z8ENUUXDUU3G5MQZ_ejd;
                            }
                            break;
                    }

                    break;
                case 11:
                    switch (name[0])
                    {
                        case 'P':
                            if (name == StringResources.GetString(922890533))
                            {
                                return document.Entries.Value.Table.dje_zP2TW3NFMM3M8HKTX7X6FD_ejd;
                            }
                            break;
                        case 'U':
                            if (name == StringResources.GetString(922890780))
                            {
                                return document.Entries.Value.Table.dje_zQEZ4UNZZU8QY9VZ_ejd;
                            }
                            break;
                        case 'V':
                            if (name == StringResources.GetString(922934100))
                            {
                                return document.Entries.Value.Table.Section79;
                            }
                            break;
                    }

                    break;
                case 8:
                    switch (name[0])
                    {
                        case 'D':
                            if (name == StringResources.GetString(922890665))
                            {
                                return document.Entries.Value.Table.dje_zY5DBC7WULBGDSJ7F5S2VV_ejd;
                            }
                            break;
                        case 'M':
                            if (name == StringResources.GetString(923260624))
                            {
                                return document.Entries.Value.Table.dje_zRV2RXBQP_ejd;
                            }
                            break;
                    }

                    break;
                case 10:
                    switch (name[0])
                    {
                        case 'D':
                            if (name == StringResources.GetString(922890993))
                            {
                                return document.Entries.Value.Table.Section54;
                            }
                            break;
                        case 'M':
                            if (name == StringResources.GetString(922890599))
                            {
                                return document.Entries.Value.Table.dje_zGNJ4RH3HB4VZTYSLNJ6C4_ejd;
                            }
                            break;
                        case 'T':
                            if (name == StringResources.GetString(922934229))
                            {
                                return document.Entries.Value.Table.dje_zJAG7PYV9VNNENWBXPVS2E_ejd;
                            }
                            break;
                    }

                    break;
                case 5:
                    switch (name[0])
                    {
                        case 'A':
                            if (name == StringResources.GetString(922890700))
                            {
                                return document.Entries.Value.Table.Section18;
                            }
                            break;
                        case 'B':
                            if (name == StringResources.GetString(922891187))
                            {
                                return document.Entries.Key.Slots.Epsilon;
                            }
                            break;
                        // Two candidates share length 5 and first letter here. They are compared
                        // in order, and the first exact match wins.
                        case 'L':
                            if (name == StringResources.GetString(922890822))
                            {
                                return document.Entries.Value.Table.Section08;
                            }
                            if (name == StringResources.GetString(922893891))
                            {
                                return document.Entries.Value.Table.Section04;
                            }
                            break;
                        case 'P':
                            if (name == StringResources.GetString(923140784))
                            {
                                return document.Entries.Key.Slots.Gains;
                            }
                            break;
                        // This branch is the same two-candidate pattern as the 'L' branch above.
                        case 'S':
                            if (name == StringResources.GetString(922890854))
                            {
                                return document.Entries.Value.Table.Section06;
                            }
                            if (name == StringResources.GetString(922934534))
                            {
                                return document.Entries.Value.Table.dje_zD65YP88XYTF7R2Q_ejd;
                            }
                            break;
                        case 'V':
                            if (name == StringResources.GetString(922890732))
                            {
                                return document.Entries.Value.Table.dje_z4VLC29YMW4CT5H2_ejd;
                            }
                            break;
                        case 'X':
                            if (name == StringResources.GetString(922891005))
                            {
                                return document.Entries.Key.Slots.dje_zRUL26G38L3SYYRZ_ejd;
                            }
                            break;
                    }

                    break;
                case 6:
                    switch (name[0])
                    {
                        case 'A':
                            if (name == StringResources.GetString(922891200))
                            {
                                return document.Entries.Key.Slots.Delta;
                            }
                            break;
                        case 'C':
                            if (name == StringResources.GetString(923171479))
                            {
                                return document.Entries.Key.Slots.Tau;
                            }
                            break;
                        case 'E':
                            if (name == StringResources.GetString(922891175))
                            {
                                return document.Entries.Key.Slots.Zeta;
                            }
                            break;
                        case 'L':
                            if (name == StringResources.GetString(922890497))
                            {
                                return document.Entries.Value.Table.dje_zS64NGBEM_ejd;
                            }
                            break;
                    }

                    break;
                case 20:
                    switch (name[0])
                    {
                        case 'A':
                            if (name == StringResources.GetString(922931197))
                            {
                                return document.Entries.Value.Table.dje_zUCEGMES7TFWWWTCUWS9RD46VRXFNRGB7Q3_ejd;
                            }
                            break;
                        case 'V':
                            if (name == StringResources.GetString(922927135))
                            {
                                return document.Entries.Value.Table.dje_zFZXH6TM36H8CZJY8B763J9BBRLYA_ejd;
                            }
                            break;
                    }

                    break;
                case 7:
                    switch (name[0])
                    {
                        case 'E':
                            if (name == StringResources.GetString(923171466))
                            {
                                return document.Entries.Key.Slots.Holds;
                            }
                            break;
                        case 'X':
                            if (name == StringResources.GetString(922890547))
                            {
                                return document.Entries.Value.Table.dje_zPLM966C3W5NSMMZ_ejd;
                            }
                            break;
                    }

                    break;
                case 4:
                    switch (name[0])
                    {
                        case 'L':
                            if (name == StringResources.GetString(923171562))
                            {
                                return document.Entries.Key.Slots.Upsilon;
                            }
                            break;
                        case 'T':
                            if (name == StringResources.GetString(922892495))
                            {
                                return document.Entries.Key.Slots.Beta;
                            }
                            break;
                    }

                    break;
                case 3:
                    switch (name[0])
                    {
                        case 'A':
                            if (name == StringResources.GetString(922892484))
                            {
                                return document.Entries.Key.Slots.Rho;
                            }
                            break;
                        case 'R':
                            if (name == StringResources.GetString(922893932))
                            {
                                return document.Entries.Key.Slots.Marks;
                            }
                            break;
                    }

                    break;
                // Lengths 15, 16 and 19 each have a single candidate, so they skip the character
                // check and compare the whole string directly.
                case 16:
                    if (name == StringResources.GetString(922890688))
                    {
                        return document.Entries.Value.Table.Section19;
                    }

                    break;
                case 15:
                    if (name == StringResources.GetString(922887059))
                    {
                        return document.Entries.Value.Table.Section56;
                    }

                    break;
                case 19:
                    if (name == StringResources.GetString(922932094))
                    {
                        return document.Entries.Value.Table.Section53;
                    }

                    break;
            }
        }

        // Reached for null input and for any name that matched no comparison. Callers get an
        // exception, never a null result.
        throw new System.ArgumentException(StringResources.GetString(922927108), StringResources.GetString(922968571));
    }

    /// <summary>
    /// Returns 0 on success or the nonzero code from gan on failure. On success the call continues
    /// into InitializeSession, which always returns 0 as shown.
    /// </summary>
    public static int OpenSession(WriteContext output, WriteContext section, WriteContext extra, ObjectRecord document, string name)
    {
        Log2.LogWriter2.Write(StringResources.GetString(922968560) + name + StringResources.GetString(923156690));
        // Prepares the section context with a size argument of 128 before gan uses it.
        PrimitiveReader.rnm(section, 128);
        int result = gan(document, output, section, extra);
        if (result != 0)
        {
            // On failure the section is passed to rod only when it is a distinct context.
            // Releasing output here would affect the caller's main stream.
            if (section != output)
            {
                PrimitiveReader.rod(section);
            }

            return result;
        }

        // Initialization runs only after gan has succeeded, so a failed open leaves
        // document.Entries.Key untouched.
        return InitializeSession(output, section, extra, document, name);
    }

    /// <summary>
    /// Replaces document.Entries.Key with a new ChannelData and then lets ServiceResolver work on
    /// Entries.Value under the given name. Any Slots values read before this call belong to the
    /// discarded object.
    /// </summary>
    public static int InitializeSession(WriteContext output, WriteContext section, WriteContext extra, ObjectRecord document, string name)
    {
        // The Owner property is read and its value discarded.
        _ = document.Owner;
        // The new ChannelData takes the place of any previous one. ResolveTypeByName's Key.Slots
        // branches then return fields of this new instance.
        document.Entries.Key = new ChannelData();
        ServiceResolver.Resolve(name, document.Entries.Value);
        return 0;
    }

    public static int FinishBlock(WriteContext output, WriteContext section, WriteContext extra, ObjectRecord document, FontFile font, int result)
    {
        // Diagnostics are written here only if no end position has been recorded yet;
        // WriteDiagnostics sets EndTicks when it is zero.
        // An empty separate section is released by WriteDiagnostics itself.
        bool sectionReleased = false;
        if (document.EndTicks == 0)
        {
            // This value must be computed before EnsureDiagnostics runs. WriteDiagnostics itself
            // passes an empty separate section to rod, and the flag stops the release below from
            // running a second time on the same context.
            sectionReleased = section != output && PrimitiveReader.rlj(section) <= 0;
            EnsureDiagnostics(output, section, extra, document, font);
        }

        // The output takes the section's vwg and vwi together, but only when the section's vwg is
        // larger. Equal or smaller values leave the output unchanged.
        if (section.vwg > output.vwg)
        {
            output.vwg = section.vwg;
            output.vwi = section.vwi;
        }

        // A non-empty separate section is not released inside WriteDiagnostics, which releases
        // only its own copy and header, so it is released here.
        if (section != output && !sectionReleased)
        {
            PrimitiveReader.rod(section);
        }

        return result;
    }

    /// <summary>
    /// Passes its arguments unchanged to WriteDiagnostics.
    /// </summary>
    public static void ReportDiagnostics(WriteContext output, WriteContext section, WriteContext extra, ObjectRecord document, FontFile font)
    {
        WriteDiagnostics(output, section, extra, document, font);
    }

    /// <summary>
    /// Also a direct pass-through to WriteDiagnostics. FinishBlock calls it only while EndTicks is
    /// still zero.
    /// </summary>
    public static void EnsureDiagnostics(WriteContext output, WriteContext section, WriteContext extra, ObjectRecord document, FontFile font)
    {
        WriteDiagnostics(output, section, extra, document, font);
    }

    /// <summary>
    /// Logs the output position relative to document.Timestamp and records Revision and EndTicks.
    /// If the section holds data, it builds a 12-unit header, fills it through BuildEntityFlags,
    /// and appends the header and then a copy of the section to the output. Otherwise
    /// BuildEntityFlags writes straight into the output. Reassigning the local section parameter
    /// has no effect on the caller's reference.
    /// </summary>
    public static void WriteDiagnostics(WriteContext output, WriteContext section, WriteContext extra, ObjectRecord document, FontFile font)
    {
        Log2.LogWriter5.Write(StringResources.GetString(922968539), output.vwg - document.Timestamp, (int)output.vwi);
        Log2.LogWriter3.Write(StringResources.GetString(922968509), output.vwg - document.Timestamp, output.vwi.ToString(), document.Timestamp);
        // The arithmetic treats rlj as a bit position and Timestamp as a byte offset, which is why
        // Timestamp is multiplied by 8. For example, rlj = 1000 and Timestamp = 100 give 1000 -
        // 800 = 200. Convert.ToUInt32 throws OverflowException when the difference is negative or
        // above uint.MaxValue. The mask equals uint.MaxValue, so all 32 bits are kept.
        document.Revision = System.Convert.ToUInt32(PrimitiveReader.rlj(output) - document.Timestamp * 8) & unchecked((uint)System.Int32.MaxValue * 2 + 1);
        document.Separator = System.Convert.ToChar(1);
        // EndTicks is set only once. A nonzero value from an earlier call stays in place, which is
        // what FinishBlock's zero check relies on.
        if (document.EndTicks == 0)
        {
            document.EndTicks = PrimitiveReader.rlj(output);
        }

        if (PrimitiveReader.rlj(section) > 0)
        {
            // The copy is taken before section is pointed at the header. The copy and the header
            // are both released below once they have been appended.
            WriteContext sectionCopy = new WriteContext(section);
            WriteContext header = new WriteContext();
            // Fills the new header context from output using 12 as the size argument.
            PrimitiveReader.rpm(header, 12, output);
            section = header;
            // The header is filled before either transfer, so the output receives the finished
            // header first and then the section's contents.
            BuildEntityFlags(document, output, section);
            // The order of these two transfers sets the byte layout of the output: the header
            // comes first, then the section copy.
            TraceTransfer(document, output, section);
            TraceTransfer(document, output, sectionCopy);
            PrimitiveReader.rod(sectionCopy);
            PrimitiveReader.rod(header);
            section = output;
        }
        else
        {
            // Empty section path: a separate context has nothing to append and is released here.
            // FinishBlock has already recorded that it must not release it again.
            if (section != output)
            {
                PrimitiveReader.rod(section);
            }

            section = output;
            // With no separate data, the entity flags are built directly in the output.
            BuildEntityFlags(document, output, section);
        }

        TextUtilities.StoreLimit(output);
    }

    /// <summary>
    /// Appends source to target through rpl after logging three values: the source's size, and the
    /// target's position past the document start split into whole bytes and leftover bits. For
    /// example, targetBits = 1003 and startBits = 800 give 203 bits, logged as 25 bytes and 3 bits.
    /// </summary>
    public static void TraceTransfer(ObjectRecord document, WriteContext target, WriteContext source)
    {
        long targetBits = PrimitiveReader.rlj(target);
        long sourceBits = PrimitiveReader.rlj(source);
        long startBits = document.Timestamp * 8;
        Log2.LogWriter3.Write(StringResources.GetString(922968454), sourceBits, (targetBits - startBits) / 8, (targetBits - startBits) % 8);
        // The log above is written before this call, so it shows the target position before the
        // append.
        PrimitiveReader.rpl(target, source);
    }

    /// <summary>
    /// Writes the extra records only when both conditions hold: the document's enum field equals
    /// the listed value, and context.vwl is at least 21. In that case the Primary record goes
    /// first, then the name entries, then the version tag.
    /// </summary>
    public static void ApplyVersionFixups(ObjectRecord document, WriteContext context, WriteContext output)
    {
        if (document.dje_zC66NCAB398UJQYUW2DPAD_ejd == dje_zXTYDKS96ZH4RE9ANY96XQMTLDEAK29R64S6M7F7T_ejd.dje_zHS9XS55AQDNX88EJY_ejd && (int)context.vwl >= 21)
        {
            // The literals 4 and 330 are the last two WriteRecord arguments. EmitNameEntries
            // receives the same 4, while EmitVersionTag receives 3.
            WriteRecord(output, document.Entries.Value.Primary, StringResources.GetString(922928119), 4, 330);
            EmitNameEntries(document, output, 4);
            EmitVersionTag(document, output, 3);
        }
    }

    /// <summary>
    /// Writes one record per alternate using the given groupCode. It writes nothing when Alternates
    /// is null or the output is older than Release13, and it always returns 0.
    /// </summary>
    public static int EmitNameEntries(ObjectRecord document, WriteContext output, int groupCode)
    {
        if (document.Entries.Value.Alternates != null)
        {
            // ClampLength's return value is discarded, so this call does not limit the loop count
            // below.
            ClampLength(StringResources.GetString(922928568), document.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd);
            if (CodeTables.IsAtOrAbove(FormatVersion.Release13, output))
            {
                // The loop bound is the uint count field, not Alternates.Length. The count must
                // not exceed the array's length, or the indexing throws.
                for (int i = 0; i < document.Entries.Value.dje_z9VHXJLSPF4HL47B329VRZ_ejd; i++)
                {
                    WriteRecord(output, document.Entries.Value.Alternates[i], StringResources.GetString(922972132), groupCode, 330);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns 64 when length is above 65280 and 0 otherwise, so 65280 gives 0 and 65281 gives 64.
    /// The name argument is not read.
    /// </summary>
    public static int ClampLength(string name, uint length)
    {
        if (length > 65280)
        {
            return 64;
        }

        return 0;
    }

    /// <summary>
    /// Writes the record with 360 as its last argument at most once. From Release2004 onward it is
    /// written only when the checked field is zero. From Release13 up to Release2004 it is always
    /// written. Before Release13 nothing is written. StoreLimit runs on the output both before and
    /// after.
    /// </summary>
    public static void EmitVersionTag(ObjectRecord document, WriteContext output, int groupCode)
    {
        TextUtilities.StoreLimit(output);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, output))
        {
            if (document.Entries.Value.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd == 0)
            {
                WriteRecord(output, document.Entries.Value.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd, StringResources.GetString(922972097), groupCode, 360);
            }
        }
        else if (CodeTables.IsAtOrAbove(FormatVersion.Release13, output))
        {
            // This branch is reached only for outputs at or above Release13 but below Release2004.
            WriteRecord(output, document.Entries.Value.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd, StringResources.GetString(922972097), groupCode, 360);
        }

        TextUtilities.StoreLimit(output);
    }

    /// <summary>
    /// Writes length characters to the output; capacity appears only in the log. A length of zero
    /// or less writes nothing.
    /// </summary>
    public static void WriteCharBuffer(WriteContext output, char[] chars, int length, int capacity)
    {
        Log2.LogWriter3.Write(StringResources.GetString(922968403), length, capacity);
        if (length > 0)
        {
            // An empty array is written as zero characters instead: length 3 produces three '\0'
            // characters through rmv.
            if (chars.Length == 0)
            {
                for (int i = 0; i < length; i++)
                {
                    PrimitiveReader.rmv(output, '\0');
                }

                return;
            }

            // Writes the first length characters of chars through rno. The array is not checked to
            // be that long.
            PrimitiveReader.rno(output, chars, (uint)length);
        }
    }

    /// <summary>
    /// Writes X and then Y through rog. The groupCode is used only in the log line.
    /// </summary>
    public static void WriteHeaderPair(WriteContext output, Vector33 vector, int groupCode)
    {
        PrimitiveReader.rog(output, vector.X);
        PrimitiveReader.rog(output, vector.Y);
        Log2.LogWriter3.Write(StringResources.GetString(922968628), vector.X, vector.Y, groupCode);
    }

    /// <summary>
    /// Delegates all of its work to WriteTriple with the same arguments.
    /// </summary>
    public static void WriteEnvelope(WriteContext output, Vector33 vector, int groupCode)
    {
        WriteTriple(output, vector, groupCode);
    }

    /// <summary>
    /// Writes count characters of value 1 followed by a single '\0', so count + 1 characters in
    /// all. For count = 2 the output is 1, 1, 0. The text argument is not read, and groupCode is
    /// also unused.
    /// </summary>
    public static void WriteNullPadding(WriteContext output, uint count, string text, int groupCode)
    {
        for (int i = 0; i < count; i++)
        {
            PrimitiveReader.rmv(output, System.Convert.ToChar(1));
        }

        PrimitiveReader.rmv(output, '\0');
        Log2.LogWriter3.Write(StringResources.GetString(922968378), count);
    }

    /// <summary>
    /// Runs WriteDiagnostics only for outputs at or above Release13. StoreLimit runs in every case,
    /// and result is returned unchanged. Unlike FinishBlock, this method does not check EndTicks or
    /// release the section.
    /// </summary>
    public static int ReportIfDiagnostic(WriteContext output, WriteContext section, WriteContext extra, ObjectRecord document, FontFile font, int result)
    {
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, output))
        {
            WriteDiagnostics(output, section, extra, document, font);
        }

        TextUtilities.StoreLimit(output);
        return result;
    }
}
