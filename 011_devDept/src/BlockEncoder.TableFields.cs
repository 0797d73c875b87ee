/*
 * Writes one marked section into a WriteContext and reports how much it wrote, and gives a table a
 * first frame when it has none before applying defaults. WriteMessageAligned first writes the
 * section's marker, then picks the payload layout by that marker. Each marker has its own field
 * group, and the text section also depends on the format-limit check and the text mode.
 * WriteObjectReference may lower the context's Version for the duration of the ApplyDefaults call
 * and always restores it afterwards.
 */
using System;
using System.Linq;
using System.Text;

internal sealed partial class BlockEncoder
{
    /// <summary>
    /// Returns the written span in units of eight, rounded up. It measures this from the location
    /// saved before the marker, so the marker counts toward the span.
    /// </summary>
    public static int WriteMessageAligned(WriteContext Reader, FieldLayout Section, int mem_num)
    {
        long mem_numsaved = PrimitiveReader.SaveLocation(Reader);
        PrimitiveReader.RawChar(Reader, Section.Marker);
        Log2.LogWriter3.Write(StringResources.GetString(922950917), mem_num, Section.Marker.ToString());

        switch (Section.Marker)
        {
            case 0:
                if (TextUtilities.CheckLimit(FormatVersion.Release2007, Reader))
                {
                    if (Section.Fields.TableText.Mode != 0U)
                    {
                        uint length = Section.Fields.InitialEntry.TextStringLength;
                        string text = new string(Section.Fields.InitialEntry.TextString);
                        ushort code = 30;
                        // The check uses the uncapped length plus 5, covering the count char and
                        // the 16-bit code. For example, with length 10, Position 100 and Length
                        // 110, the sum is 115, so the writer advances by 5 before writing.
                        if (((long)(length + 5U) + Reader.Position) >= Reader.Length)
                        {
                            PrimitiveReader.Advance(Reader, ((int)(((long)(length + 5U) + Reader.Position) - Reader.Length)));
                        }
                        // The length is written below as a single char, so it is capped here. The
                        // text passed to RNMStr is cut to the same count, which keeps the header
                        // and the payload consistent; for example, 300 becomes 255.
                        if (length > 255U)
                        {
                            length = 255U;
                        }
                        char[] chars = PrimitiveReader.RNMStr(text, (int)length).ToCharArray();
                        PrimitiveReader.RawChar(Reader, (char)length);
                        PrimitiveReader.RawShort(Reader, code);
                        PrimitiveReader.RNM(Reader, chars, length);
                        Log2.LogWriter3.Write(StringResources.GetString(922950886), new object[] { Section.Fields.TableText.NumEntries.ToString(), Section.Fields.TableText.Number, Section.Fields.TableText.Value });
                    }
                    else
                    {
                        // When there is no text, the entry count is forced to zero, so the header
                        // announces an empty string and RNM gets a zero count.
                        if ((Section.Fields.TableText.Value == null) || (Section.Fields.TableText.Value.Count<char>() == 0))
                        {
                            Section.Fields.TableText.NumEntries = 0;
                        }
                        // The reserve covers the entries plus the 4 and 1 header bytes. Unlike the
                        // capped branch, it calls RSP instead of advancing by the overshoot.
                        if ((((Section.Fields.TableText.NumEntries + 4) + 1) + Reader.Position) >= Reader.Length)
                        {
                            PrimitiveReader.RSP(Reader);
                        }
                        PrimitiveReader.RawChar(Reader, (char)Section.Fields.TableText.NumEntries);
                        PrimitiveReader.RawShort(Reader, Convert.ToUInt16(Section.Fields.TableText.Number));
                        PrimitiveReader.RNM(Reader, Section.Fields.TableText.Value, Section.Fields.TableText.NumEntries);
                    }
                }
                else
                {
                    // Outside the format limit, text is written as a BitShort count followed by
                    // one BitShort per char. The reserve is therefore count * 2 + 5.
                    if (Section.Fields.TableText.Mode == 0U)
                    {
                        ushort count = Section.Fields.TableText.NumEntries;
                        char[] chars = PrimitiveReader.BreakDownString(Section.Fields.TableText.Value);

                        uint j = 0;
                        if (((count * 2 + 5) + Reader.Position) >= Reader.Length)
                        {
                            PrimitiveReader.RSP(Reader);
                        }
                        PrimitiveReader.BitShort(Reader, count);
                        // The loop writes exactly count chars from the BreakDownString result, so
                        // that array must hold at least NumEntries chars.
                        for (int i = 0; i < count; i++)
                        {
                            PrimitiveReader.BitShort(Reader, chars[j]);
                            j++;
                        }
                        // The written count is stored back as the initial entry's length. Later
                        // writes in the other mode then read a length that matches this text.
                        Section.Fields.InitialEntry.TextStringLength = count;
                        // This break and the one in the other branch leave the whole switch, not
                        // just the if.
                        break;
                    }
                    else
                    {
                        // This mode writes from the initial entry's stored text instead of the
                        // table value. TextString must hold at least TextStringLength chars.
                        ushort count = Section.Fields.InitialEntry.TextStringLength;
                        char[] text = Section.Fields.InitialEntry.TextString;

                        uint j = 0;
                        if (((count * 2 + 5) + Reader.Position) >= Reader.Length)
                        {
                            PrimitiveReader.RSP(Reader);
                        }
                        PrimitiveReader.BitShort(Reader, count);
                        for (int i = 0; i < count; i++)
                        {
                            PrimitiveReader.BitShort(Reader, text[j]);
                            j++;
                        }
                        break;
                    }

                }
                break;

            case 2:
                PrimitiveReader.RawChar(Reader, Section.Fields.LineTypes.HandleSize);
                Log2.LogWriter3.Write(StringResources.GetString(922950833), Section.Fields.LineTypes.HandleSize.ToString());
                break;

            case 3:
                PrimitiveReader.RawLong(Reader, (long)Section.Fields.Layers.Count);
                Log2.LogWriter3.Write(StringResources.GetString(922950812), (int)Section.Fields.Layers.Count);
                break;

            case 4:
                PrimitiveReader.RawChar(Reader, Section.Fields.TextStyles.Handle);
                PrimitiveReader.RNM(Reader, Section.Fields.TextStyles.Signature, Section.Fields.TextStyles.Handle);
                Log2.LogWriter3.Write(StringResources.GetString(922950789));
                break;

            case 5:
                PrimitiveReader.RawLong(Reader, (long)((uint)Section.Fields.Views.Handle));
                Log2.LogWriter3.Write(StringResources.GetString(922950774), Section.Fields.Views.Handle);
                break;

            // All six markers share one payload, the X, Y and Z coordinates written as three
            // decimals.
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
                PrimitiveReader.RawDecimal(Reader, Section.Fields.Points.Coordinates.X);
                PrimitiveReader.RawDecimal(Reader, Section.Fields.Points.Coordinates.Y);
                PrimitiveReader.RawDecimal(Reader, Section.Fields.Points.Coordinates.Z);
                Log2.LogWriter3.WriteLine(StringResources.GetString(922950750), new object[] { Section.Fields.Points.Coordinates.X, Section.Fields.Points.Coordinates.Y, Section.Fields.Points.Coordinates.Z });
                break;

            case 40:
            case 41:
            case 42:
                PrimitiveReader.RawDecimal(Reader, Section.Fields.AppId.ApplicationId);
                Log2.LogWriter3.WriteLine(StringResources.GetString(922950713), Section.Fields.AppId.ApplicationId);
                break;

            case 70:
                PrimitiveReader.BitShort(Reader, Section.Fields.LinesinFile.Number);
                Log2.LogWriter3.WriteLine(StringResources.GetString(922950692), Section.Fields.LinesinFile.Number);
                break;

            case 71:
                PrimitiveReader.BitLong(Reader, Section.Fields.LinesCrawlBack.Entries);
                Log2.LogWriter3.WriteLine(StringResources.GetString(922950670), Section.Fields.LinesCrawlBack.Entries);
                break;

            default:
                // For an unknown marker, only the position moves back by one. No payload is
                // written, but the span is still measured from the saved location.
                Reader.Position--;
                break;
        }
        // For example, a difference of 13 gives 13 / 8 = 1 with a remainder, so 2 is returned. A
        // difference of 16 returns exactly 2.
        long num = PrimitiveReader.SaveLocation(Reader) - mem_numsaved;
        if ((num % 8L) == 0L)
        {
            return (int)(num / 8L);
        }
        return (int)((num / 8L) + 1L);
    }

