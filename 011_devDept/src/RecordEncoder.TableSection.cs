/*
 * Writes the table data of a RecordDocument into the WriteContext through Emitter calls. It writes
 * header name and format fields, then a list of table definitions, then a list of groups whose
 * ranges nest materials, offsets, steps with parameters and custom data, and pattern lines,
 * followed by values and links. Every list has the same shape: a count field, then, only when the
 * count is above zero, BeginList, one BeginEntry/EndEntry pair per element, and EndList. Each
 * material, mode-1 step and extra material goes through ValidateInstruction, whose result becomes
 * the return value and can end the write early.
 */
using System;
using System.Linq;
using System.Text;

internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Returns 0 if no ValidateInstruction call runs, and otherwise the value of the most recent
    /// call, because result is overwritten each time rather than combined: calls returning 1 and
    /// then 4 leave 4. A value with bit 8 set returns at once, so later tables, links and values
    /// are not written. Loops are driven by the stored count fields, not by array lengths, so each
    /// array must hold at least its count of elements or indexing throws IndexOutOfRangeException.
    /// </summary>
    public static int WriteTables(WriteContext a, RecordDocument b)
    {
        // Stays 0 when no material, mode-1 step or extra material is reached, for example when
        // Tables.End is 0.
        int result = 0;

        // The header name and format fields are written after the first BeginSection and before
        // the second one.
        Emitter.BeginSection(StringResources.GetString(922965972), a);

        Emitter.WriteField(StringResources.GetString(923145239), b.Envelope.Header.Name, a, 1);
        Emitter.WriteField(StringResources.GetString(922938156), b.Envelope.Header.Format, a, 300);

        Emitter.BeginSection(StringResources.GetString(922965951), a);

        // Definitions
        Emitter.WriteCount(StringResources.GetString(922922675), b.Envelope.Tables.Start, a, 90);
        // With Start at 0 only the count field is written and no empty list is opened; Start is
        // the definition count and bounds the Heads index.
        if (b.Envelope.Tables.Start > 0)
        {
            Emitter.BeginList(StringResources.GetString(922965925), b.Envelope.Tables.Start, a);
            // Each definition entry holds the name, the Kind number and its Attributes, in that
            // order.
            for (int i = 0; i < b.Envelope.Tables.Start; i++)
            {
                Emitter.BeginEntry(a);
                Emitter.WriteText(a, StringResources.GetString(923145239), b.Envelope.Tables.Heads[i].Name);
                FeatureFlags.Check();
                Emitter.WriteNumber(StringResources.GetString(922965908), b.Envelope.Tables.Heads[i].Kind, a, 91);
                FeatureFlags.Check();
                // Unlike the per-group call further down, definition attributes are written under
                // a named key rather than string.Empty.
                WriteAttributes(b.Envelope.Tables.Heads[i].Attributes, a, StringResources.GetString(922942566));
                FeatureFlags.Check();
                FeatureFlags.Check();
                Emitter.EndEntry(a);
            }
            Emitter.EndList(StringResources.GetString(922965925), a);
        }

        // Groups
        Emitter.WriteCount(StringResources.GetString(922922660), b.Envelope.Tables.End, a, 90);
        // Tables.End is the group count; it bounds the Groups index the same way Start bounds
        // Heads.
        if (b.Envelope.Tables.End > 0)
        {
            Emitter.BeginList(StringResources.GetString(922965890), b.Envelope.Tables.End, a);
            for (int ic = 0; ic < b.Envelope.Tables.End; ic++)
            {
                Emitter.BeginEntry(a);

                // Each group entry opens with its own RangeCount, and the ranges nest inside that
                // group's entry.
                Emitter.WriteCount(StringResources.GetString(922913448), b.Envelope.Tables.Groups[ic].RangeCount, a, 90);
                if (b.Envelope.Tables.Groups[ic].RangeCount > 0)
                {
                    Emitter.BeginList(StringResources.GetString(922965873), b.Envelope.Tables.Groups[ic].RangeCount, a);
                    for (int j = 0; j < b.Envelope.Tables.Groups[ic].RangeCount; j++)
                    {
                        Emitter.BeginEntry(a);

                        Emitter.WriteNumber(StringResources.GetString(922894074), b.Envelope.Tables.Groups[ic].Ranges[j].Id, a, 90);
                        Emitter.WriteText(a, StringResources.GetString(922965853), b.Envelope.Tables.Groups[ic].Ranges[j].Label);
                        Emitter.WriteNumber(StringResources.GetString(922965839), b.Envelope.Tables.Groups[ic].Ranges[j].Type, a, 91);

                        // Materials
                        Emitter.WriteNumber(StringResources.GetString(922965822), b.Envelope.Tables.Groups[ic].Ranges[j].MaterialCount, a, 90);
                        // A range with MaterialCount 0 writes only the count, so a reader sees no
                        // material list for it.
                        if (b.Envelope.Tables.Groups[ic].Ranges[j].MaterialCount > 0)
                        {
                            Emitter.BeginList(StringResources.GetString(922965795), b.Envelope.Tables.Groups[ic].Ranges[j].MaterialCount, a);
                            for (int k = 0; k < b.Envelope.Tables.Groups[ic].Ranges[j].MaterialCount; k++)
                            {
                                Emitter.BeginEntry(a);

                                Emitter.WriteText(a, StringResources.GetString(923145239), b.Envelope.Tables.Groups[ic].Ranges[j].Materials[k].Name);

                                // ValidateInstruction gets the WriteContext and the material's
                                // Instruction; only bit 8 of its result is tested. A result of 9
                                // has 9 & 8 = 8 and stops, while 4 has 4 & 8 = 0 and writing
                                // continues.
                                result = ValidateInstruction(a, b.Envelope.Tables.Groups[ic].Ranges[j].Materials[k].Instruction);
                                if ((result & 8) != 0)
                                {
                                    // The early exit makes three CloseEntry calls and returns
                                    // without the EndEntry or EndList calls that a normal pass
                                    // through this loop would make.
                                    Emitter.CloseEntry(a);
                                    Emitter.CloseEntry(a);
                                    Emitter.CloseEntry(a);
                                    return result;
                                }

                                Emitter.EndEntry(a);
                            }
                            Emitter.EndList(StringResources.GetString(922965763), a);
                        }

                        // Offset
                        Emitter.WriteNumber(StringResources.GetString(922965735), b.Envelope.Tables.Groups[ic].Ranges[j].HasOffset, a, 92);
                        // The offset and its begin, end and step numbers are written only when
                        // HasOffset is nonzero; with 0 only the flag is written.
                        if (b.Envelope.Tables.Groups[ic].Ranges[j].HasOffset != 0)
                        {
                            // Offset is written packed with the argument 5, while step values use
                            // 3 and the pattern origin 4.
                            Emitter.WritePacked(a, StringResources.GetString(922965713), b.Envelope.Tables.Groups[ic].Ranges[j].Offset, 5, 0);
                            Emitter.WriteNumber(StringResources.GetString(922922660), b.Envelope.Tables.Groups[ic].Ranges[j].OffsetBegin, a, 93);
                            Emitter.WriteNumber(StringResources.GetString(922922675), b.Envelope.Tables.Groups[ic].Ranges[j].OffsetEnd, a, 94);
                            Emitter.WriteNumber(StringResources.GetString(922892758), b.Envelope.Tables.Groups[ic].Ranges[j].OffsetStep, a, 96);
                        }

                        // Steps
                        Emitter.WriteNumber(StringResources.GetString(922965697), b.Envelope.Tables.Groups[ic].Ranges[j].StepCount, a, 95);
                        FeatureFlags.Check();
                        FeatureFlags.Check();

                        if (b.Envelope.Tables.Groups[ic].Ranges[j].StepCount > 0)
                        {
                            Emitter.BeginList(StringResources.GetString(922965673), b.Envelope.Tables.Groups[ic].Ranges[j].StepCount, a);
                            for (int l = 0; l < b.Envelope.Tables.Groups[ic].Ranges[j].StepCount; l++)
                            {
                                Emitter.BeginEntry(a);

                                Emitter.WriteNumber(StringResources.GetString(922896368), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Mode, a, 90);

                                // Mode selects the step's payload: mode 1 validates an
                                // Instruction, modes 2 and 4 write Values, and any other mode
                                // writes nothing between Mode and the parameter count.
                                if (b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Mode == 1)
                                {
                                    FeatureFlags.Check();
                                    // A failing step instruction takes the same three-CloseEntry
                                    // exit as a material, skipping the rest of the range and
                                    // group.
                                    result = ValidateInstruction(a, b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Instruction);
                                    if ((result & 8) != 0)
                                    {
                                        Emitter.CloseEntry(a);
                                        Emitter.CloseEntry(a);
                                        Emitter.CloseEntry(a);
                                        return result;
                                    }
                                }
                                else if (b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Mode == 2)
                                {
                                    // Modes 2 and 4 call WritePacked with the same key, source and
                                    // arguments, so their output differs only in the Mode number
                                    // written before it.
                                    Emitter.WritePacked(a, StringResources.GetString(922892715), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Values, 3, 0);
                                }
                                else if (b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Mode == 4)
                                {
                                    Emitter.WritePacked(a, StringResources.GetString(922892715), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Values, 3, 0);
                                }

                                // Parameters
                                Emitter.WriteNumber(StringResources.GetString(922965648), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].ParameterCount, a, 91);
                                // Each parameter entry writes a packed Key, its Text and its
                                // Flags; ParameterCount 0 writes only the count.
                                if (b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].ParameterCount > 0)
                                {
                                    Emitter.BeginList(StringResources.GetString(922965632), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].ParameterCount, a);
                                    for (int ii = 0; ii < b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].ParameterCount; ii++)
                                    {
                                        Emitter.BeginEntry(a);
                                        Emitter.WritePacked(a, StringResources.GetString(922924879), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Parameters[ii].Key, 5, 0);
                                        Emitter.WriteText(a, StringResources.GetString(923162681), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Parameters[ii].Text);
                                        Emitter.WriteNumber(StringResources.GetString(922893516), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Parameters[ii].Flags, a, 92);
                                        Emitter.EndEntry(a);
                                    }
                                    Emitter.EndList(StringResources.GetString(922965632), a);
                                }
                                FeatureFlags.Check();
                                FeatureFlags.Check();

                                // Custom data
                                Emitter.WriteInt(StringResources.GetString(922965612), b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].HasData, a, 170);
                                // Custom data follows only when HasData is nonzero; HasData is
                                // written through WriteInt, while the other flags here go through
                                // WriteNumber.
                                if (b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].HasData != 0)
                                {
                                    // WriteCustomData receives string.Empty as its key argument.
                                    WriteCustomData(a, b.Envelope.Tables.Groups[ic].Ranges[j].Steps[l].Data, string.Empty);
                                }
                                FeatureFlags.Check();

                                Emitter.EndEntry(a);
                            }
                            Emitter.EndList(StringResources.GetString(922965673), a);
                        }

                        // Pattern
                        Emitter.WriteNumber(StringResources.GetString(922923020), b.Envelope.Tables.Groups[ic].Ranges[j].Style, a, 90);
                        Emitter.WriteNumber(StringResources.GetString(922965577), b.Envelope.Tables.Groups[ic].Ranges[j].HasPattern, a, 91);
                        // The pattern type, scale, angle, line count and origin are written only
                        // when HasPattern is nonzero; Style is written before the flag either way.
                        if (b.Envelope.Tables.Groups[ic].Ranges[j].HasPattern != 0)
                        {
                            Emitter.WriteNumber(StringResources.GetString(922965557), b.Envelope.Tables.Groups[ic].Ranges[j].PatternType, a, 91);
                            Emitter.WriteSingle(StringResources.GetString(922965536), b.Envelope.Tables.Groups[ic].Ranges[j].PatternScale, a, 40);
                            Emitter.WriteSingle(StringResources.GetString(922965518), b.Envelope.Tables.Groups[ic].Ranges[j].PatternAngle, a, 41);
                            // PatternLineCount is written before the origin, so the count comes
                            // ahead of the line list it describes, with the origin between them.
                            Emitter.WriteNumber(StringResources.GetString(922965499), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLineCount, a, 94);
                            Emitter.WritePacked(a, StringResources.GetString(922965480), b.Envelope.Tables.Groups[ic].Ranges[j].PatternOrigin, 4, 0);
                            // Each pattern line entry writes X and Y as doubles, then DeltaX,
                            // DeltaY, Dash and Gap as singles, then DashCount.
                            if (b.Envelope.Tables.Groups[ic].Ranges[j].PatternLineCount > 0)
                            {
                                Emitter.BeginList(StringResources.GetString(922965460), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLineCount, a);
                                for (int m = 0; m < b.Envelope.Tables.Groups[ic].Ranges[j].PatternLineCount; m++)
                                {
                                    Emitter.BeginEntry(a);
                                    // X and Y go through WriteDouble while the deltas, dash and
                                    // gap go through WriteSingle, so the two groups use different
                                    // numeric writers.
                                    Emitter.WriteDouble(StringResources.GetString(922965440), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLines[m].X, a, 10);
                                    Emitter.WriteDouble(StringResources.GetString(922965420), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLines[m].Y, a, 11);
                                    Emitter.WriteSingle(StringResources.GetString(922965402), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLines[m].DeltaX, a, 43);
                                    Emitter.WriteSingle(StringResources.GetString(922965382), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLines[m].DeltaY, a, 44);
                                    Emitter.WriteSingle(StringResources.GetString(923149032), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLines[m].Dash, a, 45);
                                    Emitter.WriteSingle(StringResources.GetString(923149020), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLines[m].Gap, a, 46);
                                    Emitter.WriteNumber(StringResources.GetString(922892758), b.Envelope.Tables.Groups[ic].Ranges[j].PatternLines[m].DashCount, a, 95);
                                    Emitter.EndEntry(a);
                                }
                                Emitter.EndList(StringResources.GetString(922965460), a);
                            }
                        }

                        // Group data
                        Emitter.WriteNumber(StringResources.GetString(922965908), b.Envelope.Tables.Groups[ic].Kind, a, 91);
                        Emitter.WriteNumber(StringResources.GetString(922965822), b.Envelope.Tables.Groups[ic].ExtraMaterialCount, a, 90);
                        // With ExtraMaterialCount 0 only the count is written and no list is
                        // opened.
                        if (b.Envelope.Tables.Groups[ic].ExtraMaterialCount > 0)
                        {
                            Emitter.BeginList(StringResources.GetString(922965361), b.Envelope.Tables.Groups[ic].ExtraMaterialCount, a);
                            // Like the other lists, each extra material is written between
                            // BeginEntry and EndEntry.
                            for (int l = 0; l < b.Envelope.Tables.Groups[ic].ExtraMaterialCount; l++)
                            {
                                Emitter.BeginEntry(a);
                                Emitter.WriteText(a, StringResources.GetString(923145239), b.Envelope.Tables.Groups[ic].ExtraMaterials[l].Name);

                                // An extra material's Instruction is checked with the same bit-8
                                // test as materials and mode-1 steps.
                                result = ValidateInstruction(a, b.Envelope.Tables.Groups[ic].ExtraMaterials[l].Instruction);
                                // This early exit closes three levels, as in the material and
                                // step loops: the extra material, the range and the group.
                                if ((result & 8) != 0)
                                {
                                    Emitter.CloseEntry(a);
                                    Emitter.CloseEntry(a);
                                    Emitter.CloseEntry(a);
                                    return result;
                                }

                                Emitter.EndEntry(a);
                            }
                            Emitter.EndList(StringResources.GetString(922965361), a);
                        }
                        // Group attributes are written with string.Empty as the key, unlike
                        // definition attributes, which get a named key.
                        WriteAttributes(b.Envelope.Tables.Groups[ic].Attributes, a, string.Empty);

                        Emitter.WriteNumber(StringResources.GetString(922923020), b.Envelope.Tables.Groups[ic].GroupStyle, a, 90);
                        // Weight is written with WriteNumber under the same resource key that a
                        // pattern line uses for Gap.
                        Emitter.WriteNumber(StringResources.GetString(923149020), b.Envelope.Tables.Groups[ic].Weight, a, 40);

                        Emitter.EndEntry(a);
                    }
                    Emitter.EndList(StringResources.GetString(922965334), a);
                }

                // Values
                Emitter.WriteCount(StringResources.GetString(922965318), b.Envelope.Tables.ValueCount, a, 0);
                // ValueCount is written as a count and then passed to WriteArray converted to int,
                // with the argument 3 as in the packed step values.
                Emitter.WriteArray(b.Envelope.Tables.Values, StringResources.GetString(922965297), a, (int)b.Envelope.Tables.ValueCount, 3, 0);

                // Links
                Emitter.WriteCount(StringResources.GetString(922965280), b.Envelope.Links.Count, a, 90);
                // Links come from Envelope.Links rather than Envelope.Tables; a Count of 0 writes
                // only the count field.
                if (b.Envelope.Links.Count > 0)
                {
                    Emitter.BeginList(StringResources.GetString(922965257), b.Envelope.Links.Count, a);
                    for (int h = 0; h < b.Envelope.Links.Count; h++)
                    {
                        Emitter.BeginEntry(a);
                        // Each of the four link fields is passed by ref, so FeatureFlags.uij can
                        // read the field and also assign it in the document.
                        FeatureFlags.uij(a, ref b.Envelope.Links.Items[h].First, 91);
                        FeatureFlags.uij(a, ref b.Envelope.Links.Items[h].Second, 92);
                        FeatureFlags.uij(a, ref b.Envelope.Links.Items[h].Third, 93);
                        FeatureFlags.uij(a, ref b.Envelope.Links.Items[h].Fourth, 94);
                        Emitter.EndEntry(a);
                    }
                    Emitter.EndList(StringResources.GetString(922965257), a);
                }

                Emitter.EndEntry(a);
            }
            Emitter.EndList(StringResources.GetString(922965890), a);
        }

        // Reached only when no ValidateInstruction result had bit 8 set; returns 0 or the last
        // result.
        return result;
    }
}
