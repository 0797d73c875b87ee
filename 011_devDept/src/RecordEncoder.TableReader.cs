/*
 * Reads one table object's fields from the stream into the record reached through app.Entries.Key,
 * and picks the layout from the file's format version. Plain values come from chFile. Handle-style
 * reads (qsk, qsl, qst) go through chFile2, a second context built from chFile. Text and color
 * values are passed chOut, which qtc may replace before any field is read. Release 2010 and later
 * files read a short header, hand the bulk to WriteBody, then read break and modifier lists; older
 * files read insertion data, attribute links, the cell grid and four override sections inline. A
 * failed cap check, an unknown scale kind or an ApplyFlags stop ends the read early; otherwise qsx
 * supplies the return value.
 */
using System;

internal sealed partial class RecordEncoder {
    /// <summary>
    /// The method returns 8 for an unknown ScaleKind and 64 when any count fails its uhl cap. It
    /// returns ApplyFlags' value when that value has bit 8 set, and otherwise whatever the final
    /// qsx call returns. file and vars are used only by qtc; pFile and app are passed along to
    /// every handle read.
    /// </summary>
    public static int SerializeModule(string file, ObjectRecord app, WriteContext chFile, FontFile pFile,
        ObjectType vars) {
        // Holds ApplyFlags' return inside the cell loop so that a set bit 8 can end the method at
        // once; on normal completion qsx overwrites it before the return.
        int result = 0;
        // This second context receives every qsk, qsl and qst call below, so handle-style reads
        // stay on a context separate from the plain value reads on chFile.
        WriteContext chFile2 = new WriteContext(chFile);
        // chOut starts as chFile, but qtc receives it by ref and may swap it; every later uil and
        // WriteWithVersion call uses whatever chOut holds after that call.
        WriteContext chOut = chFile;
        // This must run before any field read, since it is the only place chOut can change and it
        // sees both contexts first.
        ServiceResolver.qtc(chFile, app, file, vars, chFile2, ref chOut);
        dje_z9253YRCD_ejd container = app.Entries.Key;
        // Every field read below lands in this table object; the container is reached only to get
        // here.
        dje_zXSQ79KGSD2W8EHME96WBNP9PWP7A_ejd table = container.dje_z2M8CRSQW_ejd.dje_zKX3J46PG_ejd;
        FeatureFlags.uho(chFile, app);
        // Two layouts split here: the short 2010+ header followed by WriteBody, or the full older
        // layout. A second 2010 check near the end adds break data only for the newer files.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, chFile)) {
            ServiceResolver.ReadCharValue(chFile, ref table.Symbol, 0);
            // In the 2010+ layout the TableStyle handle is read here, between Symbol and Bank, and
            // is passed to qsk again at the end of the method.
            ServiceResolver.qsk(chFile2, 5, pFile, app, ref table.TableStyle.dje_z2VX7ZK945WB9Z9BRBAW9W_ejd, 342);
            ServiceResolver.ReadUIntValue(chFile, ref table.Bank, 0);
            // This check nests inside the Release 2010 branch and uses IsAbove rather than IsAtLeast, so
            // Channel is read only when IsAbove also holds for 2010.
            if (ServiceResolver.IsAbove(FormatVersion.Release2010, chFile)) {
                ServiceResolver.ReadCharCode(chFile, ref table.Channel, 0);
            }
            // Program is read only when IsAbove holds for Release 2013. The two IsAbove checks are
            // separate, so a file can take either read without the other.
            if (ServiceResolver.IsAbove(FormatVersion.Release2013, chFile)) {
                ServiceResolver.ReadUIntValue(chFile, ref table.Program, 0);
            }
            // Whatever WriteBody returns is not kept, so control always goes on to the 2010 break
            // data block and then qsx.
            WriteBody(chFile, chFile2, chOut, app, pFile, table);
        } else {
            // Older layout starts with the insertion point; the reads below must stay in this
            // order because each one takes the next value from chFile.
            ServiceResolver.ReadPoint3DChecked(ref table.InsertionPoint, 10, chFile);
            // The scale point is read directly only for files in the Release 13 to 14 range. For
            // Release 2000 and later it comes from the ScaleKind code below.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, chFile)) {
                ServiceResolver.ReadPoint3D(ref table.dje_zUABT8SZK_ejd, 41, chFile);
            }
            _ = FeatureFlags.ugb;
            _ = FeatureFlags.uga;
            // ScaleKind picks how the three scale components are stored. With 0, the first is read
            // and the other two are read as bit doubles defaulting to it. With 1, the first is 1.0
            // and the other two are read defaulting to 1.0. With 2, one value is read and copied
            // to all three. With 3, all three are 1.0.
            if (FeatureFlags.ufz && ServiceResolver.IsAtLeast(FormatVersion.Release2000, chFile)) {
                // ScaleKind is read only when ufz is set and the file is Release 2000 or later;
                // otherwise the scale point keeps the value read above for Release 13 to 14, or
                // whatever it held before.
                ServiceResolver.ReadCharFlag(chFile, ref table.ScaleKind, 0);
                char scaleKind = table.ScaleKind;
                if (scaleKind != '\0') {
                    if (scaleKind != '\u0001') {
                        if (scaleKind != '\u0002') {
                            // Any ScaleKind value above 3 is an unknown scale kind. The code clears
                            // ScaleKind, resets the resolver and stops with code 8, so nothing after
                            // this point is read.
                            if (scaleKind != '\u0003') {
                                table.ScaleKind = '\0';
                                ServiceResolver.Reset();
                                return 8;
                            }
                            // Kind 3 sets all three components to 1.0 without reading anything
                            // from the stream.
                            table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd = 1.0;
                            table.dje_zUABT8SZK_ejd.dje_zUAQ3FUNS_ejd = 1.0;
                            table.dje_zUABT8SZK_ejd.dje_zB2MTLCU2_ejd = 1.0;
                        } else {
                            // Kind 2 reads one bounded value and copies it, so a stored 2.5 gives
                            // a scale of 2.5, 2.5, 2.5.
                            ServiceResolver.ReadBoundedDouble(app, chFile, ref table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd,
                                41);
                            table.dje_zUABT8SZK_ejd.dje_zUAQ3FUNS_ejd =
                                table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd;
                            table.dje_zUABT8SZK_ejd.dje_zB2MTLCU2_ejd =
                                table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd;
                        }
                    } else {
                        // Kind 1 fixes the first component at 1.0 and reads only the other two,
                        // each with 1.0 as its default.
                        table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd = 1.0;
                        ServiceResolver.ReadBitDouble(ref table.dje_zUABT8SZK_ejd.dje_zUAQ3FUNS_ejd, 1.0, chFile, 42);
                        ServiceResolver.ReadBitDouble(ref table.dje_zUABT8SZK_ejd.dje_zB2MTLCU2_ejd, 1.0, chFile, 43);
                    }
                } else {
                    // Kind 0 must read the first component before the other two, because its value
                    // is the default passed to both bit double reads; a stored 3.0 with both
                    // defaults taken gives 3.0, 3.0, 3.0.
                    ServiceResolver.ReadBoundedDouble(app, chFile, ref table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd,
                        41);
                    ServiceResolver.ReadBitDouble(ref table.dje_zUABT8SZK_ejd.dje_zUAQ3FUNS_ejd,
                        table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd, chFile, 42);
                    ServiceResolver.ReadBitDouble(ref table.dje_zUABT8SZK_ejd.dje_zB2MTLCU2_ejd,
                        table.dje_zUABT8SZK_ejd.dje_zWEW6Y5WA_ejd, chFile, 43);
                }
                _ = FlagSwitches.OptionFive;
            }
            ServiceResolver.ReadDoubleWrapper(ref table.Rotation, 50, chFile);
            ServiceResolver.ReadPoint3DChecked(ref table.Extrusion, 210, chFile);
            // HasAttributes later decides whether FirstAttribute, LastAttribute and SeqEnd are
            // present, so it must be read before those handles.
            ServiceResolver.ReadCharCode(chFile, ref table.HasAttributes, 66);
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, chFile)) {
                // Below Release 2004 this count is not read and the Attributes list read further
                // down is skipped too.
                ServiceResolver.ReadUIntValue(chFile, ref table.dje_z6PH35QKLU72JWREL7CCVV_ejd, 0);
                // uhl is given a cap of 10000 for this count. When it reports non-zero the count
                // is zeroed and the read stops with 64, before the count is used to size the
                // Attributes list below.
                if (FeatureFlags.uhl(table.dje_z6PH35QKLU72JWREL7CCVV_ejd, 10000) != 0) {
                    table.dje_z6PH35QKLU72JWREL7CCVV_ejd = 0U;
                    return 64;
                }
            }
            // The block header handle is read on every older-layout file, whatever the attribute
            // settings.
            ServiceResolver.qsk(chFile2, 5, pFile, app, ref table.BlockHeader, 2);
            // FirstAttribute and LastAttribute are present only in the Release 13 to 2000 range and only when
            // HasAttributes is non-zero. This check must keep both conditions.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, chFile) &&
                table.HasAttributes != 0) {
                ServiceResolver.qsk(chFile2, 4, pFile, app, ref table.FirstAttribute, 0);
                ServiceResolver.qsk(chFile2, 4, pFile, app, ref table.LastAttribute, 0);
            }
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, chFile)) {
                if (!FlagSwitches.EnableFirstFlags) {
                    _ = FlagSwitches.OptionOne;
                }
                // The number of Attributes entries comes from the count read and checked above, so
                // that count must be read before this call.
                ServiceResolver.qst(chFile2, ref table.Attributes,
                    (int)table.dje_z6PH35QKLU72JWREL7CCVV_ejd, 4, pFile, app);
            }
            // SeqEnd is present only when HasAttributes is non-zero, whatever the version.
            if (table.HasAttributes != 0) {
                ServiceResolver.qsk(chFile2, 3, pFile, app, ref table.SeqEnd, 0);
            }
            // In the older layout the TableStyle handle follows SeqEnd and comes before the table
            // value flag and direction.
            ServiceResolver.qsk(chFile2, 5, pFile, app,
                ref table.TableStyle.dje_z2VX7ZK945WB9Z9BRBAW9W_ejd,
                342);
            ServiceResolver.ReadUShortField(chFile, ref table.TableValueFlag, 90);
            ServiceResolver.ReadPoint3DChecked(ref table.HorizontalDirection, 11, chFile);
            // Columns are read and checked before rows, and each count is tested right after its
            // own read, so a bad column count stops the read before RowCount is touched.
            ServiceResolver.ReadUIntValue(chFile, ref table.ColumnCount, 92);
            // ColumnCount and RowCount are checked against a cap of 5000 before they size the ColumnWidths and
            // RowHeights arrays and the cell grid. On failure the value is zeroed and the read stops with 64.
            if (FeatureFlags.uhl(table.ColumnCount, 5000) != 0) {
                table.ColumnCount = 0U;
                return 64;
            }
            ServiceResolver.ReadUIntValue(chFile, ref table.RowCount, 91);
            if (FeatureFlags.uhl(table.RowCount, 5000) != 0) {
                table.RowCount = 0U;
                return 64;
            }
            // ColumnWidths is sized by ColumnCount and RowHeights by RowCount, so both counts must
            // already have passed their caps.
            ServiceResolver.ReadValues(chFile, ref table.ColumnWidths, StringResources.GetString(922894092),
                table.ColumnCount, app, 142);
            ServiceResolver.ReadValues(chFile, ref table.RowHeights, StringResources.GetString(922894092),
                table.RowCount, app, 141);
            // This is the cell count of the grid. For example, RowCount 4 and ColumnCount 3 give 12 cells,
            // one HeaderRecord each. If either count is zero, Cells is never allocated and the
            // loop below does not run.
            table.dje_zHAGC4K2Z6H9KRGA_ejd =
                table.RowCount *
                table.ColumnCount;
            if (table.dje_zHAGC4K2Z6H9KRGA_ejd > 0UL) {
                // Each cell gets its own HeaderRecord before the loop, so every later ref write
                // into Cells has an object to fill.
                table.Cells = new HeaderRecord[table.dje_zHAGC4K2Z6H9KRGA_ejd];
                for (ulong index = 0UL; index < table.dje_zHAGC4K2Z6H9KRGA_ejd; index += 1UL) {
                    table.Cells[index] = new HeaderRecord();
                }
            }
            ulong cell = 0UL;
            while (cell < table.dje_zHAGC4K2Z6H9KRGA_ejd) {
                // Version is read first for each cell because it selects which of the blocks below
                // run for that cell.
                FeatureFlags.uir(chFile, ref table.Cells[(int)cell].Version, 171);
                object kind = null;
                // The kind arrives as an object and is unboxed to char, so uiu must leave a boxed
                // char in kind for this cast to succeed.
                FeatureFlags.uiu(chFile, ref kind, StringResources.GetString(922894083), 172);
                table.Cells[(int)cell].KindCode = (char)kind;
                FeatureFlags.uip(chFile, ref table.Cells[(int)cell].SubKindCode, 173);
                FeatureFlags.uip(chFile, ref table.Cells[(int)cell].ClassCode, 174);
                FeatureFlags.uij(chFile, ref table.Cells[(int)cell].Offset, 175);
                FeatureFlags.uij(chFile, ref table.Cells[(int)cell].Length, 176);
                FeatureFlags.ugf();
                // Scale is read for every cell, whatever its Version.
                FeatureFlags.uhx(chFile, ref table.Cells[(int)cell].Scale, 145);
                // Version 1 reads a Child handle, a label through chOut and a status value.
                if (table.Cells[(int)cell].Version == 1) {
                    ServiceResolver.qsl(chFile2, 3, pFile, app, ref table.Cells[(int)cell].Child);
                    FeatureFlags.uil(chFile, ref table.Cells[(int)cell].Label, chOut,
                        app, 1);
                    FeatureFlags.uip(chFile, ref table.Cells[(int)cell].Status, 0);
                }
                // Version 2 reads a Primary handle and weight, then a status; a non-zero status
                // leads to a list of items.
                if (table.Cells[(int)cell].Version == 2) {
                    ServiceResolver.qsl(chFile2, 3, pFile, app, ref table.Cells[(int)cell].Primary);
                    FeatureFlags.uhx(chFile, ref table.Cells[(int)cell].Weight, 144);
                    FeatureFlags.uip(chFile, ref table.Cells[(int)cell].Status, 0);
                    if (table.Cells[(int)cell].Status != 0) {
                        // Count is not assigned in this method, so the Items size comes from the
                        // value the cell already holds; when it is zero, neither the allocation
                        // nor the item loop runs.
                        if (table.Cells[(int)cell].Count > 0U) {
                            table.Cells[(int)cell].Items =
                                new ElementRecord3[(int)table.Cells[(int)cell].Count];
                            for (int i = 0; i < table.Cells[(int)cell].Count; i += 1) {
                                table.Cells[(int)cell].Items[i] = new ElementRecord3();
                            }
                        }
                        for (int j = 0; j < table.Cells[(int)cell].Count; j += 1) {
                            // Each item reads a descriptor handle, an index and a label, in that
                            // order.
                            ServiceResolver.qsl(chFile2, 4, pFile, app,
                                ref table.Cells[(int)cell].Items[j].Descriptor);
                            ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Items[j].Index, 179);
                            FeatureFlags.uil(chFile, ref table.Cells[(int)cell].Items[j].Label, chOut,
                                app, 300);
                        }
                    }
                }
                // The stamp block runs only for Version 1 or 2 cells whose Status is exactly 1. A
                // Version 2 cell with Status 2 reads its items but no stamp block, while Status 1
                // reads both.
                if (table.Cells != null &&
                    (table.Cells[(int)cell].Version == 1 ||
                     table.Cells[(int)cell].Version == 2) &&
                    table.Cells[(int)cell].Status == 1) {
                    // Each Stamp bit adds one optional field. The bits are tested in the order the
                    // fields sit in the stream, not in ascending bit order, so this sequence must
                    // be kept. For example, flags 1026 (bits 2 and 1024) read Tag3 and then Width.
                    FeatureFlags.uij(chFile, ref table.Cells[(int)cell].Stamp, 0);
                    uint flags = table.Cells[(int)cell].Stamp;
                    // The second tag is read whatever the flags are, before any optional field,
                    // and is unboxed to char like the kind above.
                    object tag = null;
                    FeatureFlags.uiu(chFile, ref tag, StringResources.GetString(922894083), 0);
                    table.Cells[(int)cell].Tag2 = (char)tag;
                    if ((flags & 1U) != 0U) {
                        FeatureFlags.uid(chFile, ref table.Cells[(int)cell].Group,
                            StringResources.GetString(922893993), 170);
                    }
                    if ((flags & 2U) != 0U) {
                        FeatureFlags.uip(chFile, ref table.Cells[(int)cell].Tag3, 283);
                    }
                    if ((flags & 4U) != 0U) {
                        ServiceResolver.WriteWithVersion2(chFile, chOut, table.Cells[(int)cell].Header, 63);
                    }
                    if ((flags & 8U) != 0U) {
                        // Bit 8 reads Body and then a Child handle, and bit 16 reads Child again.
                        // With both set, qsl is called on Child twice, in that order.
                        ServiceResolver.WriteWithVersion2(chFile, chOut, table.Cells[(int)cell].Body, 64);
                        ServiceResolver.qsl(chFile2, 3, pFile, app, ref table.Cells[(int)cell].Child);
                    }
                    if ((flags & 16U) != 0U) {
                        ServiceResolver.qsl(chFile2, 3, pFile, app, ref table.Cells[(int)cell].Child);
                    }
                    if ((flags & 32U) != 0U) {
                        FeatureFlags.uhx(chFile, ref table.Cells[(int)cell].Ratio, 140);
                    }
                    if ((flags & 64U) != 0U) {
                        ServiceResolver.WriteWithVersion2(chFile, chOut, table.Cells[(int)cell].Footer, 69);
                    }
                    // From here the reads come in groups of three: a value with bit b, then counts
                    // with bit b shifted left by 4 and by 8. For example, 64 Footer is followed by
                    // 1024 Width and 16384 Height, and 128 Margin by 2048 Depth and 32768 Rank.
                    if ((flags & 1024U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Width, 279);
                    }
                    if ((flags & 16384U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Height, 289);
                    }
                    if ((flags & 128U) != 0U) {
                        ServiceResolver.WriteWithVersion2(chFile, chOut, table.Cells[(int)cell].Margin, 65);
                    }
                    if ((flags & 2048U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Depth, 275);
                    }
                    if ((flags & 32768U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Rank, 285);
                    }
                    if ((flags & 256U) != 0U) {
                        ServiceResolver.WriteWithVersion2(chFile, chOut, table.Cells[(int)cell].Padding, 66);
                    }
                    if ((flags & 4096U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Slot, 276);
                    }
                    if ((flags & 65536U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Cell, 286);
                    }
                    if ((flags & 512U) != 0U) {
                        ServiceResolver.WriteWithVersion2(chFile, chOut, table.Cells[(int)cell].Border, 68);
                    }
                    if ((flags & 8192U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Index16, 278);
                    }
                    if ((flags & 131072U) != 0U) {
                        ServiceResolver.ReadUShortCount(chFile, ref table.Cells[(int)cell].Count16, 288);
                    }
                    // Span is always read for stamped cells, just before their Extras are handed
                    // to ApplyFlags.
                    FeatureFlags.uij(chFile, ref table.Cells[(int)cell].Span, 0);
                    result = ApplyFlags(chFile, chFile2, chOut, app, pFile,
                        table.Cells[(int)cell].Extras);
                    // A set bit 8 ends the whole method with that value, so the cells that remain
                    // and every later section go unread. A result of 9 stops here, while 4 goes on
                    // to the next cell.
                    if ((result & 8) != 0) {
                        return result;
                    }
                }
                cell += 1UL;
            }
            // Each of the four override sections that follow has the same shape: a presence byte,
            // then, if it is non-zero, a flag mask whose bits each add one field.
            ServiceResolver.ReadCharCode(chFile, ref table.HasTableOverrides, 0);
            if (table.HasTableOverrides != 0) {
                ServiceResolver.ReadUIntValue(chFile, ref table.TableOverrideFlags, 93);
                uint bits = (uint)table.TableOverrideFlags;
                if ((bits & 1U) != 0U) {
                    ServiceResolver.ReadCharCode(chFile, ref table.TitleSuppressed, 280);
                }
                // This field is read whenever table overrides are present; bit 2 of the mask is
                // never tested.
                ServiceResolver.ReadCharCode(chFile, ref table.dje_zVF8VK6TMET6X75G9EFFWJGJN5LJA_ejd, 281);
                if ((bits & 4U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.FlowDirection, 70);
                }
                if ((bits & 8U) != 0U) {
                    ServiceResolver.ReadRangedDouble(ref table.HorizontalCellMargin, 40, chFile);
                }
                if ((bits & 16U) != 0U) {
                    ServiceResolver.ReadRangedDouble(ref table.VerticalCellMargin, 41, chFile);
                }
                if ((bits & 32U) != 0U) {
                    // The row colors are passed by value with chOut, not by ref, unlike the fields
                    // read above.
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleRowColor, 64);
                }
                if ((bits & 64U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.HeaderRowColor, 64);
                }
                if ((bits & 128U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataRowColor, 64);
                }
                if ((bits & 256U) != 0U) {
                    ServiceResolver.ReadCharCode(chFile, ref table.TitleRowFillNone, 283);
                }
                if ((bits & 512U) != 0U) {
                    ServiceResolver.ReadCharCode(chFile, ref table.HeaderRowFillNone, 283);
                }
                if ((bits & 1024U) != 0U) {
                    ServiceResolver.ReadCharCode(chFile, ref table.DataRowFillNone, 283);
                }
                if ((bits & 2048U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleRowFillColor, 63);
                }
                if ((bits & 4096U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.HeaderRowFillColor, 63);
                }
                // When bit 8192 is set, the Bus handle is read together with DataRowFillColor.
                if ((bits & 8192U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataRowFillColor, 63);
                    ServiceResolver.qsk(chFile2, ServiceResolver.qrk, pFile, app,
                        ref table.Bus, 7);
                }
                if ((bits & 16384U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleRowAlignment, 170);
                }
                if ((bits & 32768U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderRowAlignment, 170);
                }
                if ((bits & 65536U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataRowAlignment, 170);
                }
                if ((bits & 131072U) != 0U) {
                    // The three text style handles use kind 5 through chFile2, the same path as
                    // the other handle reads.
                    ServiceResolver.qsk(chFile2, 5, pFile, app,
                        ref table.dje_zW2M39TLL62TAYHA5FY4EA_ejd, 7);
                }
                if ((bits & 262144U) != 0U) {
                    ServiceResolver.qsk(chFile2, 5, pFile, app,
                        ref table.dje_zC6PSRY62SMB9TEYLMLV8X_ejd, 7);
                }
                if ((bits & 524288U) != 0U) {
                    ServiceResolver.qsk(chFile2, 5, pFile, app,
                        ref table.DataTextStyle, 7);
                }
                if ((bits & 1048576U) != 0U) {
                    // The three row heights use the same ranged double read as the cell margins
                    // and are the last fields of this section.
                    ServiceResolver.ReadRangedDouble(ref table.TitleRowHeight, 140, chFile);
                }
                if ((bits & 2097152U) != 0U) {
                    ServiceResolver.ReadRangedDouble(ref table.HeaderRowHeight, 140, chFile);
                }
                if ((bits & 4194304U) != 0U) {
                    ServiceResolver.ReadRangedDouble(ref table.DataRowHeight, 140, chFile);
                }
            }
            ServiceResolver.ReadCharCode(chFile, ref table.HasBorderColorOverrides, 0);
            if (table.HasBorderColorOverrides != 0) {
                // The border color mask uses 18 bits, 1 through 131072, in ascending order: six
                // edges each for the title, header and data rows.
                ServiceResolver.ReadUIntValue(chFile, ref table.BorderColorOverrideFlags, 94);
                uint bits = (uint)table.BorderColorOverrideFlags;
                if ((bits & 1U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleHorizontalTopColor, 64);
                }
                if ((bits & 2U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleHorizontalInsideColor, 65);
                }
                if ((bits & 4U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleHorizontalBottomColor, 66);
                }
                if ((bits & 8U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleVerticalLeftColor, 63);
                }
                if ((bits & 16U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleVerticalInsideColor, 68);
                }
                if ((bits & 32U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.TitleVerticalRightColor, 69);
                }
                if ((bits & 64U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.dje_zT937MTCKFAN55V7BDZB28C9K497A_ejd, 64);
                }
                if ((bits & 128U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.HeaderHorizontalInsideColor, 65);
                }
                if ((bits & 256U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.HeaderHorizontalBottomColor, 66);
                }
                if ((bits & 512U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.HeaderVerticalLeftColor, 63);
                }
                if ((bits & 1024U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.HeaderVerticalInsideColor, 68);
                }
                if ((bits & 2048U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.HeaderVerticalRightColor, 69);
                }
                if ((bits & 4096U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataHorizontalTopColor, 64);
                }
                if ((bits & 8192U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataHorizontalInsideColor, 65);
                }
                if ((bits & 16384U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataHorizontalBottomColor, 66);
                }
                if ((bits & 32768U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataVerticalLeftColor, 63);
                }
                if ((bits & 65536U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataVerticalInsideColor, 68);
                }
                if ((bits & 131072U) != 0U) {
                    ServiceResolver.WriteWithVersion(chFile, chOut, table.DataVerticalRightColor, 69);
                }
            }
            ServiceResolver.ReadCharCode(chFile, ref table.dje_z2THBECUNH7TENNUJKLZDLF4L475W86ASWW_ejd, 0);
            if (table.dje_z2THBECUNH7TENNUJKLZDLF4L475W86ASWW_ejd != 0) {
                // The lineweight mask follows the same 18-bit layout and order as the color
                // section above, with each present field read as an unsigned short.
                ServiceResolver.ReadUIntValue(chFile, ref table.BorderLineweightOverrideFlags, 95);
                uint bits = (uint)table.BorderLineweightOverrideFlags;
                if ((bits & 1U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleHorizontalTopLineweight, 0);
                }
                if ((bits & 2U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleHorizontalInsideLineweight, 0);
                }
                if ((bits & 4U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleHorizontalBottomLineweight, 0);
                }
                if ((bits & 8U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.dje_z4DXJA9D9SLFY6T79C9XE6JRKA99UHYP2SW_ejd, 0);
                }
                if ((bits & 16U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleVerticalInsideLineweight, 0);
                }
                if ((bits & 32U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleVerticalRightLineweight, 0);
                }
                if ((bits & 64U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderHorizontalTopLineweight, 0);
                }
                if ((bits & 128U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderHorizontalInsideLineweight, 0);
                }
                if ((bits & 256U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.dje_zM5CM45JCS347CLRX34V4WS7ZEU4DEDV6SX_ejd, 0);
                }
                if ((bits & 512U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderVerticalLeftLineweight, 0);
                }
                if ((bits & 1024U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderVerticalInsideLineweight, 0);
                }
                if ((bits & 2048U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderVerticalRightLineweight, 0);
                }
                if ((bits & 4096U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.dje_zLMG5DCDNCTEY3USE7GLBPD3WYZY5T5KNN2_ejd, 0);
                }
                if ((bits & 8192U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataHorizontalInsideLineweight, 0);
                }
                if ((bits & 16384U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.dje_zZP3FMJAR7MEVEFQ4GDWX7BZE3MYYPCUBKW_ejd, 0);
                }
                if ((bits & 32768U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataVerticalLeftLineweight, 0);
                }
                if ((bits & 65536U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataVerticalInsideLineweight, 0);
                }
                if ((bits & 131072U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataVerticalRightLineweight, 0);
                }
            }
            ServiceResolver.ReadCharCode(chFile, ref table.HasBorderVisibilityOverrides, 0);
            if (table.HasBorderVisibilityOverrides != 0) {
                // The visibility mask repeats the same 18-bit layout once more. It is the last
                // override section before the closing data read.
                ServiceResolver.ReadUIntValue(chFile, ref table.BorderVisibilityOverrideFlags, 96);
                uint bits = (uint)table.BorderVisibilityOverrideFlags;
                if ((bits & 1U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleHorizontalTopVisibility, 0);
                }
                if ((bits & 2U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleHorizontalInsideVisibility, 0);
                }
                if ((bits & 4U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleHorizontalBottomVisibility, 0);
                }
                if ((bits & 8U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleVerticalLeftVisibility, 0);
                }
                if ((bits & 16U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleVerticalInsideVisibility, 0);
                }
                if ((bits & 32U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.TitleVerticalRightVisibility, 0);
                }
                if ((bits & 64U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderHorizontalTopVisibility, 0);
                }
                if ((bits & 128U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderHorizontalInsideVisibility, 0);
                }
                if ((bits & 256U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderHorizontalBottomVisibility, 0);
                }
                if ((bits & 512U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderVerticalLeftVisibility, 0);
                }
                if ((bits & 1024U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.HeaderVerticalInsideVisibility, 0);
                }
                if ((bits & 2048U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.dje_zXQ4SQKV6FADTZ79NNWQJRAP5TSPA_ejd, 0);
                }
                if ((bits & 4096U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataHorizontalTopVisibility, 0);
                }
                if ((bits & 8192U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataHorizontalInsideVisibility, 0);
                }
                if ((bits & 16384U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataHorizontalBottomVisibility, 0);
                }
                if ((bits & 32768U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataVerticalLeftVisibility, 0);
                }
                if ((bits & 65536U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataVerticalInsideVisibility, 0);
                }
                if ((bits & 131072U) != 0U) {
                    ServiceResolver.ReadUShortField(chFile, ref table.DataVerticalRightVisibility, 0);
                }
            }
            // This call ends the older layout; the 2010+ path makes the same call after its
            // modifier list.
            ServiceResolver.ReadVersion13Data(chFile, app);
        }
        // Only Release 2010 and later files reach this block, after WriteBody; older files skip
        // directly to qsx.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, chFile)) {
            ServiceResolver.ReadUShortField(chFile, ref table.dje_zAFSE9A2FZ6BTDHA_ejd, 0);
            ServiceResolver.ReadPoint3DChecked(ref table.Anchor, 11, chFile);
            ServiceResolver.ReadUIntValue(chFile, ref table.dje_zZC8QAVE6X2XKJYZQNTS5C_ejd, 0);
            // When this count is zero, the six fields from Frame to Total and the Sequences list
            // are all skipped.
            if (table.dje_zZC8QAVE6X2XKJYZQNTS5C_ejd != 0U) {
                ServiceResolver.ReadUIntValue(chFile, ref table.Frame, 0);
                ServiceResolver.ReadUIntValue(chFile, ref table.Block, 0);
                ServiceResolver.ReadRangedDouble(ref table.Scale, 0, chFile);
                ServiceResolver.ReadUIntValue(chFile, ref table.Length, 0);
                ServiceResolver.ReadUIntValue(chFile, ref table.Capacity, 0);
                ServiceResolver.ReadUIntValue(chFile, ref table.Total, 0);
                // Total is capped at 5000 before it sizes Sequences; a failure zeroes it and stops
                // the read with 64.
                if (FeatureFlags.uhl(table.Total, 5000) != 0) {
                    table.Total = 0U;
                    return 64;
                }
                if (table.Total > 0U) {
                    table.Sequences =
                        new Record[(int)table.Total];
                    for (int k = 0; k < table.Total; k += 1) {
                        table.Sequences[k] = new Record();
                    }
                }
                // Each sequence reads three values; a zero Total leaves Sequences unallocated and
                // reads nothing here.
                for (ulong n = 0U; n < table.Total; n += 1U) {
                    FeatureFlags.uiq(chFile, ref table.Sequences[(int)n].primary, 0);
                    FeatureFlags.uhx(chFile, ref table.Sequences[(int)n].weight, 0);
                    FeatureFlags.uij(chFile, ref table.Sequences[(int)n].flags, 0);
                }
            }
            // Revision is read whether or not the block above ran. It is capped at 5000 like Total
            // and then sizes the Modifiers list.
            ServiceResolver.ReadUIntValue(chFile, ref table.Revision, 0);
            if (FeatureFlags.uhl(table.Revision, 5000) != 0) {
                table.Revision = 0U;
                return 64;
            }
            if (table.Revision > 0U) {
                table.Modifiers =
                    new ListEntry[(int)table.Revision];
                for (int l = 0; l < table.Revision; l += 1) {
                    table.Modifiers[l] = new ListEntry();
                }
            }
            // Each modifier entry reads three values in a fixed order; a zero Revision reads none.
            for (ulong entry = 0U; entry < table.Revision; entry += 1U) {
                FeatureFlags.uiq(chFile, ref table.Modifiers[(int)entry].uwy, 0);
                FeatureFlags.uij(chFile, ref table.Modifiers[(int)entry].uwz, 0);
                FeatureFlags.uij(chFile, ref table.Modifiers[(int)entry].uxa, 0);
            }
            ServiceResolver.ReadVersion13Data(chFile, app);
            // In Release 2010 and later the TableStyle handle is read at the very end, after the
            // break data.
            ServiceResolver.qsk(chFile2, 5, pFile, app, ref table.TableStyle.dje_z2VX7ZK945WB9Z9BRBAW9W_ejd, 342);
        }
        // qsx gets both contexts and the current chOut last, and its value is the method's return
        // on every path that reaches this line.
        result = ServiceResolver.qsx(chFile, chFile2, chOut, app, 0);
        return result;
    }
}
