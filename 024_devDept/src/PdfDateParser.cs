/*
 * Parses the PDF date form D:YYYYMMDDHHmmSSOHH'mm' into a DateTimeOffset, returning false rather
 * than throwing. The D: prefix is optional and every field after the year may be left off, but
 * only by ending the string exactly at a field boundary; any leftover or malformed character
 * fails. Each field is read as a fixed-width substring and range-checked before the next.
 */
using System;

internal static class PdfDateParser
{
	public static bool TryParsePdfDate(string text, out DateTimeOffset result)
	{
		result = DateTimeOffset.MinValue;
		// The length check also makes the text[1] read below safe.
		if (text == null || text.Length < 4)
		{
			return false;
		}

		bool HasRoom(int start, int count) => start + count <= text.Length;
		bool IsAtEnd(int start) => start == text.Length;

		try
		{
			int position = 0;
			if (text[0] == 'D' && text[1] == ':')
			{
				position = 2;
			}
			if (!HasRoom(position, 4))
			{
				return false;
			}
			if (!int.TryParse(text.Substring(position, 4), out int year))
			{
				return false;
			}
			position += 4;
			if (!HasRoom(position, 2))
			{
				if (!IsAtEnd(position))
				{
					return false;
				}
				result = new DateTimeOffset(year, 1, 1, 0, 0, 0, TimeSpan.Zero);
				return true;
			}
			if (!int.TryParse(text.Substring(position, 2), out int month) || !IsInRange(month, 1, 12))
			{
				return false;
			}
			position += 2;
			if (!HasRoom(position, 2))
			{
				if (!IsAtEnd(position))
				{
					return false;
				}
				result = new DateTimeOffset(year, month, 1, 0, 0, 0, TimeSpan.Zero);
				return true;
			}
			// Day is only checked against 1–31; an impossible day for the month makes the
			// DateTimeOffset constructor throw, which the catch turns into false.
			if (!int.TryParse(text.Substring(position, 2), out int day) || !IsInRange(day, 1, 31))
			{
				return false;
			}
			position += 2;
			if (!HasRoom(position, 2))
			{
				if (!IsAtEnd(position))
				{
					return false;
				}
				result = new DateTimeOffset(year, month, day, 0, 0, 0, TimeSpan.Zero);
				return true;
			}
			if (!int.TryParse(text.Substring(position, 2), out int hour) || !IsInRange(hour, 0, 23))
			{
				return false;
			}
			position += 2;
			if (!HasRoom(position, 2))
			{
				if (!IsAtEnd(position))
				{
					return false;
				}
				result = new DateTimeOffset(year, month, day, hour, 0, 0, TimeSpan.Zero);
				return true;
			}
			if (!int.TryParse(text.Substring(position, 2), out int minute) || !IsInRange(minute, 0, 59))
			{
				return false;
			}
			position += 2;
			if (!HasRoom(position, 2))
			{
				if (!IsAtEnd(position))
				{
					return false;
				}
				result = new DateTimeOffset(year, month, day, hour, minute, 0, TimeSpan.Zero);
				return true;
			}
			if (!int.TryParse(text.Substring(position, 2), out int second) || !IsInRange(second, 0, 59))
			{
				return false;
			}
			position += 2;
			// After the seconds a single character is enough to start the offset, unlike the
			// two-digit fields.
			if (!HasRoom(position, 1))
			{
				if (!IsAtEnd(position))
				{
					return false;
				}
				result = new DateTimeOffset(year, month, day, hour, minute, second, TimeSpan.Zero);
				return true;
			}
			char sign = text[position++];
			if (sign != '-' && sign != '+' && sign != 'Z')
			{
				return false;
			}
			// Z gives direction 0, so any hours and minutes after it produce a zero offset.
			int direction = sign == '-' ? -1 : sign == '+' ? 1 : 0;
			if (IsAtEnd(position))
			{
				result = new DateTimeOffset(year, month, day, hour, minute, second, TimeSpan.Zero);
				return true;
			}
			// Offset parts are two digits followed by an apostrophe. Example: +05'30' gives 5 h 30
			// min and -08' gives −8 h; both components carry the sign.
			if (!HasRoom(position, 3) || !int.TryParse(text.Substring(position, 2), out int offsetHours) || text[position + 2] != '\'' || !IsInRange(offsetHours, 0, 23))
			{
				return false;
			}
			position += 3;
			if (IsAtEnd(position))
			{
				result = new DateTimeOffset(year, month, day, hour, minute, second, TimeSpan.FromHours((double)(offsetHours * direction)));
				return true;
			}
			if (!HasRoom(position, 3) || !int.TryParse(text.Substring(position, 2), out int offsetMinutes) || text[position + 2] != '\'' || !IsInRange(offsetMinutes, 0, 59))
			{
				return false;
			}
			position += 3;
			if (IsAtEnd(position))
			{
				result = new DateTimeOffset(year, month, day, hour, minute, second, new TimeSpan(offsetHours * direction, offsetMinutes * direction, 0));
				return true;
			}
			// Text remaining after the minutes' apostrophe is rejected.
			return false;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Inclusive on both ends.
	/// </summary>
	internal static bool IsInRange(int value, int min, int max)
	{
		return value >= min && value <= max;
	}
}