    /// <summary>
    /// Always returns 0. A frame is created only when VerticalData has none, and ApplyDefaults runs
    /// in every case.
    /// </summary>
    public static int WriteObjectReference(WriteContext all, WriteContext reader, WriteContext stream, FontFile table)
    {
        uint index;
        RecordSet2 control = table.VerticalData;
        FormatVersion savedVersion = all.Version;
        uint val;
        if (control.FrameA == null)
        {
            // The table is flagged as generated before the new frame exists. The version is
            // dropped one step below the source version, and this lowered value is what
            // ApplyDefaults sees.
            table.Height |= OptionFlags.Generated;
            all.Version = (FormatVersion)((int)all.SourceVersion - 1);
            Log2.LogWriter3.Write(StringResources.GetString(922950649));
            control.FrameA = new Frame2();
            // Reserved is used as the count of live subtables, so the previous frame is the last
            // one, at index Reserved - 1.
            Frame2 previous = table.Reserved != 0U ? table.Subtables[(int)(table.Reserved) - 1] : null;
            if (previous != null)
            {
                val = (uint)previous.Ticks;
                Log2.LogWriter3.Write(StringResources.GetString(922950618), val);
                // The search starts from the last frame's ticks and scans every frame to find the
                // maximum, so the new frame is placed after all of them. For example, ticks 4, 9
                // and 7 give the new frame 10.
                for (index = 0; index < table.Reserved; index++)
                {
                    Frame2 current = table.Subtables[(int)(index)];
                    if (current.Ticks > ((long)val))
                    {
                        val = (uint)current.Ticks;
                    }
                }
                control.FrameA.Ticks = val + 1U;
                Log2.LogWriter3.Write(StringResources.GetString(922950590), val);
            }
            else
            {
                // With no existing subtables, the new frame gets this fixed starting tick.
                control.FrameA.Ticks = 1838L;
            }
        }
        Placeholder3.ApplyDefaults(all, reader, stream, control, table);
        // The saved version is restored only after ApplyDefaults. If ApplyDefaults throws, the
        // context keeps the lowered version.
        all.Version = savedVersion;
        return 0;
    }

}
