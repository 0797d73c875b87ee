internal sealed partial class BlockEncoder
{
    /// <summary>
    /// Fills the first 14 entries of table.Blocks, entry k from font.VerticalData.SlotK, in
    /// fourteen identical stanzas. For each entry it sets Index, makes Size match the slot value's
    /// Shift, encodes the value through WriteSized into a scratch buffer and copies the encoded
    /// bytes into Data. table.Blocks must hold at least 14 entries. The method returns 0 on every
    /// path, so callers cannot tell from the result which slots were present.
    /// </summary>
    public static int WriteBlocks(FontFile font, FontFile.BlockTable table)
    {
        // Index is set before the null check, so every one of the 14 entries gets its position
        // number even when its slot is null.
        table.Blocks[0].Index = '\0';
        // Size is rewritten only when it differs from Shift. After this step a present slot has
        // Size equal to Shift, and the copy loop below uses that to decide how many bytes to take.
        if (font.VerticalData.Slot0 != null && table.Blocks[0].Size != font.VerticalData.Slot0.Value.Shift)
        {
            // A rewritten Size equals the value's Shift. For example, Shift 2 gives Size 2
            // and Shift 12 gives Size 12.
            table.Blocks[0].Size = (char)font.VerticalData.Slot0.Value.Shift;
        }
        // A null slot skips the encoding, leaving that entry's Size, Name and Data as they were.
        if (font.VerticalData.Slot0 != null)
        {
            // A fresh eight-byte context for each slot means every encoding starts at position 0
            // with a zeroed buffer. No bytes from the previous slot carry over into this one.
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            // WriteSized picks the byte width from Shift and puts the bytes most significant
            // first; its own comments cover widths other than 1, 2, 4 and 8.
            WriteSized(ref context, ref font.VerticalData.Slot0.Value);
            // Name comes from a resource lookup with a fixed key, and each of the 14 slots uses
            // its own key.
            table.Blocks[0].Name = StringResources.GetString(922891492).ToCharArray();
            // Copies at most 8 bytes, the buffer's length. A Size above 8 yields 8 here. A Size
            // below 8 copies only that many leading bytes. Buffer bytes past what WriteSized
            // wrote are still zero.
            for (int i = 0; i < System.Math.Min(table.Blocks[0].Size, 8); i++)
            {
                // Each byte becomes one char in Data, so Data must hold at least min(Size, 8)
                // elements. For example, Shift 2 with Stamp 0x1234 leaves Data[0] = 0x12 and
                // Data[1] = 0x34.
                table.Blocks[0].Data[i] = (char)context.Buffer[i];
            }

        }
        // Slots 1 through 13 repeat the slot-0 steps exactly. Only the block index, the slot field
        // read and the resource key for Name differ.
        table.Blocks[1].Index = (char)1;
        if (font.VerticalData.Slot1 != null && table.Blocks[1].Size != font.VerticalData.Slot1.Value.Shift)
        {
            table.Blocks[1].Size = (char)font.VerticalData.Slot1.Value.Shift;
        }
        if (font.VerticalData.Slot1 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot1.Value);
            table.Blocks[1].Name = StringResources.GetString(922942075).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[1].Size, 8); i++)
            {
                table.Blocks[1].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[2].Index = (char)2;
        if (font.VerticalData.Slot2 != null && table.Blocks[2].Size != font.VerticalData.Slot2.Value.Shift)
        {
            table.Blocks[2].Size = (char)font.VerticalData.Slot2.Value.Shift;
        }
        if (font.VerticalData.Slot2 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot2.Value);
            table.Blocks[2].Name = StringResources.GetString(922942048).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[2].Size, 8); i++)
            {
                table.Blocks[2].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[3].Index = (char)3;
        if (font.VerticalData.Slot3 != null && table.Blocks[3].Size != font.VerticalData.Slot3.Value.Shift)
        {
            table.Blocks[3].Size = (char)font.VerticalData.Slot3.Value.Shift;
        }
        if (font.VerticalData.Slot3 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot3.Value);
            table.Blocks[3].Name = StringResources.GetString(922942021).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[3].Size, 8); i++)
            {
                table.Blocks[3].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[4].Index = (char)4;
        if (font.VerticalData.Slot4 != null && table.Blocks[4].Size != font.VerticalData.Slot4.Value.Shift)
        {
            table.Blocks[4].Size = (char)font.VerticalData.Slot4.Value.Shift;
        }
        if (font.VerticalData.Slot4 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot4.Value);
            table.Blocks[4].Name = StringResources.GetString(922941994).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[4].Size, 8); i++)
            {
                table.Blocks[4].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[5].Index = (char)5;
        if (font.VerticalData.Slot5 != null && table.Blocks[5].Size != font.VerticalData.Slot5.Value.Shift)
        {
            table.Blocks[5].Size = (char)font.VerticalData.Slot5.Value.Shift;
        }
        if (font.VerticalData.Slot5 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot5.Value);
            table.Blocks[5].Name = StringResources.GetString(922941967).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[5].Size, 8); i++)
            {
                table.Blocks[5].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[6].Index = (char)6;
        if (font.VerticalData.Slot6 != null && table.Blocks[6].Size != font.VerticalData.Slot6.Value.Shift)
        {
            table.Blocks[6].Size = (char)font.VerticalData.Slot6.Value.Shift;
        }
        if (font.VerticalData.Slot6 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot6.Value);
            table.Blocks[6].Name = StringResources.GetString(922941941).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[6].Size, 8); i++)
            {
                table.Blocks[6].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[7].Index = (char)7;
        if (font.VerticalData.Slot7 != null && table.Blocks[7].Size != font.VerticalData.Slot7.Value.Shift)
        {
            table.Blocks[7].Size = (char)font.VerticalData.Slot7.Value.Shift;
        }
        if (font.VerticalData.Slot7 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot7.Value);
            table.Blocks[7].Name = StringResources.GetString(922941916).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[7].Size, 8); i++)
            {
                table.Blocks[7].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[8].Index = (char)8;
        if (font.VerticalData.Slot8 != null && table.Blocks[8].Size != font.VerticalData.Slot8.Value.Shift)
        {
            table.Blocks[8].Size = (char)font.VerticalData.Slot8.Value.Shift;
        }
        if (font.VerticalData.Slot8 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot8.Value);
            table.Blocks[8].Name = StringResources.GetString(922941889).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[8].Size, 8); i++)
            {
                table.Blocks[8].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[9].Index = (char)9;
        if (font.VerticalData.Slot9 != null && table.Blocks[9].Size != font.VerticalData.Slot9.Value.Shift)
        {
            table.Blocks[9].Size = (char)font.VerticalData.Slot9.Value.Shift;
        }
        if (font.VerticalData.Slot9 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot9.Value);
            table.Blocks[9].Name = StringResources.GetString(922941862).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[9].Size, 8); i++)
            {
                table.Blocks[9].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[10].Index = (char)10;
        if (font.VerticalData.Slot10 != null && table.Blocks[10].Size != font.VerticalData.Slot10.Value.Shift)
        {
            table.Blocks[10].Size = (char)font.VerticalData.Slot10.Value.Shift;
        }
        if (font.VerticalData.Slot10 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot10.Value);
            table.Blocks[10].Name = StringResources.GetString(922941832).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[10].Size, 8); i++)
            {
                table.Blocks[10].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[11].Index = (char)11;
        if (font.VerticalData.Slot11 != null && table.Blocks[11].Size != font.VerticalData.Slot11.Value.Shift)
        {
            table.Blocks[11].Size = (char)font.VerticalData.Slot11.Value.Shift;
        }
        if (font.VerticalData.Slot11 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot11.Value);
            table.Blocks[11].Name = StringResources.GetString(922941808).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[11].Size, 8); i++)
            {
                table.Blocks[11].Data[i] = (char)context.Buffer[i];
            }

        }
        table.Blocks[12].Index = (char)12;
        if (font.VerticalData.Slot12 != null && table.Blocks[12].Size != font.VerticalData.Slot12.Value.Shift)
        {
            table.Blocks[12].Size = (char)font.VerticalData.Slot12.Value.Shift;
        }
        if (font.VerticalData.Slot12 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot12.Value);
            table.Blocks[12].Name = StringResources.GetString(922941778).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[12].Size, 8); i++)
            {
                table.Blocks[12].Data[i] = (char)context.Buffer[i];
            }

        }
        // Slot 13 is the last one handled, so entries at index 14 and beyond are left untouched.
        table.Blocks[13].Index = (char)13;
        if (font.VerticalData.Slot13 != null && table.Blocks[13].Size != font.VerticalData.Slot13.Value.Shift)
        {
            table.Blocks[13].Size = (char)font.VerticalData.Slot13.Value.Shift;
        }
        if (font.VerticalData.Slot13 != null)
        {
            WriteContext context = new() { Buffer = new byte[8], Capacity = 8, Position = 0, PendingHigh = '\0', PendingLow = '\0', SourceVersion = FormatVersion.R_INVALID, TargetVersion = FormatVersion.R_INVALID, Owner = null, Limit = 30 };
            WriteSized(ref context, ref font.VerticalData.Slot13.Value);
            table.Blocks[13].Name = StringResources.GetString(922941745).ToCharArray();
            for (int i = 0; i < System.Math.Min(table.Blocks[13].Size, 8); i++)
            {
                table.Blocks[13].Data[i] = (char)context.Buffer[i];
            }

        }
        return (int)0;
    }

    /// <summary>
    /// Encodes value.Stamp as value.Shift bytes, most significant byte first, by passing each byte
    /// to PrimitiveReader.Put with the given context. Widths 1, 2, 4 and 8 take fixed paths. Other
    /// widths below 8 slice the raw bytes of Stamp, and any Shift above 8 falls back to four bytes.
    /// value is taken by ref but is not changed here.
    /// </summary>
    public static void WriteSized(ref WriteContext context, ref TaggedValue value)
    {
        // Width 1 sends Stamp as a single char. Unlike the paths below, this one applies no byte
        // mask before the call.
        if (value.Shift == 1)
        {
            PrimitiveReader.Put(context, (char)value.Stamp);
            return;
        }
        // Width 2 keeps the low 16 bits of Stamp and writes them high byte first through
        // WriteUInt16.
        if (value.Shift == 2)
        {
            WriteUInt16(context, (ushort)value.Stamp);
            return;
        }
        // Width 4 keeps the low 32 bits, emitted as two 16-bit halves with the high half first.
        if (value.Shift == 4)
        {
            WriteUInt32(context, (uint)value.Stamp);
            return;
        }
        // Width 8 writes all 64 bits as eight bytes, from high to low.
        if (value.Shift == 8)
        {
            WriteUInt64(context, (ulong)value.Stamp);
            return;
        }
        // Reached for widths such as 3, 5, 6 and 7, and also for Shift 0. Shift 0 writes nothing
        // because the loop below starts at index -1.
        if (value.Shift < 8)
        {
            // GetBytes returns bytes in the machine's order, as reported by
            // BitConverter.IsLittleEndian. On a little-endian machine, index 0 holds the least
            // significant byte.
            byte[] bytes = System.BitConverter.GetBytes(value.Stamp);
            // Walking down from Shift - 1 to 0 emits the low Shift bytes, most significant first
            // on a little-endian machine. Example: Shift 3 with Stamp 0x0A0B0C gives bytes 0C 0B
            // 0A, so i = 2, 1, 0 puts 0x0A, 0x0B, 0x0C.
            for (int i = (int)(value.Shift - 1); i >= 0; i--)
            {
                PrimitiveReader.Put(context, (char)bytes[i]);
            }

            return;
        }
        // Any Shift above 8, for example 12, writes only the low 32 bits as four bytes.
        // WriteBlocks still sets Size to 12 and copies eight buffer bytes, so the last four come
        // through as zeros.
        WriteUInt32(context, (uint)value.Stamp);
    }

    /// <summary>
    /// Splits the 64-bit value into two 32-bit halves, high half first, producing eight bytes in
    /// big-endian order. Example: 0x0102030405060708 puts 01 through 08 in that order.
    /// </summary>
    private static void WriteUInt64(WriteContext context, ulong value)
    {
        ulong bits = value;
        WriteUInt32(context, (uint)(bits >> 32));
        // The mask 4294967295 is 0xFFFFFFFF, which keeps only the low 32 bits before the cast.
        WriteUInt32(context, (uint)(bits & 4294967295L));
    }

    /// <summary>
    /// Performs the same split one level down. Example: 0x11223344 becomes WriteUInt16(0x1122) then
    /// WriteUInt16(0x3344), putting 11 22 33 44.
    /// </summary>
    private static void WriteUInt32(WriteContext context, uint value)
    {
        uint bits = value;
        WriteUInt16(context, (ushort)(bits >> 16));
        WriteUInt16(context, (ushort)(bits & 65535));
    }

    /// <summary>
    /// Every multi-byte write in this chain ends here and reaches the context as two Put calls,
    /// high byte then low byte. Example: 0x1234 puts 0x12 then 0x34.
    /// </summary>
    public static void WriteUInt16(WriteContext context, ushort value)
    {
        // Shifting a 16-bit value right by 8 leaves only its high byte, so the result is at most
        // 255.
        PrimitiveReader.Put(context, (char)(value >> 8));
        // Masking with 255 keeps the low byte, which completes the big-endian pair.
        PrimitiveReader.Put(context, (char)(value & 255));
    }
}
