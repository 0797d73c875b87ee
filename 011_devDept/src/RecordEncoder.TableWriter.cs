internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Writes one table object and returns the status from the last cell content check, or that
    /// status early when it has bit 8 set. Files at Release2010 or later take a short path through
    /// WriteTables plus a trailing sequence and modifier section; older files get every field
    /// written inline below.
    /// </summary>
    public static int WriteSheet(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        int num = 0;
        // The header gets both a separate copy of the context and the live context. Field writes
        // after the header go to the live context only.
        WriteContext copy = new WriteContext(context);
        WriteContext source = context;
        Emitter.WriteObjectHeader(context, document, name, objectType, copy, source);
        // Every field below comes from this one record. RouteCount and RangeCount on it can be
        // changed while writing, so the caller's record can differ after the call.
        var record = document.Entries.Key.Slots.Data;
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            Emitter.WriteName(StringResources.GetString(922936080), record.Symbol, context, 0);
            Emitter.WriteEncoded(context, record.Envelope.Handle, StringResources.GetString(922922815), 5, 342);
            Emitter.WriteUInt32(StringResources.GetString(922922798), record.Bank, context, 0);
            // IsAbove is strict, so Channel is left out of files at exactly Release2010 and
            // appears only from the next version on. Program follows the same rule against
            // Release2013.
            if (ServiceResolver.IsAbove(FormatVersion.Release2010, context))
            {
                Emitter.WriteInt32(StringResources.GetString(922922781), record.Channel, context, 0);
            }
            if (ServiceResolver.IsAbove(FormatVersion.Release2013, context))
            {
                Emitter.WriteUInt32(StringResources.GetString(922936063), record.Program, context, 0);
            }
            // In this branch the cell data is delegated entirely to WriteTables; none of the
            // inline cell, border or style sections in the else branch are written.
            WriteTables(context, record);
        }
        else
        {
            Emitter.WriteMarker(StringResources.GetString(922922765), context);
            Emitter.WritePoint(context, record.Attack, StringResources.GetString(922926886), 10);
            // Tone can be written twice, once here for Release13 to Release14 and again under
            // WriteTriggers, because the two conditions do not exclude each other.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
            {
                Emitter.WriteReal(context, record.Tone, StringResources.GetString(922938009), 41);
            }
            if (FeatureFlags.WriteTriggers)
            {
                Emitter.WriteOptional(StringResources.GetString(922926873), record.Trigger, context, 0);
                Emitter.WriteReal(context, record.Tone, StringResources.GetString(922938009), 41);
            }
            Emitter.WriteDouble(context, StringResources.GetString(922937997), record.Velocity, 50);
            Emitter.WritePoint(context, record.Sustain, StringResources.GetString(922939241), 210);
            // Mute gates three later blocks: the Target and Route pair, the Tap field, and nothing
            // else. A zero value drops those fields from the output entirely.
            Emitter.WriteInt32(StringResources.GetString(922926856), record.Mute, context, 66);
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
            {
                // RouteCount is written before the list it counts, so it must match the list
                // length written further down. The clamp below happens after this write, so a
                // reset there does not change the count already emitted.
                Emitter.WriteUInt32(StringResources.GetString(922937778), record.RouteCount, context, 0);
            }
            Emitter.WriteEncoded(context, record.Source, StringResources.GetString(922936310), 5, 2);
            // Target and Route exist only for the older Release13 to Release2000 range, and only
            // when Mute is nonzero.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context) && (record.Mute != 0))
            {
                Emitter.WriteEncoded(context, record.Target, StringResources.GetString(922926780), 4, 0);
                Emitter.WriteEncoded(context, record.Route, StringResources.GetString(922926761), 4, 0);
            }
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
            {
                // With either switch on, a missing Routes list forces RouteCount to zero so
                // WriteList is not asked for items that do not exist. With both switches off, a
                // null list with a nonzero count reaches WriteList unchanged.
                if (FlagSwitches.EnableFirstFlags || FlagSwitches.OptionOne)
                {
                    if ((record.Routes == null) && (record.RouteCount != 0u))
                    {
                        record.RouteCount = 0u;
                    }
                }
                Emitter.WriteList(record.Routes, StringResources.GetString(922926743), context, (int)record.RouteCount, 4, 0);
            }
            if (record.Mute != 0)
            {
                Emitter.WriteEncoded(context, record.Tap, StringResources.GetString(922913064), 3, 0);
            }
            Emitter.WriteMarker(StringResources.GetString(922922740), context);
            // The same Envelope handle is written in every branch. The Release2010 path writes it
            // once near the start and once again at the end.
            Emitter.WriteEncoded(context, record.Envelope.Handle, StringResources.GetString(922922815), 5, 342);
            Emitter.WriteShort(StringResources.GetString(922922724), record.Detune, context, 90);
            Emitter.WritePoint(context, record.Release, StringResources.GetString(922922697), 11);
            Emitter.WriteUInt32(StringResources.GetString(922922675), record.Start, context, 92);
            Emitter.WriteUInt32(StringResources.GetString(922922660), record.End, context, 91);
            // Curve holds Start entries and Gains holds End entries. The arrays must be at least
            // that long, because the counts come from the record fields and not from the arrays.
            Emitter.WriteArray(context, record.Curve, StringResources.GetString(922922645), (int)record.Start, 142);
            Emitter.WriteArray(context, record.Gains, StringResources.GetString(922922628), (int)record.End, 141);
            // The cell count is the product of End and Start; for example 4 and 3 give 12 range
            // entries. This overwrites any RangeCount set earlier, and if either factor is zero no
            // group is written at all.
            record.RangeCount = record.End * record.Start;
            if (record.RangeCount > 0ul)
            {
                Emitter.BeginGroup(StringResources.GetString(923223394), (object)record.RangeCount, context);
                // Ranges is indexed up to RangeCount minus one, so it must hold at least End times
                // Start entries.
                for (ulong rangeIndex = 0ul; rangeIndex < record.RangeCount; rangeIndex++)
                {
                    Emitter.BeginItem(context);
                    Emitter.WriteSmall(StringResources.GetString(922896368), record.Ranges[rangeIndex].Kind, context, 171);
                    Emitter.WriteFlags(StringResources.GetString(922892940), record.Ranges[rangeIndex].Flags, context, 172);
                    Emitter.WriteSwitch(StringResources.GetString(922922610), record.Ranges[rangeIndex].Merged, context, 173);
                    Emitter.WriteSwitch(StringResources.GetString(922922588), record.Ranges[rangeIndex].AutoFit, context, 174);
                    Emitter.WriteLong(StringResources.GetString(922922566), record.Ranges[rangeIndex].ColumnSpan, context, 175);
                    Emitter.WriteLong(StringResources.GetString(922922542), record.Ranges[rangeIndex].RowSpan, context, 176);
                    // Progress is reported once per cell, partway through the cell's fields.
                    FeatureFlags.ReportProgress();
                    Emitter.WriteNumber(StringResources.GetString(922937997), record.Ranges[rangeIndex].Rotation, context, 145);
                    // Kind 1 writes a text style and a value. Kind 2 writes a block reference with
                    // scale and optional attributes. Any other kind writes only the common fields
                    // above plus the closing EndItem.
                    if (record.Ranges[rangeIndex].Kind == 1)
                    {
                        Emitter.WriteReference(context, StringResources.GetString(922935862), record.Ranges[rangeIndex].TextStyle, 3, 344);
                        Emitter.WriteText(context, StringResources.GetString(922922517), record.Ranges[rangeIndex].Value);
                        Emitter.WriteSwitch(StringResources.GetString(922922500), record.Ranges[rangeIndex].OverrideMode, context, 0);
                    }
                    if (record.Ranges[rangeIndex].Kind == 2)
                    {
                        Emitter.WriteReference(context, StringResources.GetString(922922473), record.Ranges[rangeIndex].BlockHandle, 3, 340);
                        Emitter.WriteNumber(StringResources.GetString(922918042), record.Ranges[rangeIndex].BlockScale, context, 144);
                        Emitter.WriteSwitch(StringResources.GetString(922922500), record.Ranges[rangeIndex].OverrideMode, context, 0);
                        // Attributes are written only when OverrideMode is nonzero and
                        // AttributeCount is positive. Attributes must then hold at least
                        // AttributeCount entries.
                        if ((record.Ranges[rangeIndex].OverrideMode != 0) && (record.Ranges[rangeIndex].AttributeCount > 0))
                        {
                            Emitter.BeginGroup(StringResources.GetString(922922454), (object)record.Ranges[rangeIndex].AttributeCount, context);
                            for (int attributeIndex = 0; attributeIndex < record.Ranges[rangeIndex].AttributeCount; attributeIndex++)
                            {
                                Emitter.BeginItem(context);
                                Emitter.WriteReference(context, StringResources.GetString(922924879), record.Ranges[rangeIndex].Attributes[attributeIndex].Handle, 4, 331);
                                Emitter.WriteSmall(StringResources.GetString(922893516), record.Ranges[rangeIndex].Attributes[attributeIndex].Index, context, 179);
                                Emitter.WriteText(context, StringResources.GetString(922926249), record.Ranges[rangeIndex].Attributes[attributeIndex].Text);
                                Emitter.EndItem(context);
                            }
                            Emitter.EndGroup(StringResources.GetString(922922454), context);
                        }
                    }
                    // Ranges has already been indexed above, so this check never protects those
                    // earlier accesses.
                    if (record.Ranges != null)
                    {
                        if ((record.Ranges[rangeIndex].Kind == 1) || (record.Ranges[rangeIndex].Kind == 2))
                        {
                            // The override section requires OverrideMode to equal exactly 1. Any
                            // other nonzero value still writes the mode flag but skips every
                            // override.
                            if (record.Ranges[rangeIndex].OverrideMode == 1)
                            {
                                Emitter.WriteLong(StringResources.GetString(922922433), record.Ranges[rangeIndex].OverrideFlags, context, 0);
                                // Each bit of OverrideFlags enables one field below. For example
                                // 0x41 writes Alignment and TopColor. Each border has a colour bit
                                // from 0x40 to 0x200, a weight bit from 0x400 to 0x2000 and a
                                // visibility bit from 0x4000 to 0x20000, in top, right, bottom,
                                // left order.
                                uint overrideFlags = record.Ranges[rangeIndex].OverrideFlags;
                                Emitter.WriteFlags(StringResources.GetString(922922408), record.Ranges[rangeIndex].ExtraFlags, context, 0);
                                if ((overrideFlags & 1u) != 0u)
                                {
                                    Emitter.WriteEnum(StringResources.GetString(922922384), record.Ranges[rangeIndex].Alignment, context, 170);
                                }
                                if ((overrideFlags & 2u) != 0u)
                                {
                                    Emitter.WriteSwitch(StringResources.GetString(922922363), record.Ranges[rangeIndex].FillEnabled, context, 283);
                                }
                                if ((overrideFlags & 4u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922344), record.Ranges[rangeIndex].FillColor, 63);
                                }
                                // Bit 8 writes TextStyle as well as ContentColor, so if bit 0x10
                                // is also set, TextStyle is written twice.
                                if ((overrideFlags & 8u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922329), record.Ranges[rangeIndex].ContentColor, 64);
                                    Emitter.WriteReference(context, StringResources.GetString(922935862), record.Ranges[rangeIndex].TextStyle, 3, 0);
                                }
                                if ((overrideFlags & 0x10u) != 0u)
                                {
                                    Emitter.WriteReference(context, StringResources.GetString(922935862), record.Ranges[rangeIndex].TextStyle, 3, 0);
                                }
                                if ((overrideFlags & 0x20u) != 0u)
                                {
                                    Emitter.WriteNumber(StringResources.GetString(922935845), record.Ranges[rangeIndex].TextHeight, context, 140);
                                }
                                if ((overrideFlags & 0x40u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922309), record.Ranges[rangeIndex].TopColor, 69);
                                }
                                if ((overrideFlags & 0x400u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922288), record.Ranges[rangeIndex].TopWeight, context, 279);
                                }
                                if ((overrideFlags & 0x4000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922266), record.Ranges[rangeIndex].TopVisible, context, 289);
                                }
                                if ((overrideFlags & 0x80u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922245), record.Ranges[rangeIndex].RightColor, 65);
                                }
                                if ((overrideFlags & 0x800u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922222), record.Ranges[rangeIndex].RightWeight, context, 275);
                                }
                                if ((overrideFlags & 0x8000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922198), record.Ranges[rangeIndex].RightVisible, context, 285);
                                }
                                if ((overrideFlags & 0x100u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922175), record.Ranges[rangeIndex].BottomColor, 66);
                                }
                                if ((overrideFlags & 0x1000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922151), record.Ranges[rangeIndex].BottomWeight, context, 276);
                                }
                                if ((overrideFlags & 0x10000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922126), record.Ranges[rangeIndex].BottomVisible, context, 286);
                                }
                                if ((overrideFlags & 0x200u) != 0u)
                                {
                                    FeatureFlags.WriteColor(context, StringResources.GetString(922922102), record.Ranges[rangeIndex].LeftColor, 68);
                                }
                                if ((overrideFlags & 0x2000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922080), record.Ranges[rangeIndex].LeftWeight, context, 278);
                                }
                                if ((overrideFlags & 0x20000u) != 0u)
                                {
                                    Emitter.WriteSmall(StringResources.GetString(922922057), record.Ranges[rangeIndex].LeftVisible, context, 288);
                                }
                                Emitter.WriteLong(StringResources.GetString(922892758), record.Ranges[rangeIndex].BorderFlags, context, 0);
                                // The content is checked only for cells that carry overrides. The
                                // result is kept in num and becomes the final return value even
                                // when no error is raised.
                                num = ValidateInstruction(context, record.Ranges[rangeIndex].Content);
                                // Bit 8 of the check result cancels the whole output and returns
                                // immediately. The open range group and item are never closed and
                                // none of the later sections are written.
                                if ((num & 8) != 0)
                                {
                                    Emitter.Cancel(context);
                                    return num;
                                }
                            }
                        }
                    }
                    Emitter.EndItem(context);
                }
                Emitter.EndGroup(StringResources.GetString(923223394), context);
            }
            Emitter.WriteInt32(StringResources.GetString(922922035), record.Pan, context, 0);
            // When Pan is nonzero, Tempo is a bit mask selecting the style fields that follow.
            // Suppressed is always written in this block, whatever the mask holds. Bit 2 is never
            // tested.
            if (record.Pan != 0)
            {
                Emitter.WriteUInt32(StringResources.GetString(922922009), record.Tempo, context, 93);
                uint tempoFlags = record.Tempo;
                if ((tempoFlags & 1u) != 0u)
                {
                    Emitter.WriteInt32(StringResources.GetString(922921983), record.Flagged, context, 280);
                }
                Emitter.WriteInt32(StringResources.GetString(922921960), record.Suppressed, context, 281);
                if ((tempoFlags & 4u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922936201), record.Order, context, 70);
                }
                if ((tempoFlags & 8u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922936180), record.Weight, 40);
                }
                if ((tempoFlags & 0x10u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922936156), record.Offset, 41);
                }
                if ((tempoFlags & 0x20u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921936), record.Step01, 64);
                }
                if ((tempoFlags & 0x40u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921914), record.Step02, 64);
                }
                if ((tempoFlags & 0x80u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921891), record.Step03, 64);
                }
                if ((tempoFlags & 0x100u) != 0u)
                {
                    Emitter.WriteInt32(StringResources.GetString(922921870), record.Hidden, context, 283);
                }
                if ((tempoFlags & 0x200u) != 0u)
                {
                    Emitter.WriteInt32(StringResources.GetString(922921844), record.Solo, context, 283);
                }
                if ((tempoFlags & 0x400u) != 0u)
                {
                    Emitter.WriteInt32(StringResources.GetString(922921817), record.Armed, context, 283);
                }
                if ((tempoFlags & 0x800u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921792), record.Step04, 63);
                }
                if ((tempoFlags & 0x1000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921765), record.Step05, 63);
                }
                // Bit 0x2000 writes the Bus value together with Step06.
                if ((tempoFlags & 0x2000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921737), record.Step06, 63);
                    Emitter.WriteEncoded(context, record.Bus, StringResources.GetString(922921711), ServiceResolver.TextKind, 7);
                }
                if ((tempoFlags & 0x4000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922921680), record.Index, context, 170);
                }
                if ((tempoFlags & 0x8000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922921654), record.Depth, context, 170);
                }
                if ((tempoFlags & 0x10000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922921627), record.Level, context, 170);
                }
                if ((tempoFlags & 0x20000u) != 0u)
                {
                    Emitter.WriteEncoded(context, record.ModulationA, StringResources.GetString(922921602), 5, 7);
                }
                if ((tempoFlags & 0x40000u) != 0u)
                {
                    Emitter.WriteEncoded(context, record.ModulationB, StringResources.GetString(922921579), 5, 7);
                }
                if ((tempoFlags & 0x80000u) != 0u)
                {
                    Emitter.WriteEncoded(context, record.ModulationC, StringResources.GetString(922921555), 5, 7);
                }
                if ((tempoFlags & 0x100000u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922921533), record.Gain, 140);
                }
                if ((tempoFlags & 0x200000u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922921510), record.Cutoff, 140);
                }
                if ((tempoFlags & 0x400000u) != 0u)
                {
                    Emitter.WriteDouble(context, StringResources.GetString(922921486), record.Resonance, 140);
                }
            }
            Emitter.WriteInt32(StringResources.GetString(922921464), record.Enabled, context, 0);
            // Each bit of Phase from 0x1 to 0x20000 selects one of Step07 through Step24. The
            // colours repeat in a cycle of six codes: 64, 65, 66, 63, 68, 69.
            if (record.Enabled != 0)
            {
                Emitter.WriteUInt32(StringResources.GetString(922921431), record.Phase, context, 94);
                uint phaseFlags = record.Phase;
                if ((phaseFlags & 1u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921397), record.Step07, 64);
                }
                if ((phaseFlags & 2u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921369), record.Step08, 65);
                }
                if ((phaseFlags & 4u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921341), record.Step09, 66);
                }
                if ((phaseFlags & 8u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921310), record.Step10, 63);
                }
                if ((phaseFlags & 0x10u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921282), record.Step11, 68);
                }
                if ((phaseFlags & 0x20u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921255), record.Step12, 69);
                }
                if ((phaseFlags & 0x40u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921226), record.Step13, 64);
                }
                if ((phaseFlags & 0x80u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921197), record.Step14, 65);
                }
                if ((phaseFlags & 0x100u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921168), record.Step15, 66);
                }
                if ((phaseFlags & 0x200u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921136), record.Step16, 63);
                }
                if ((phaseFlags & 0x400u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921107), record.Step17, 68);
                }
                if ((phaseFlags & 0x800u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921079), record.Step18, 69);
                }
                if ((phaseFlags & 0x1000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921049), record.Step19, 64);
                }
                if ((phaseFlags & 0x2000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922921022), record.Step20, 65);
                }
                if ((phaseFlags & 0x4000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920995), record.Step21, 66);
                }
                if ((phaseFlags & 0x8000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920965), record.Step22, 63);
                }
                if ((phaseFlags & 0x10000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920938), record.Step23, 68);
                }
                if ((phaseFlags & 0x20000u) != 0u)
                {
                    FeatureFlags.WriteTrueColor(context, StringResources.GetString(922920912), record.Step24, 69);
                }
            }
            Emitter.WriteInt32(StringResources.GetString(922920884), record.Voice, context, 0);
            // Each bit of Loop from 0x1 to 0x20000 selects one short field, in the order they are
            // written. Unset bits are skipped with no placeholder, so a reader has to apply the
            // same mask.
            if (record.Voice != 0)
            {
                Emitter.WriteUInt32(StringResources.GetString(922920846), record.Loop, context, 95);
                uint loopFlags = record.Loop;
                if ((loopFlags & 1u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920807), record.Mapping, context, 0);
                }
                if ((loopFlags & 2u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920778), record.Bend, context, 0);
                }
                if ((loopFlags & 4u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920749), record.Vibrato, context, 0);
                }
                if ((loopFlags & 8u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920717), record.Tremolo, context, 0);
                }
                if ((loopFlags & 0x10u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920688), record.Pulse, context, 0);
                }
                if ((loopFlags & 0x20u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920660), record.Glide, context, 0);
                }
                if ((loopFlags & 0x40u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920630), record.Sweep, context, 0);
                }
                if ((loopFlags & 0x80u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920600), record.Shape, context, 0);
                }
                if ((loopFlags & 0x100u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920570), record.Drift, context, 0);
                }
                if ((loopFlags & 0x200u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920537), record.Smoothing, context, 0);
                }
                if ((loopFlags & 0x400u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920507), record.Ratio, context, 0);
                }
                if ((loopFlags & 0x800u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920478), record.Threshold, context, 0);
                }
                if ((loopFlags & 0x1000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920447), record.Knee, context, 0);
                }
                if ((loopFlags & 0x2000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920419), record.Drive, context, 0);
                }
                if ((loopFlags & 0x4000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920391), record.Mix, context, 0);
                }
                if ((loopFlags & 0x8000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920360), record.Feedback, context, 0);
                }
                if ((loopFlags & 0x10000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920332), record.Damping, context, 0);
                }
                if ((loopFlags & 0x20000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920305), record.Spread, context, 0);
                }
            }
            Emitter.WriteInt32(StringResources.GetString(922920276), record.Marker, context, 0);
            // Stamp follows the same one-bit-per-field pattern as Loop, with 18 bits from 0x1 to
            // 0x20000.
            if (record.Marker != 0)
            {
                Emitter.WriteUInt32(StringResources.GetString(922920238), record.Stamp, context, 96);
                uint stampFlags = record.Stamp;
                if ((stampFlags & 1u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920199), record.Quantize, context, 0);
                }
                if ((stampFlags & 2u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920166), record.Swing, context, 0);
                }
                if ((stampFlags & 4u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920133), record.Humanize, context, 0);
                }
                if ((stampFlags & 8u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920097), record.Accent, context, 0);
                }
                if ((stampFlags & 0x10u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920064), record.Rate, context, 0);
                }
                if ((stampFlags & 0x20u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922920032), record.Steps, context, 0);
                }
                if ((stampFlags & 0x40u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919998), record.Taps, context, 0);
                }
                if ((stampFlags & 0x80u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919964), record.Bins, context, 0);
                }
                if ((stampFlags & 0x100u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919930), record.Window, context, 0);
                }
                if ((stampFlags & 0x200u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919893), record.Stride, context, 0);
                }
                if ((stampFlags & 0x400u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919859), record.Lag, context, 0);
                }
                if ((stampFlags & 0x800u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919826), record.Hold, context, 0);
                }
                if ((stampFlags & 0x1000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919791), record.Gate, context, 0);
                }
                if ((stampFlags & 0x2000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919759), record.Trim, context, 0);
                }
                if ((stampFlags & 0x4000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919727), record.Fade, context, 0);
                }
                if ((stampFlags & 0x8000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919692), record.Clip, context, 0);
                }
                if ((stampFlags & 0x10000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919660), record.Limit, context, 0);
                }
                if ((stampFlags & 0x20000u) != 0u)
                {
                    Emitter.WriteShort(StringResources.GetString(922919629), record.Boost, context, 0);
                }
            }
        }
        // This trailing section exists only for Release2010 and later files, so it runs only after
        // the WriteTables path and never after the inline table data.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            Emitter.WriteShort(StringResources.GetString(922919596), record.Tag, context, 0);
            Emitter.WritePoint(context, record.Anchor, StringResources.GetString(922919579), 11);
            Emitter.WriteUInt32(StringResources.GetString(922919565), record.HasSequences, context, 0);
            // The frame, block, scale, length, capacity and total fields, and the sequence group,
            // appear only when HasSequences is nonzero. Sequences must hold at least Total
            // entries.
            if (record.HasSequences != 0u)
            {
                Emitter.WriteUInt32(StringResources.GetString(922919544), record.Frame, context, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919527), record.Block, context, 0);
                Emitter.WriteDouble(context, StringResources.GetString(922919500), record.Scale, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919480), record.Length, context, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919459), record.Capacity, context, 0);
                Emitter.WriteUInt32(StringResources.GetString(922919438), record.Total, context, 0);
                if (record.Total > 0u)
                {
                    Emitter.BeginGroup(StringResources.GetString(922919414), (object)record.Total, context);
                    // The index is an int compared against the widened Total. A Total above
                    // int.MaxValue would overflow the index before the loop ends.
                    for (int sequenceIndex = 0; sequenceIndex < (long)(ulong)record.Total; sequenceIndex++)
                    {
                        Emitter.BeginItem(context);
                        Emitter.WriteId(StringResources.GetString(922919394), record.Sequences[sequenceIndex].Id, context, 0);
                        Emitter.WriteNumber(StringResources.GetString(923149020), record.Sequences[sequenceIndex].Amount, context, 0);
                        Emitter.WriteLong(StringResources.GetString(922894074), record.Sequences[sequenceIndex].Count, context, 0);
                        Emitter.EndItem(context);
                    }
                    Emitter.EndGroup(StringResources.GetString(922919414), context);
                }
            }
            Emitter.WriteUInt32(StringResources.GetString(922919379), record.Revision, context, 0);
            // Revision serves as the modifier count, and Modifiers must hold at least that many
            // entries. Zero writes only the count and no group.
            if (record.Revision > 0u)
            {
                Emitter.BeginGroup(StringResources.GetString(922919358), (object)record.Revision, context);
                for (int modifierIndex = 0; modifierIndex < (long)(ulong)record.Revision; modifierIndex++)
                {
                    Emitter.BeginItem(context);
                    Emitter.WriteId(StringResources.GetString(922919394), record.Modifiers[modifierIndex].Id, context, 0);
                    Emitter.WriteLong(StringResources.GetString(922913400), record.Modifiers[modifierIndex].First, context, 0);
                    Emitter.WriteLong(StringResources.GetString(922913388), record.Modifiers[modifierIndex].Second, context, 0);
                    Emitter.EndItem(context);
                }
                Emitter.EndGroup(StringResources.GetString(922919358), context);
            }
            Emitter.WriteEncoded(context, record.Envelope.Handle, StringResources.GetString(922922815), 5, 342);
        }
        // num is still zero unless a cell content check ran, so most tables pass zero to Finish.
        return Emitter.Finish(num);
    }
} // end of class
