internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Writes one table record to the context after its object header and returns the result of
    /// Emitter.Finish, or returns early without calling Finish when a cell's content check sets bit
    /// 8. Release2010 and later write a short header, hand the table body to WriteTables, and then
    /// add a sequence, modifier and style tail. Older versions write the block reference fields,
    /// the grid, every cell and four optional override sections inline.
    /// </summary>
    public static int WriteSheet(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        // num stays 0 unless a cell with OverrideMode 1 reaches ValidateInstruction. It is either
        // returned directly on cancel or passed to Finish at the end, so Release2010 and later
        // always finish with 0.
        int num = 0;
        // copy is a separately constructed WriteContext made from context, while source is the
        // very same object as context. Both are handed to WriteObjectHeader together with context
        // itself.
        WriteContext copy = new WriteContext(context);
        WriteContext source = context;
        // The header goes first, so every field written below lands after it in the same context.
        Emitter.WriteObjectHeader(context, document, name, objectType, copy, source);
        // Every field below comes from this one record. AttributeCount and CellCount on it can be
        // changed while writing, so the caller's record can differ after the call.
        var record = document.Entries.Key.Slots.Data;
        // The version check picks one of two layouts. Release2010 and later skip the whole inline
        // grid and cell loop in the else branch, and are the only versions that reach the second
        // version block near the end of the method.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            // The Symbol name, the TableStyle handle and Bank are written for every version from
            // Release2010 on. Channel and Program below depend on stricter version checks.
            Emitter.WriteName(StringResources.GetString(922936080), record.Symbol, context, 0);
            Emitter.WriteEncoded(context, record.TableStyle.Handle, StringResources.GetString(922922815), 5, 342);
            Emitter.WriteUInt32(StringResources.GetString(922922798), record.Bank, context, 0);
            // IsAbove excludes Release2010 itself, so a file at exactly Release2010 gets no
            // Channel field, while any later version gets one.
            if (ServiceResolver.IsAbove(FormatVersion.Release2010, context))
            {
                Emitter.WriteInt32(StringResources.GetString(922922781), record.Channel, context, 0);
            }
            // Program needs a version strictly above Release2013, so a Release2013 file writes
            // Symbol, TableStyle, Bank and Channel but not Program.
            if (ServiceResolver.IsAbove(FormatVersion.Release2013, context))
            {
                Emitter.WriteUInt32(StringResources.GetString(922936063), record.Program, context, 0);
            }
            // For these versions the rows, columns and cells are written by WriteTables from the
            // same record, not by the inline loop in the else branch. The method then drops to the
            // second version block, which adds sequences, modifiers and a second TableStyle
            // handle.
            WriteTables(context, record);
        }
        else
        {
            // The older layout opens with a marker. A second WriteMarker call after SeqEnd
            // separates the block reference fields before it from the table fields after it.
            Emitter.WriteMarker(StringResources.GetString(922922765), context);
            // The insertion point is written with code 10. HorizontalDirection and Anchor further
            // down use code 11.
            Emitter.WritePoint(context, record.InsertionPoint, StringResources.GetString(922926886), 10);
            // Tone is written here only for the Release13 to Release14 range. If
            // FeatureFlags.WriteTriggers is also on, the next block writes Tone again with the
            // same code 41, so such a file carries the value twice.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
            {
                Emitter.WriteReal(context, record.Tone, StringResources.GetString(922938009), 41);
            }
            // WriteTriggers is a static switch read regardless of the format version. When it is
            // on, ScaleKind and a Tone field are added between the insertion point and Rotation.
            if (FeatureFlags.WriteTriggers)
            {
                Emitter.WriteOptional(StringResources.GetString(922926873), record.ScaleKind, context, 0);
                Emitter.WriteReal(context, record.Tone, StringResources.GetString(922938009), 41);
            }
            // Rotation and Extrusion are written unconditionally for all pre-Release2010 versions,
            // with codes 50 and 210.
            Emitter.WriteDouble(context, StringResources.GetString(922937997), record.Rotation, 50);
            Emitter.WritePoint(context, record.Extrusion, StringResources.GetString(922939241), 210);
            // HasAttributes gates three later blocks: the FirstAttribute and LastAttribute pair, the SeqEnd
            // field, and nothing else. A zero value drops those fields from the output entirely.
            Emitter.WriteInt32(StringResources.GetString(922926856), record.HasAttributes, context, 66);
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
            {
                // AttributeCount is written before the list it counts, so it must match the list
                // length written further down. The clamp below happens after this write, so a
                // reset there does not change the count already emitted.
                Emitter.WriteUInt32(StringResources.GetString(922937778), record.AttributeCount, context, 0);
            }
            // The BlockHeader handle is always written, between the optional AttributeCount and
            // the optional FirstAttribute and LastAttribute pair, so readers must follow the same
            // version checks to stay aligned.
            Emitter.WriteEncoded(context, record.BlockHeader, StringResources.GetString(922936310), 5, 2);
            // FirstAttribute and LastAttribute exist only for the older Release13 to Release2000 range, and
            // only when HasAttributes is nonzero.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context) && (record.HasAttributes != 0))
            {
                // FirstAttribute and LastAttribute use the same encoding arguments, 4 and 0, and
                // are always written as a pair.
                Emitter.WriteEncoded(context, record.FirstAttribute, StringResources.GetString(922926780), 4, 0);
                Emitter.WriteEncoded(context, record.LastAttribute, StringResources.GetString(922926761), 4, 0);
            }
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
            {
                // With either switch on, a missing Attributes list forces AttributeCount to zero so
                // WriteList is not asked for items that do not exist. With both switches off, a
                // null list with a nonzero count reaches WriteList unchanged.
                if (FlagSwitches.EnableFirstFlags || FlagSwitches.OptionOne)
                {
                    // The reset only applies when the list is null. A non-null list shorter than
                    // AttributeCount is passed on with the full count.
                    if ((record.Attributes == null) && (record.AttributeCount != 0u))
                    {
                        record.AttributeCount = 0u;
                    }
                }
                // The uint AttributeCount is cast to int for WriteList. A count above int.MaxValue
                // turns into a negative number in the cast.
                Emitter.WriteList(record.Attributes, StringResources.GetString(922926743), context, (int)record.AttributeCount, 4, 0);
            }
            // SeqEnd is tied to HasAttributes alone and does not depend on the version, unlike the
            // FirstAttribute and LastAttribute pair above.
            if (record.HasAttributes != 0)
            {
                Emitter.WriteEncoded(context, record.SeqEnd, StringResources.GetString(922913064), 3, 0);
            }
            Emitter.WriteMarker(StringResources.GetString(922922740), context);
            // The same TableStyle handle is written in every branch. The Release2010 path writes it
            // once near the start and once again at the end.
            Emitter.WriteEncoded(context, record.TableStyle.Handle, StringResources.GetString(922922815), 5, 342);
            // The table fields start with TableValueFlag and the direction vector. The column
            // count is written before the row count, and the width and height arrays follow in
            // that same order.
            Emitter.WriteShort(StringResources.GetString(922922724), record.TableValueFlag, context, 90);
            Emitter.WritePoint(context, record.HorizontalDirection, StringResources.GetString(922922697), 11);
            Emitter.WriteUInt32(StringResources.GetString(922922675), record.ColumnCount, context, 92);
            Emitter.WriteUInt32(StringResources.GetString(922922660), record.RowCount, context, 91);
            // ColumnWidths holds ColumnCount entries and RowHeights holds RowCount entries. The arrays must be
            // at least that long, because the counts come from the record fields and not from the arrays.
            Emitter.WriteArray(context, record.ColumnWidths, StringResources.GetString(922922645), (int)record.ColumnCount, 142);
            Emitter.WriteArray(context, record.RowHeights, StringResources.GetString(922922628), (int)record.RowCount, 141);
            // The cell count is the product of RowCount and ColumnCount; for example 4 and 3 give 12 cell
            // entries. This overwrites any CellCount set earlier, and if either factor is zero no
            // group is written at all.
            record.CellCount = record.RowCount * record.ColumnCount;
            // The group is opened with CellCount as its declared size. The loop below writes
            // exactly CellCount items, so the declared size and the item count agree.
            if (record.CellCount > 0ul)
            {
                // BeginGroup and EndGroup use the same string id, and every BeginItem inside is
                // closed by an EndItem. The one exception is the cancel path, which returns with
                // both the item and the group still open.
                Emitter.BeginGroup(StringResources.GetString(923223394), (object)record.CellCount, context);
                // Cells is indexed up to CellCount minus one, so it must hold at least RowCount times
                // ColumnCount entries.
                for (ulong rangeIndex = 0ul; rangeIndex < record.CellCount; rangeIndex++)
                {
                    Emitter.BeginItem(context);
                    // Kind, Flags, Merged, AutoFit, ColumnSpan, RowSpan and Rotation are written
                    // for every cell whatever its kind. Only Kind 1 and Kind 2 add more fields
                    // after them.
                    Emitter.WriteSmall(StringResources.GetString(922896368), record.Cells[rangeIndex].Kind, context, 171);
                    Emitter.WriteFlags(StringResources.GetString(922892940), record.Cells[rangeIndex].Flags, context, 172);
                    Emitter.WriteSwitch(StringResources.GetString(922922610), record.Cells[rangeIndex].Merged, context, 173);
                    Emitter.WriteSwitch(StringResources.GetString(922922588), record.Cells[rangeIndex].AutoFit, context, 174);
                    Emitter.WriteLong(StringResources.GetString(922922566), record.Cells[rangeIndex].ColumnSpan, context, 175);
                    Emitter.WriteLong(StringResources.GetString(922922542), record.Cells[rangeIndex].RowSpan, context, 176);
                    // ReportProgress runs once per cell, between the span fields and Rotation, so
                    // it is called CellCount times unless the loop is cancelled.
                    FeatureFlags.ReportProgress();
                    Emitter.WriteNumber(StringResources.GetString(922937997), record.Cells[rangeIndex].Rotation, context, 145);
                    // A Kind 1 cell writes a text style reference with code 344, its Value text
                    // and its OverrideMode.
                    if (record.Cells[rangeIndex].Kind == 1)
                    {
                        Emitter.WriteReference(context, StringResources.GetString(922935862), record.Cells[rangeIndex].TextStyle, 3, 344);
                        Emitter.WriteText(context, StringResources.GetString(922922517), record.Cells[rangeIndex].Value);
                        Emitter.WriteSwitch(StringResources.GetString(922922500), record.Cells[rangeIndex].OverrideMode, context, 0);
                    }
                    // A Kind 2 cell writes a block reference with code 340, the block scale and
                    // OverrideMode. It may also write a nested attribute group.
                    if (record.Cells[rangeIndex].Kind == 2)
                    {
                        Emitter.WriteReference(context, StringResources.GetString(922922473), record.Cells[rangeIndex].BlockHandle, 3, 340);
                        Emitter.WriteNumber(StringResources.GetString(922918042), record.Cells[rangeIndex].BlockScale, context, 144);
                        Emitter.WriteSwitch(StringResources.GetString(922922500), record.Cells[rangeIndex].OverrideMode, context, 0);
                        // The nested group needs both a nonzero OverrideMode and a positive
                        // AttributeCount. For example, OverrideMode 1 with AttributeCount 2 writes
                        // a group of two items, each holding Handle, Index and Text.
                        if ((record.Cells[rangeIndex].OverrideMode != 0) && (record.Cells[rangeIndex].AttributeCount > 0))
                        {
                            Emitter.BeginGroup(StringResources.GetString(922922454), (object)record.Cells[rangeIndex].AttributeCount, context);
                            // Attributes must hold at least AttributeCount entries, because the
                            // loop bound comes from the count and not from the array length.
                            for (int attributeIndex = 0; attributeIndex < record.Cells[rangeIndex].AttributeCount; attributeIndex++)
                            {
                                Emitter.BeginItem(context);
                                Emitter.WriteReference(context, StringResources.GetString(922924879), record.Cells[rangeIndex].Attributes[attributeIndex].Handle, 4, 331);
                                Emitter.WriteSmall(StringResources.GetString(922893516), record.Cells[rangeIndex].Attributes[attributeIndex].Index, context, 179);
                                Emitter.WriteText(context, StringResources.GetString(922926249), record.Cells[rangeIndex].Attributes[attributeIndex].Text);
                                Emitter.EndItem(context);
                            }
                            Emitter.EndGroup(StringResources.GetString(922922454), context);
                        }
                    }
                    // Cells has already been indexed above, so this check never protects those
                    // earlier accesses.
                    if (record.Cells != null)
                    {
                        // The override block below runs only for Kind 1 or 2 and only when
                        // OverrideMode is exactly 1. A Kind 2 cell with another nonzero mode can
                        // still write its attribute group but gets no override fields.
                        if ((record.Cells[rangeIndex].Kind == 1) || (record.Cells[rangeIndex].Kind == 2))
                        {
                            if (record.Cells[rangeIndex].OverrideMode == 1)
                            {
                                // OverrideFlags is written first and then read into a local mask.
                                // ExtraFlags is written next whatever the mask holds.
                                Emitter.WriteLong(StringResources.GetString(922922433), record.Cells[rangeIndex].OverrideFlags, context, 0);
                                uint overrideFlags = record.Cells[rangeIndex].OverrideFlags;
                                Emitter.WriteFlags(StringResources.GetString(922922408), record.Cells[rangeIndex].ExtraFlags, context, 0);
                                // Each set bit adds one field, and unset bits leave no
                                // placeholder. For example, a mask of 0x405 writes Alignment for
                                // bit 1, FillColor for bit 4 and TopWeight for bit 0x400, in that
                                // order.
                                if ((overrideFlags & 1u) != 0u)
                                {
                                    Emitter.WriteEnum(StringResources.GetString(922922384), record.Cells[rangeIndex].Alignment, context, 170);
                                }
                                if ((overrideFlags & 2u) != 0u)
                                {
                                    Emitter.WriteSwitch(StringResources.GetString(922922363), record.Cells[rangeIndex].FillEnabled, context, 283);
                                }
                                if ((overrideFlags & 4u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922344), record.Cells[rangeIndex].FillColor, 63);
                                }
                                // Bit 8 writes ContentColor together with a TextStyle reference.
                                // Bit 0x10 writes TextStyle on its own, so a mask holding both
                                // bits writes the reference twice. A Kind 1 cell also wrote it
                                // earlier with code 344, while here the code is 0.
                                if ((overrideFlags & 8u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922329), record.Cells[rangeIndex].ContentColor, 64);
                                    Emitter.WriteReference(context, StringResources.GetString(922935862), record.Cells[rangeIndex].TextStyle, 3, 0);
                                }
                                if ((overrideFlags & 0x10u) != 0u)
                                {
                                    Emitter.WriteReference(context, StringResources.GetString(922935862), record.Cells[rangeIndex].TextStyle, 3, 0);
                                }
                                if ((overrideFlags & 0x20u) != 0u)
                                {
                                    Emitter.WriteNumber(StringResources.GetString(922935845), record.Cells[rangeIndex].TextHeight, context, 140);
                                }
                                // From here on the bits are grouped by edge, not written in rising
                                // bit order. Top uses 0x40, 0x400 and 0x4000, right uses 0x80,
                                // 0x800 and 0x8000, bottom uses 0x100, 0x1000 and 0x10000, and
                                // left uses 0x200, 0x2000 and 0x20000, for colour, weight and
                                // visibility.
                                if ((overrideFlags & 0x40u) != 0u)
                                {
                                    // The four edge colours go through FeatureFlags.WriteColor
                                    // with codes 69, 65, 66 and 68. The weights and visibility
                                    // values go through WriteSmall.
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922309), record.Cells[rangeIndex].TopColor, 69);
                                }
                                if ((overrideFlags & 0x400u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922288), record.Cells[rangeIndex].TopWeight, context, 279);
                                }
                                if ((overrideFlags & 0x4000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922266), record.Cells[rangeIndex].TopVisible, context, 289);
                                }
                                if ((overrideFlags & 0x80u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922245), record.Cells[rangeIndex].RightColor, 65);
                                }
                                if ((overrideFlags & 0x800u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922222), record.Cells[rangeIndex].RightWeight, context, 275);
                                }
                                if ((overrideFlags & 0x8000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922198), record.Cells[rangeIndex].RightVisible, context, 285);
                                }
                                if ((overrideFlags & 0x100u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922175), record.Cells[rangeIndex].BottomColor, 66);
                                }
                                if ((overrideFlags & 0x1000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922151), record.Cells[rangeIndex].BottomWeight, context, 276);
                                }
                                if ((overrideFlags & 0x10000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922126), record.Cells[rangeIndex].BottomVisible, context, 286);
                                }
                                if ((overrideFlags & 0x200u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922102), record.Cells[rangeIndex].LeftColor, 68);
                                }
                                if ((overrideFlags & 0x2000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922080), record.Cells[rangeIndex].LeftWeight, context, 278);
                                }
                                if ((overrideFlags & 0x20000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922057), record.Cells[rangeIndex].LeftVisible, context, 288);
                                }
                                // BorderFlags is written for every cell that reaches this block,
                                // whatever OverrideFlags holds. It is the last field before the
                                // content check.
                                Emitter.WriteLong(StringResources.GetString(922892758), record.Cells[rangeIndex].BorderFlags, context, 0);
                                // num is overwritten for each cell that reaches this point. When
                                // nothing cancels, the value that reaches Finish comes from the
                                // last such cell, and earlier results are lost.
                                num = ValidateInstruction(context, record.Cells[rangeIndex].Content);
                                // Bit 8 of the check result stops the whole write. Emitter.Cancel
                                // runs and num is returned at once, skipping EndItem, EndGroup,
                                // every later section and Finish.
                                if ((num & 8) != 0)
                                {
                                    Emitter.Cancel(context);
                                    return num;
                                }
                            }
                        }
                    }
                    // Each cell item is closed here after its common, kind-specific and override
                    // fields, including cells of any other Kind that wrote only the common fields.
                    Emitter.EndItem(context);
                }
                // The group is closed only after all CellCount items are written. When CellCount
                // is zero, neither BeginGroup nor EndGroup is called.
                Emitter.EndGroup(StringResources.GetString(923223394), context);
            }
            // The flag is always written, even when it is zero. The mask and the fields it selects
            // follow only when it is nonzero.
            Emitter.WriteInt32(StringResources.GetString(922922035), record.HasTableOverrides, context, 0);
            // When HasTableOverrides is nonzero, TableOverrideFlags is a bit mask selecting the style fields
            // that follow. HeaderSuppressed is always written in this block, whatever the mask holds. Bit 2 is
            // never tested.
            if (record.HasTableOverrides != 0)
            {
                // The mask is written with code 93. The colour, lineweight and visibility masks
                // below use 94, 95 and 96.
                Emitter.WriteUInt32(StringResources.GetString(922922009), record.TableOverrideFlags, context, 93);
                uint tempoFlags = record.TableOverrideFlags;
                if ((tempoFlags & 1u) != 0u)
                {
                    // TitleSuppressed depends on bit 1, while HeaderSuppressed right after it has
                    // no bit at all, so the value 2 in the mask changes nothing.
                    Emitter.WriteInt32(StringResources.GetString(922921983), record.TitleSuppressed, context, 280);
                }
                Emitter.WriteInt32(StringResources.GetString(922921960), record.HeaderSuppressed, context, 281);
                if ((tempoFlags & 4u) != 0u)
                {
                    // FlowDirection uses bit 4 and code 70. Bits 8 and 0x10 add the horizontal and
                    // vertical cell margins as doubles with codes 40 and 41.
                    Emitter.WriteShort(StringResources.GetString(922936201), record.FlowDirection, context, 70);
                }
                if ((tempoFlags & 8u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922936180), record.HorizontalCellMargin, 40);
                }
                if ((tempoFlags & 0x10u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922936156), record.VerticalCellMargin, 41);
                }
                if ((tempoFlags & 0x20u) != 0u)
                {
                    // The three row text colours all use WriteTrueColor with code 64, and the
                    // three fill colours further down use code 63, so the string id is what tells
                    // them apart.
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921936), record.TitleRowColor, 64);
                }
                if ((tempoFlags & 0x40u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921914), record.HeaderRowColor, 64);
                }
                if ((tempoFlags & 0x80u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921891), record.DataRowColor, 64);
                }
                if ((tempoFlags & 0x100u) != 0u)
                {
                    // The three FillNone flags for title, header and data rows share code 283.
                    // They are selected by bits 0x100, 0x200 and 0x400.
                    Emitter.WriteInt32(StringResources.GetString(922921870), record.TitleRowFillNone, context, 283);
                }
                if ((tempoFlags & 0x200u) != 0u)
                {
                    Emitter.WriteInt32(StringResources.GetString(922921844), record.HeaderRowFillNone, context, 283);
                }
                if ((tempoFlags & 0x400u) != 0u)
                {
                    Emitter.WriteInt32(StringResources.GetString(922921817), record.DataRowFillNone, context, 283);
                }
                if ((tempoFlags & 0x800u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921792), record.TitleRowFillColor, 63);
                }
                if ((tempoFlags & 0x1000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921765), record.HeaderRowFillColor, 63);
                }
                // Bit 0x2000 writes the Bus value together with DataRowFillColor.
                if ((tempoFlags & 0x2000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921737), record.DataRowFillColor, 63);
                    // Bus is encoded with ServiceResolver.TextKind as its third argument, not a
                    // literal like the other encoded fields, and with code 7.
                    Emitter.WriteEncoded(context, record.Bus, StringResources.GetString(922921711), ServiceResolver.TextKind, 7);
                }
                if ((tempoFlags & 0x4000u) != 0u)
                {
                    // The three row alignments use bits 0x4000, 0x8000 and 0x10000, are written as
                    // shorts and share code 170.
                    Emitter.WriteShort(StringResources.GetString(922921680), record.TitleRowAlignment, context, 170);
                }
                if ((tempoFlags & 0x8000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922921654), record.HeaderRowAlignment, context, 170);
                }
                if ((tempoFlags & 0x10000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922921627), record.DataRowAlignment, context, 170);
                }
                if ((tempoFlags & 0x20000u) != 0u)
                {
                    // The three row text styles are encoded handles with arguments 5 and 7,
                    // selected by bits 0x20000, 0x40000 and 0x80000.
                    Emitter.WriteEncoded(context, record.TitleTextStyle, StringResources.GetString(922921602), 5, 7);
                }
                if ((tempoFlags & 0x40000u) != 0u)
                {
                    Emitter.WriteEncoded(context, record.HeaderTextStyle, StringResources.GetString(922921579), 5, 7);
                }
                if ((tempoFlags & 0x80000u) != 0u)
                {
                    Emitter.WriteEncoded(context, record.DataTextStyle, StringResources.GetString(922921555), 5, 7);
                }
                if ((tempoFlags & 0x100000u) != 0u)
                {
                    // The last three bits, 0x100000 to 0x400000, add the row heights for title,
                    // header and data, all as doubles with code 140.
                    Emitter.WriteDouble(context, StringResources.GetString(922921533), record.TitleRowHeight, 140);
                }
                if ((tempoFlags & 0x200000u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922921510), record.HeaderRowHeight, 140);
                }
                if ((tempoFlags & 0x400000u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922921486), record.DataRowHeight, 140);
                }
            }
            // Like the other override sections, the flag is always written and the mask with its
            // fields follows only when the flag is nonzero.
            Emitter.WriteInt32(StringResources.GetString(922921464), record.HasBorderColorOverrides, context, 0);
            // Each bit of BorderColorOverrideFlags from 0x1 to 0x20000 selects one of TitleHorizontalTopColor
            // through DataVerticalRightColor. The colours repeat in a cycle of six codes: 64, 65, 66, 63, 68,
            // 69.
            if (record.HasBorderColorOverrides != 0)
            {
                Emitter.WriteUInt32(StringResources.GetString(922921431), record.BorderColorOverrideFlags, context, 94);
                uint phaseFlags = record.BorderColorOverrideFlags;
                // For example, a mask of 0x41 writes TitleHorizontalTopColor and
                // HeaderHorizontalTopColor, both with code 64, and nothing else.
                if ((phaseFlags & 1u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921397), record.TitleHorizontalTopColor, 64);
                }
                if ((phaseFlags & 2u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921369), record.TitleHorizontalInsideColor, 65);
                }
                if ((phaseFlags & 4u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921341), record.TitleHorizontalBottomColor, 66);
                }
                if ((phaseFlags & 8u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921310), record.TitleVerticalLeftColor, 63);
                }
                if ((phaseFlags & 0x10u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921282), record.TitleVerticalInsideColor, 68);
                }
                if ((phaseFlags & 0x20u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921255), record.TitleVerticalRightColor, 69);
                }
                // Bits 0x1 to 0x20 cover the title row, 0x40 to 0x800 the header row and 0x1000 to
                // 0x20000 the data row. Each row writes its horizontal top, inside and bottom
                // edges before its vertical left, inside and right edges.
                if ((phaseFlags & 0x40u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921226), record.HeaderHorizontalTopColor, 64);
                }
                if ((phaseFlags & 0x80u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921197), record.HeaderHorizontalInsideColor, 65);
                }
                if ((phaseFlags & 0x100u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921168), record.HeaderHorizontalBottomColor, 66);
                }
                if ((phaseFlags & 0x200u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921136), record.HeaderVerticalLeftColor, 63);
                }
                if ((phaseFlags & 0x400u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921107), record.HeaderVerticalInsideColor, 68);
                }
                if ((phaseFlags & 0x800u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921079), record.HeaderVerticalRightColor, 69);
                }
                if ((phaseFlags & 0x1000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921049), record.DataHorizontalTopColor, 64);
                }
                if ((phaseFlags & 0x2000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921022), record.DataHorizontalInsideColor, 65);
                }
                if ((phaseFlags & 0x4000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920995), record.DataHorizontalBottomColor, 66);
                }
                if ((phaseFlags & 0x8000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920965), record.DataVerticalLeftColor, 63);
                }
                if ((phaseFlags & 0x10000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920938), record.DataVerticalInsideColor, 68);
                }
                if ((phaseFlags & 0x20000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920912), record.DataVerticalRightColor, 69);
                }
            }
            // The lineweight section uses the same flag-then-mask shape. Every field in it is
            // written as a short with code 0.
            Emitter.WriteInt32(StringResources.GetString(922920884), record.HasBorderLineweightOverrides, context, 0);
            // Each bit of BorderLineweightOverrideFlags from 0x1 to 0x20000 selects one short field, in the
            // order they are written. Unset bits are skipped with no placeholder, so a reader has to apply the
            // same mask.
            if (record.HasBorderLineweightOverrides != 0)
            {
                Emitter.WriteUInt32(StringResources.GetString(922920846), record.BorderLineweightOverrideFlags, context, 95);
                uint loopFlags = record.BorderLineweightOverrideFlags;
                // For example, a mask of 0x3 writes only TitleHorizontalTopLineweight and
                // TitleHorizontalInsideLineweight, and a mask of 0 writes no fields after the
                // mask.
                if ((loopFlags & 1u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920807), record.TitleHorizontalTopLineweight, context, 0);
                }
                if ((loopFlags & 2u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920778), record.TitleHorizontalInsideLineweight, context, 0);
                }
                if ((loopFlags & 4u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920749), record.TitleHorizontalBottomLineweight, context, 0);
                }
                if ((loopFlags & 8u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920717), record.TitleVerticalLeftLineweight, context, 0);
                }
                if ((loopFlags & 0x10u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920688), record.TitleVerticalInsideLineweight, context, 0);
                }
                if ((loopFlags & 0x20u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920660), record.TitleVerticalRightLineweight, context, 0);
                }
                // Header lineweights start at bit 0x40 and data lineweights at 0x1000, the same
                // row split as the colour section.
                if ((loopFlags & 0x40u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920630), record.HeaderHorizontalTopLineweight, context, 0);
                }
                if ((loopFlags & 0x80u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920600), record.HeaderHorizontalInsideLineweight, context, 0);
                }
                if ((loopFlags & 0x100u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920570), record.HeaderHorizontalBottomLineweight, context, 0);
                }
                if ((loopFlags & 0x200u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920537), record.HeaderVerticalLeftLineweight, context, 0);
                }
                if ((loopFlags & 0x400u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920507), record.HeaderVerticalInsideLineweight, context, 0);
                }
                if ((loopFlags & 0x800u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920478), record.HeaderVerticalRightLineweight, context, 0);
                }
                if ((loopFlags & 0x1000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920447), record.DataHorizontalTopLineweight, context, 0);
                }
                if ((loopFlags & 0x2000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920419), record.DataHorizontalInsideLineweight, context, 0);
                }
                if ((loopFlags & 0x4000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920391), record.DataHorizontalBottomLineweight, context, 0);
                }
                if ((loopFlags & 0x8000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920360), record.DataVerticalLeftLineweight, context, 0);
                }
                if ((loopFlags & 0x10000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920332), record.DataVerticalInsideLineweight, context, 0);
                }
                if ((loopFlags & 0x20000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920305), record.DataVerticalRightLineweight, context, 0);
                }
            }
            // The visibility section is the last one in the pre-Release2010 layout. Its flag is
            // always written, even when no mask follows.
            Emitter.WriteInt32(StringResources.GetString(922920276), record.HasBorderVisibilityOverrides, context, 0);
            // BorderVisibilityOverrideFlags follows the same one-bit-per-field pattern as
            // BorderLineweightOverrideFlags, with 18 bits from 0x1 to 0x20000.
            if (record.HasBorderVisibilityOverrides != 0)
            {
                Emitter.WriteUInt32(StringResources.GetString(922920238), record.BorderVisibilityOverrideFlags, context, 96);
                uint stampFlags = record.BorderVisibilityOverrideFlags;
                // Visibility bits map to title, header and data edges exactly like the lineweight
                // bits. For example, 0x1000 selects DataHorizontalTopVisibility.
                if ((stampFlags & 1u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920199), record.TitleHorizontalTopVisibility, context, 0);
                }
                if ((stampFlags & 2u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920166), record.TitleHorizontalInsideVisibility, context, 0);
                }
                if ((stampFlags & 4u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920133), record.TitleHorizontalBottomVisibility, context, 0);
                }
                if ((stampFlags & 8u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920097), record.TitleVerticalLeftVisibility, context, 0);
                }
                if ((stampFlags & 0x10u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920064), record.TitleVerticalInsideVisibility, context, 0);
                }
                if ((stampFlags & 0x20u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920032), record.TitleVerticalRightVisibility, context, 0);
                }
                if ((stampFlags & 0x40u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919998), record.HeaderHorizontalTopVisibility, context, 0);
                }
                if ((stampFlags & 0x80u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919964), record.HeaderHorizontalInsideVisibility, context, 0);
                }
                if ((stampFlags & 0x100u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919930), record.HeaderHorizontalBottomVisibility, context, 0);
                }
                if ((stampFlags & 0x200u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919893), record.HeaderVerticalLeftVisibility, context, 0);
                }
                if ((stampFlags & 0x400u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919859), record.HeaderVerticalInsideVisibility, context, 0);
                }
                if ((stampFlags & 0x800u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919826), record.HeaderVerticalRightVisibility, context, 0);
                }
                if ((stampFlags & 0x1000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919791), record.DataHorizontalTopVisibility, context, 0);
                }
                if ((stampFlags & 0x2000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919759), record.DataHorizontalInsideVisibility, context, 0);
                }
                if ((stampFlags & 0x4000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919727), record.DataHorizontalBottomVisibility, context, 0);
                }
                if ((stampFlags & 0x8000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919692), record.DataVerticalLeftVisibility, context, 0);
                }
                if ((stampFlags & 0x10000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919660), record.DataVerticalInsideVisibility, context, 0);
                }
                if ((stampFlags & 0x20000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919629), record.DataVerticalRightVisibility, context, 0);
                }
            }
        }
        // This check is the same as the first one, so only the Release2010 path reaches this tail,
        // after WriteTables has run. Older versions go straight to Finish.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            // Tag and Anchor are written before the sequence flag and do not depend on it.
            Emitter.WriteShort(StringResources.GetString(922919596), record.Tag, context, 0);
            Emitter.WritePoint(context, record.Anchor, StringResources.GetString(922919579), 11);
            // HasSequences gates Frame, Block, Scale, Length, Capacity, Total and the sequence
            // group. Revision and its group below are written whatever this flag holds.
            Emitter.WriteUInt32(StringResources.GetString(922919565), record.HasSequences, context, 0);
            if (record.HasSequences != 0u)
            {
                Emitter.WriteUInt32(StringResources.GetString(922919544), record.Frame, context, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919527), record.Block, context, 0);
                Emitter.WriteDouble(context, StringResources.GetString(922919500), record.Scale, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919480), record.Length, context, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919459), record.Capacity, context, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919438), record.Total, context, 0);
                // Total is the declared group size and the loop bound, so Sequences must hold at
                // least Total entries. A Total of 0 writes the field but no group.
                if (record.Total > 0u)
                {
                    Emitter.BeginGroup(StringResources.GetString(922919414), (object)record.Total, context);
                    // The index is an int and the uint Total is widened to long for the
                    // comparison, so the bound itself is not truncated.
                    for (int sequenceIndex = 0; sequenceIndex < (long)(ulong)record.Total; sequenceIndex++)
                    {
                        Emitter.BeginItem(context);
                        // Each sequence item holds an Id, an Amount and a Count, in that order,
                        // inside its own BeginItem and EndItem pair.
                        Emitter.WriteId(StringResources.GetString(922919394), record.Sequences[sequenceIndex].Id, context, 0);
                        Emitter.WriteNumber(StringResources.GetString(923149020), record.Sequences[sequenceIndex].Amount, context, 0);
                        Emitter.WriteLong(StringResources.GetString(922894074), record.Sequences[sequenceIndex].Count, context, 0);
                        Emitter.EndItem(context);
                    }
                    Emitter.EndGroup(StringResources.GetString(922919414), context);
                }
            }
            // Revision is used as the count of Modifiers. It is written first, and a group of that
            // many items follows only when it is positive.
            Emitter.WriteUInt32(StringResources.GetString(922919379), record.Revision, context, 0);
            if (record.Revision > 0u)
            {
                Emitter.BeginGroup(StringResources.GetString(922919358), (object)record.Revision, context);
                for (int modifierIndex = 0; modifierIndex < (long)(ulong)record.Revision; modifierIndex++)
                {
                    Emitter.BeginItem(context);
                    // Each modifier item writes its Id and then its First and Second values, all
                    // with code 0.
                    Emitter.WriteId(StringResources.GetString(922919394), record.Modifiers[modifierIndex].Id, context, 0);
                    Emitter.WriteLong(StringResources.GetString(922913400), record.Modifiers[modifierIndex].First, context, 0);
                    Emitter.WriteLong(StringResources.GetString(922913388), record.Modifiers[modifierIndex].Second, context, 0);
                    Emitter.EndItem(context);
                }
                Emitter.EndGroup(StringResources.GetString(922919358), context);
            }
            // The TableStyle handle is written here a second time with the same arguments as at
            // the start of this path, and it is the last field before Finish.
            Emitter.WriteEncoded(context, record.TableStyle.Handle, StringResources.GetString(922922815), 5, 342);
        }
        // Finish receives num, which is 0 for the Release2010 path and otherwise comes from the
        // last ValidateInstruction call that did not cancel.
        return Emitter.Finish(num);
    }
} // end of class
