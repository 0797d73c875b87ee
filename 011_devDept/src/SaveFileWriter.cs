/*
 * Reads and writes a versioned character-map record of a FontFile. ReadModelRecord fills
 * font.CharMap field by field through PrimitiveReader; two writers emit a CharacterMapTable as
 * named binary fields through Emitter, and one writes it as formatted text through BlockEncoder.
 * The format version held in context picks the layout: Release 13 and earlier carry three 16-bit
 * sizes, later versions carry scale, offset, step and mode. Release 2004 and later append a tag,
 * previous values, five 32-bit parameters and a 54-byte tail. WriteChar and WriteCharArray log
 * characters to Log2.LogWriter1.
 */
using System;

internal sealed class SaveFileWriter {
    public SaveFileWriter () {
    }

    /// <summary>
    /// Each read advances context, so the version branches must match the version the data was
    /// written with, and the writers keep the same field order.
    /// </summary>
    public static void ReadModelRecord(WriteContext context, FontFile font) {
        // The five-char signature is present only when EnableFirstFlags is off.
        if (!FlagSwitches.EnableFirstFlags) {
            font.CharMap.Signature = new char[5];
            for (int i = 0; i < 5; i++) {
                font.CharMap.Signature[i] = PrimitiveReader.ReadChar(context);
            }
        }
        font.CharMap.Id2 = PrimitiveReader.ReadChar(context);
        // Release 13 and older store three 16-bit sizes; later versions store scale, offset, flags,
        // a 16-bit step and a 16-bit mode instead.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            font.CharMap.Length2 = PrimitiveReader.ReadChar(context);
            font.CharMap.Sizes = new System.UInt16[3];
            for (int i = 0; i < 3; i++) {
                font.CharMap.Sizes[i] = PrimitiveReader.ReadUInt16(context);
            }
            font.CharMap.Flags = PrimitiveReader.ReadChar(context);
        } else {
            font.CharMap.Length2 = PrimitiveReader.ReadChar(context);
            font.CharMap.Scale2 = PrimitiveReader.ReadUInt32(context);
            font.CharMap.Offset2 = PrimitiveReader.ReadChar(context);
            font.CharMap.Flags = PrimitiveReader.ReadChar(context);
            font.CharMap.Step = PrimitiveReader.ReadUInt16(context);
            font.CharMap.Mode = PrimitiveReader.ReadUInt16(context);
        }
        // With reset enabled, PrevOffset, PrevFlags and Density first take Offset2, Flags and 128,
        // and the reads below then set them from the data.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
            if (FeatureFlags.IsResetEnabled()) {
                font.CharMap.PrevOffset = font.CharMap.Offset2;
                font.CharMap.PrevFlags = font.CharMap.Flags;
                font.CharMap.Density = 128u;
            }
            font.CharMap.Tag = PrimitiveReader.ReadChar(context);
            font.CharMap.PrevOffset = PrimitiveReader.ReadChar(context);
            font.CharMap.PrevFlags = PrimitiveReader.ReadChar(context);
            font.CharMap.Gain = PrimitiveReader.ReadUInt32(context);
            font.CharMap.Bias = PrimitiveReader.ReadUInt32(context);
            font.CharMap.Threshold = PrimitiveReader.ReadUInt32(context);
            font.CharMap.Ratio = PrimitiveReader.ReadUInt32(context);
            font.CharMap.Density = PrimitiveReader.ReadUInt32(context);
            // The 54-byte tail is either padded one char at a time through PadChar or skipped by
            // advancing context.Position by 54.
            if (FeatureFlags.UsePadding) {
                for (int i = 0; i < 54; i++)
                    PrimitiveReader.PadChar(context, '\u0000');
            } else
                context.Position += 54;
        }
    }

    /// <summary>
    /// Binary writer matching ReadModelRecord. The signature is not written here, and after Release
    /// 13 an extra 16-bit Mode follows Step.
    /// </summary>
    public static void WriteModelRecord(WriteContext context, FontFile.CharacterMapTable table) {
        // Each field is emitted under a name looked up in StringResources. A given field reuses
        // the same resource id across the Emitter writers; Length2, for example, always uses one
        // id.
        Emitter.EmitChar(StringResources.GetString(922948368), table.Id2, context, 0);
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            Emitter.EmitChar(StringResources.GetString(922948353), table.Length2, context, 0);
            for (int i = 0; i < 3; i++)
                Emitter.EmitUInt16(StringResources.GetString(922948329) + i.ToString(), table.Sizes[i], context, 0);
            Emitter.EmitChar(StringResources.GetString(922891736), table.Flags, context, 0);
        } else {
            Emitter.EmitChar(StringResources.GetString(922948353), table.Length2, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948313), table.Scale2, context, 0);
            Emitter.EmitChar(StringResources.GetString(922891754), table.Offset2, context, 0);
            Emitter.EmitChar(StringResources.GetString(922891736), table.Flags, context, 0);
            Emitter.EmitUInt16(StringResources.GetString(922948289), table.Step, context, 0);
            // Mode is narrowed to 16 bits to match the two-byte read in ReadModelRecord.
            Emitter.EmitUInt16(StringResources.GetString(922948274), (System.UInt16)table.Mode, context, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
            FeatureFlags.IsResetEnabled();
            Emitter.EmitChar(StringResources.GetString(922948259), table.Tag, context, 0);
            Emitter.EmitChar(StringResources.GetString(922948243), table.PrevOffset, context, 0);
            Emitter.EmitChar(StringResources.GetString(922948221), table.PrevFlags, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948197), table.Gain, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948177), table.Bias, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948157), table.Threshold, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948131), table.Ratio, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948109), table.Density, context, 0);
            if (FeatureFlags.UsePadding) {
                for (int i = 0; i < 54; i++)
                    PrimitiveReader.PadChar(context, '\u0000');
            } else
                context.Position += 54;
        }
    }

    /// <summary>
    /// In the range IsBetween checks from V20 to Release13, this writes a longer block with Kind, a
    /// text Label, Index and six 32-bit bounds. From Release13 on it writes the later block, where
    /// Mode is a 32-bit value written only up to Release2004.
    /// </summary>
    public static void WriteExtendedModelRecord(WriteContext context, FontFile.CharacterMapTable table) {
        Emitter.EmitChar(StringResources.GetString(922948368), table.Id2, context, 0);
        if (ServiceResolver.IsBetween(FormatVersion.V20, FormatVersion.Release13, context)) {
            Emitter.EmitChar(StringResources.GetString(922948353), table.Length2, context, 0);
            Emitter.EmitUInt16(StringResources.GetString(922948082), table.Kind, context, 0);
            Emitter.EmitText(StringResources.GetString(922948274), table.Label, context, StringResources.GetString(922893993), 0);
            Emitter.EmitUInt16(StringResources.GetString(922948057), table.Index, context, 0);
            Emitter.EmitChar(StringResources.GetString(922891754), table.Offset2, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948036), table.Minimum, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948036), table.Maximum, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948017), table.Lower, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922947998), table.Upper, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922947980), table.Origin, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922947961), table.Extent, context, 0);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, context)) {
            Emitter.EmitChar(StringResources.GetString(922948353), table.Length2, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948313), table.Scale2, context, 0);
            Emitter.EmitChar(StringResources.GetString(922891754), table.Offset2, context, 0);
            Emitter.EmitChar(StringResources.GetString(922891736), table.Flags, context, 0);
            Emitter.EmitUInt16(StringResources.GetString(922948289), table.Step, context, 0);
            if (ServiceResolver.IsAtMost(FormatVersion.Release2004, context)) {
                Emitter.EmitUInt32(StringResources.GetString(922948274), table.Mode, context, 0);
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
            // Here reset changes the table itself, so the emitted PrevOffset and PrevFlags repeat
            // Offset2 and Flags, Density is written as 128, and the caller's table keeps these
            // values.
            if (FeatureFlags.IsResetEnabled()) {
                table.PrevOffset = table.Offset2;
                table.PrevFlags = table.Flags;
                table.Density = 128u;
            }
            Emitter.EmitChar(StringResources.GetString(922948259), table.Tag, context, 0);
            Emitter.EmitChar(StringResources.GetString(922948243), table.PrevOffset, context, 0);
            Emitter.EmitChar(StringResources.GetString(922948221), table.PrevFlags, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948197), table.Gain, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948177), table.Bias, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948157), table.Threshold, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948131), table.Ratio, context, 0);
            Emitter.EmitUInt32(StringResources.GetString(922948109), table.Density, context, 0);
            if (FeatureFlags.UsePadding) {
                for (int i = 0; i < 54; i++)
                    PrimitiveReader.PadChar(context, '\u0000');
            } else
                context.Position += 54;
        }
    }

    /// <summary>
    /// Chars that char.IsNumber accepts are written as the character. Any other char is written as
    /// the decimal value of its low byte, so 'A' logs 65.
    /// </summary>
    public static void WriteChar(string name, char value) {
        if (char.IsNumber(value)) {
            Log2.LogWriter1.Write(value);
        } else
            Log2.LogWriter1.Write((int)(System.Byte)value);
    }

    public static void WriteCharArray(string name, char[] values) {
        // Writes an opening string, then each element's low byte as a decimal between a prefix and
        // a separator. The last element gets a different closing suffix, and an empty array writes
        // only the opening.
        Log2.LogWriter1.Write(StringResources.GetString(923207695));
        for (int i = 0; i < values.Length; i++) {
            if (i != values.Length - 1) {
                Log2.LogWriter1.Write(StringResources.GetString(923160859) + ((System.Byte)values[i]).ToString() + StringResources.GetString(923167762));
            } else
                Log2.LogWriter1.Write(StringResources.GetString(923160859) + ((System.Byte)values[i]).ToString() + StringResources.GetString(922947943));
        }
    }

    /// <summary>
    /// Each value goes to BlockEncoder with a format string chosen by its width: one resource id
    /// for chars, one for 16-bit and one for 32-bit values.
    /// </summary>
    public static void WriteModelRecordAsText(WriteContext context, FontFile.CharacterMapTable table) {
        BlockEncoder.WriteChar(context, table.Id2, StringResources.GetString(922894083), 0);
        // When CheckLimit passes for Release13, the text form uses the three-size layout;
        // otherwise it uses the scale, offset and step layout.
        if (TextUtilities.CheckLimit(FormatVersion.Release13, context)) {
            BlockEncoder.WriteChar(context, table.Length2, StringResources.GetString(922894083), 0);
            for (int i = 0; i < 3; i++)
                BlockEncoder.WriteUInt16(context, table.Sizes[i], StringResources.GetString(922893993), 0);
            BlockEncoder.WriteChar(context, table.Flags, StringResources.GetString(922894083), 0);
        } else {
            BlockEncoder.WriteChar(context, table.Length2, StringResources.GetString(922894083), 0);
            BlockEncoder.WriteUInt32(context, table.Scale2, StringResources.GetString(922893828), 0);
            BlockEncoder.WriteChar(context, table.Offset2, StringResources.GetString(922894083), 0);
            BlockEncoder.WriteChar(context, table.Flags, StringResources.GetString(922894083), 0);
            BlockEncoder.WriteUInt16(context, table.Step, StringResources.GetString(922893993), 0);
        }
        // Mode is written as a 32-bit value whenever CheckLimit passes for Release2004, whichever
        // layout was chosen above.
        if (TextUtilities.CheckLimit(FormatVersion.Release2004, context)) {
            BlockEncoder.WriteUInt32(context, table.Mode, StringResources.GetString(922893828), 0);
        }
        // The trailer and the 54-byte tail follow the same order as in the binary writers.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context)) {
            FeatureFlags.IsResetEnabled();
            BlockEncoder.WriteChar(context, table.Tag, StringResources.GetString(922894083), 0);
            BlockEncoder.WriteChar(context, table.PrevOffset, StringResources.GetString(922894083), 0);
            BlockEncoder.WriteChar(context, table.PrevFlags, StringResources.GetString(922894083), 0);
            BlockEncoder.WriteUInt32(context, table.Gain, StringResources.GetString(922893828), 0);
            BlockEncoder.WriteUInt32(context, table.Bias, StringResources.GetString(922893828), 0);
            BlockEncoder.WriteUInt32(context, table.Threshold, StringResources.GetString(922893828), 0);
            BlockEncoder.WriteUInt32(context, table.Ratio, StringResources.GetString(922893828), 0);
            BlockEncoder.WriteUInt32(context, table.Density, StringResources.GetString(922893828), 0);
            if (FeatureFlags.UsePadding) {
                for (int i = 0; i < 54; i++)
                    PrimitiveReader.PadChar(context, '\u0000');
            } else
                context.Position += 54;
        }
    }
}
