/*
 * Parses a PDF date of the form D:YYYYMMDDHHmmSSOHH'mm' into a DateTimeOffset, and reports failure
 * by returning false instead of throwing. A position walks through the text field by field. After
 * each field the parse may stop, but only if the text ends exactly there, and the missing fields
 * then take their lowest values with a zero offset. HasRemaining and IsAtEnd guard every read
 * against the text length, and IsInRange checks each field's bounds inclusively.
 */
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal static class PdfDateParser {
    public static bool TryParsePdfDate(string text, out DateTimeOffset result) {
        PdfDateParser.ParseState state;
        state.Text = text;
        result = DateTimeOffset.MinValue;
        // Text shorter than four characters cannot hold a year, and this check also keeps the
        // indexing of the D: prefix below within bounds.
        if (state.Text == null || state.Text.Length < 4) {
            return false;
        }

        try {
            int pos = 0;
            if (state.Text[0] == 'D' && state.Text[1] == ':') {
                pos = 2;
            }

            if (!HasRemaining(pos, 4, ref state)) {
                return false;
            }

            int year;
            // The year has no range check. A year the DateTimeOffset constructor rejects, such as
            // 0000, throws and ends in the catch as false.
            if (!Int32.TryParse(state.Text.Substring(pos, 4), out year)) {
                return false;
            }

            pos += 4;
            if (!HasRemaining(pos, 2, ref state)) {
                if (!IsAtEnd(pos, ref state)) {
                    return false;
                }

                result = new DateTimeOffset(year, 1, 1, 0, 0, 0, TimeSpan.Zero);
                return true;
            }

            int month;
            if (!Int32.TryParse(state.Text.Substring(pos, 2), out month) || !IsInRange(month, 1, 12)) {
                return false;
            }

            pos += 2;
            if (!HasRemaining(pos, 2, ref state)) {
                if (!IsAtEnd(pos, ref state)) {
                    return false;
                }

                result = new DateTimeOffset(year, month, 1, 0, 0, 0, TimeSpan.Zero);
                return true;
            }

            int day;
            // The day only has to fall between 1 and 31. An impossible date such as 20230231
            // passes this check, the constructor then throws, and the catch returns false.
            if (!Int32.TryParse(state.Text.Substring(pos, 2), out day) || !IsInRange(day, 1, 31)) {
                return false;
            }

            pos += 2;
            if (!HasRemaining(pos, 2, ref state)) {
                if (!IsAtEnd(pos, ref state)) {
                    return false;
                }

                result = new DateTimeOffset(year, month, day, 0, 0, 0, TimeSpan.Zero);
                return true;
            }

            int hour;
            if (!Int32.TryParse(state.Text.Substring(pos, 2), out hour) || !IsInRange(hour, 0, 23)) {
                return false;
            }

            pos += 2;
            if (!HasRemaining(pos, 2, ref state)) {
                if (!IsAtEnd(pos, ref state)) {
                    return false;
                }

                result = new DateTimeOffset(year, month, day, hour, 0, 0, TimeSpan.Zero);
                return true;
            }

            int minute;
            if (!Int32.TryParse(state.Text.Substring(pos, 2), out minute) || !IsInRange(minute, 0, 59)) {
                return false;
            }

            pos += 2;
            if (!HasRemaining(pos, 2, ref state)) {
                if (!IsAtEnd(pos, ref state)) {
                    return false;
                }

                result = new DateTimeOffset(year, month, day, hour, minute, 0, TimeSpan.Zero);
                return true;
            }

            int second;
            if (!Int32.TryParse(state.Text.Substring(pos, 2), out second) || !IsInRange(second, 0, 59)) {
                return false;
            }

            pos += 2;
            if (!HasRemaining(pos, 1, ref state)) {
                if (!IsAtEnd(pos, ref state)) {
                    return false;
                }

                result = new DateTimeOffset(year, month, day, hour, minute, second, TimeSpan.Zero);
                return true;
            }

            char zone = state.Text[pos++];
            if (zone != '-' && zone != '+' && zone != 'Z') {
                return false;
            }

            // Z gives a sign of 0, which zeroes any offset that follows. A zone marker with
            // nothing after it gives a zero offset.
            int sign = zone == '-' ? -1 : zone == '+' ? 1 : 0;
            if (IsAtEnd(pos, ref state)) {
                result = new DateTimeOffset(year, month, day, hour, minute, second, TimeSpan.Zero);
                return true;
            }

            int offsetHours;
            // Each offset part is two digits followed by an apostrophe. For
            // D:19981223195210-08'00', the zone is at position 16, the apostrophes are at 19 and
            // 22, and position 23 equals the length, giving 1998-12-23 19:52:10 with offset
            // -08:00.
            if (!HasRemaining(pos, 3, ref state) || !Int32.TryParse(state.Text.Substring(pos, 2), out offsetHours) || state.Text[pos + 2] != '\'' ||
                !IsInRange(offsetHours, 0, 23)) {
                return false;
            }

            pos += 3;
            if (IsAtEnd(pos, ref state)) {
                // Hours up to 23 pass the range check, but the constructor rejects offsets beyond
                // 14 hours, so such dates return false through the catch.
                result = new DateTimeOffset(year, month, day, hour, minute, second, TimeSpan.FromHours(offsetHours * sign));
                return true;
            }

            int offsetMinutes;
            if (!HasRemaining(pos, 3, ref state) || !Int32.TryParse(state.Text.Substring(pos, 2), out offsetMinutes) || state.Text[pos + 2] != '\'' ||
                !IsInRange(offsetMinutes, 0, 59)) {
                return false;
            }

            pos += 3;
            if (IsAtEnd(pos, ref state)) {
                result = new DateTimeOffset(year, month, day, hour, minute, second, new TimeSpan(offsetHours * sign, offsetMinutes * sign, 0));
                return true;
            }

            return false;
        } catch {
            return false;
        }
    }

    private static bool HasRemaining(int position, int count, ref PdfDateParser.ParseState state) {
        return position + count <= state.Text.Length;
    }

    private static bool IsAtEnd(int position, ref PdfDateParser.ParseState state) {
        return position == state.Text.Length;
    }

    /// <summary>
    /// Both ends are inclusive: IsInRange(12, 1, 12) is true and IsInRange(13, 1, 12) is false.
    /// </summary>
    internal static bool IsInRange(int value, int min, int max) {
        return value >= min && !(value > max);
    }

    [StructLayout(LayoutKind.Auto)]
    private struct ParseState {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string Text;
    }
}
