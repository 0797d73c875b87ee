/*
 * Decodes a byte stream of numeric operands and one- or two-byte operators, passing each operator,
 * with the operands read before it, to a subclass. InterpretCharString loops until the source is
 * empty. For each group it clears the shared operand list and reads operands in their several
 * encodings. On an operator byte it calls ExecuteOperator with the caller's state and the string
 * table, then starts the next group. Subclasses build their result in BuildResult and use the
 * static helpers to turn an operand list into strings, rectangles, numbers and delta-decoded
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

internal abstract class ApplyBase<T0, T1>
{
	/// <summary>
	/// One operator. Code 12 carries a second byte as its argument; every other code leaves the
	/// argument null.
	/// </summary>
	protected struct CharStringOperator
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly byte code;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly byte? argument;

		public CharStringOperator(byte code)
		{
			this.code = code;
			argument = null;
		}

		public CharStringOperator(byte code, byte argument)
		{
			this.code = code;
			this.argument = argument;
		}

		public byte GetCode()
		{
			return code;
		}

		public byte? GetArgument()
		{
			return argument;
		}
	}

	/// <summary>
	/// One operand. The int constructor fills both fields and the decimal one leaves the int null,
	/// so GetIntValue tells a real such as 2.0 apart from the integer 2, while GetNumericValue
	/// works for both.
	/// </summary>
	protected struct CharStringOperand
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int? intValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly decimal numericValue;

		public CharStringOperand(int value)
		{
			intValue = value;
			numericValue = value;
		}

		public CharStringOperand(decimal value)
		{
			intValue = null;
			numericValue = value;
		}

		public int? GetIntValue()
		{
			return intValue;
		}

		public decimal GetNumericValue()
		{
			return numericValue;
		}
	}

	/// <summary>
	/// This list is reused by every call on this instance and cleared before each operator group.
	/// ExecuteOperator therefore sees only the operands read since the last operator, and must take
	/// what it needs before it returns.
	/// </summary>
	private readonly List<CharStringOperand> operands = new List<CharStringOperand>();

	public abstract T0 BuildResult(ITokenSource source, IReadOnlyList<string> strings);

	protected abstract void ExecuteOperator(T1 state, List<CharStringOperand> operands, CharStringOperator op, IReadOnlyList<string> strings);

	protected T1 InterpretCharString(T1 state, ITokenSource source, IReadOnlyList<string> strings)
	{
		while (source.HasMoreBytes())
		{
			operands.Clear();
			int count = 0;
			while (true)
			{
				count++;
				// A group may have at most 256 lead bytes, and the data is rejected if no operator
				// appears among them. This caps a group at 255 operands.
				if (count > 256)
				{
					throw new InvalidOperationException(ResourceStrings.GetString(984679624));
				}
				byte b = source.ReadRawByte();
				// Bytes 0 to 21 are operators; 12 is an escape whose next byte completes the
				// operator.
				if (b <= 21)
				{
					CharStringOperator op = ((b == 12) ? new CharStringOperator(b, source.ReadRawByte()) : new CharStringOperator(b));
					ExecuteOperator(state, operands, op, strings);
					break;
				}
				if (b == 28)
				{
					// Two bytes, big-endian, cast through short so the sign is kept: 0xFF 0xFE
					// gives -2.
					int value = (short)((source.ReadRawByte() << 8) | source.ReadRawByte());
					operands.Add(new CharStringOperand(value));
				}
				else if (b == 29)
				{
					// Four bytes, big-endian, forming a signed 32-bit value.
					int value = (source.ReadRawByte() << 24) | (source.ReadRawByte() << 16) | (source.ReadRawByte() << 8) | source.ReadRawByte();
					operands.Add(new CharStringOperand(value));
				}
				else if (b == 30)
				{
					decimal value = ReadRealNumber(source);
					operands.Add(new CharStringOperand(value));
				}
				else if (b >= 32 && b <= 246)
				{
					// One-byte range: 32 gives -107, 139 gives 0 and 246 gives 107.
					int value = b - 139;
					operands.Add(new CharStringOperand(value));
				}
				else if (b >= 247 && b <= 250)
				{
					// Two-byte positive range: 247 followed by 0 gives 108, and 250 followed by
					// 255 gives 3*256+255+108 = 1131.
					int value = (b - 247) * 256 + source.ReadRawByte() + 108;
					operands.Add(new CharStringOperand(value));
				}
				else if (b >= 251 && b <= 254)
				{
					// Mirror of the positive range: 251 followed by 0 gives -108, and 254 followed
					// by 255 gives -1131.
					int value = -(b - 251) * 256 - source.ReadRawByte() - 108;
					operands.Add(new CharStringOperand(value));
				}
				else
				{
					// The remaining lead bytes (22 to 27, 31 and 255) have no meaning here.
					throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984679558), b));
				}
			}
		}
		return state;
	}

	/// <summary>
	/// Reads packed nibbles, two per byte with the high one first, into a decimal string and parses
	/// it. For example, bytes 0xE2 0xA2 0x5F give '-', 2, '.', 2, 5 and the end mark, so the result
	/// is -2.25. A nibble of 15 stops the outer loop only after both nibbles of that byte are
	/// handled.
	/// </summary>
	private static decimal ReadRealNumber(ITokenSource source)
	{
		StringBuilder stringBuilder = new StringBuilder();
		bool hasExponent = false;
		bool exponentPending = false;
		bool done = false;
		while (!done)
		{
			byte b = source.ReadRawByte();
			int high = b / 16;
			int low = b % 16;
			for (int i = 0; i < 2; i++)
			{
				int nibble = (i == 0) ? high : low;
				switch (nibble)
				{
				// Nibble 13 adds nothing to the text.
				case 13:
					break;
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
					stringBuilder.Append(nibble);
					exponentPending = false;
					break;
				case 10:
					stringBuilder.Append('.');
					break;
				// Only the first exponent marker counts; any later 11 or 12 nibble is ignored.
				case 11:
					if (!hasExponent)
					{
						stringBuilder.Append('E');
						exponentPending = true;
						hasExponent = true;
					}
					break;
				case 12:
					if (!hasExponent)
					{
						stringBuilder.Append(ResourceStrings.GetString(984679806));
						exponentPending = true;
						hasExponent = true;
					}
					break;
				case 14:
					stringBuilder.Append('-');
					break;
				case 15:
					done = true;
					break;
				default:
					throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984679793), nibble));
				}
			}
		}
		// A marker with no digits after it would not parse, so a 0 is appended: '1E' becomes
		// '1E0'.
		if (exponentPending)
		{
			stringBuilder.Append('0');
		}
		// A number made only of the end mark and skipped nibbles reads as zero.
		if (stringBuilder.Length == 0)
		{
			return decimal.Zero;
		}
		// Without an exponent the default decimal style is enough; with one, NumberStyles.Float
		// lets the parser accept it.
		if (!hasExponent)
		{
			return decimal.Parse(stringBuilder.ToString(), CultureInfo.InvariantCulture);
		}
		return decimal.Parse(stringBuilder.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Maps the first operand to a string. Ids 0 to 390 come from StandardStrings, and 391 and
	/// above index the supplied list, so 391 is strings[0]. Ids past the list, or below zero, yield
	/// a formatted placeholder rather than an error. An empty list, or a real first operand,
	/// throws.
	/// </summary>
	protected static string ResolveStringId(List<CharStringOperand> list, IReadOnlyList<string> strings)
	{
		if (list.Count == 0)
		{
			throw new InvalidOperationException(ResourceStrings.GetString(984679689));
		}
		if (!list[0].GetIntValue().HasValue)
		{
			throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984679888), list[0].GetNumericValue()));
		}
		int value = list[0].GetIntValue().Value;
		if (value >= 0 && value <= 390)
		{
			return StandardStrings.Get(value);
		}
		int index = value - 391;
		if (index >= 0 && index < strings.Count)
		{
			return strings[index];
		}
		return string.Format(ResourceStrings.GetString(984679818), value);
	}

	protected static PdfRectangle ReadBoundingBox(List<CharStringOperand> list)
	{
		// Anything other than exactly four operands yields the default rectangle instead of
		// failing.
		if (list.Count != 4)
		{
			return default(PdfRectangle);
		}
		return new PdfRectangle((double)list[0].GetNumericValue(), (double)list[1].GetNumericValue(), (double)list[2].GetNumericValue(), (double)list[3].GetNumericValue());
	}

	protected static decimal[] ReadDecimals(List<CharStringOperand> list)
	{
		decimal[] array = new decimal[list.Count];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = list[i].GetNumericValue();
		}
		return array;
	}

	/// <summary>
	/// Returns the default both for an empty list and for a first operand that is a real.
	/// </summary>
	protected static int ReadFirstIntOr(List<CharStringOperand> list, int defaultValue)
	{
		if (list.Count == 0)
		{
			return defaultValue;
		}
		if (list[0].GetIntValue().HasValue)
		{
			return list[0].GetIntValue().Value;
		}
		return defaultValue;
	}

	/// <summary>
	/// Delta-decodes: each operand is added to the previous result, so 10, 5, -3 gives 10, 15, 12.
	/// Each step converts to int, truncating toward zero, and a sum outside the int range throws
	/// OverflowException.
	/// </summary>
	protected static int[] ReadCumulativeInts(List<CharStringOperand> list)
	{
		int[] array = new int[list.Count];
		if (list.Count == 0)
		{
			return array;
		}
		array[0] = (int)list[0].GetNumericValue();
		for (int i = 1; i < list.Count; i++)
		{
			int previous = array[i - 1];
			decimal delta = list[i].GetNumericValue();
			array[i] = (int)((decimal)previous + delta);
		}
		return array;
	}

	/// <summary>
	/// Same delta decoding without truncation: 1.5, 0.25 gives 1.5, 1.75.
	/// </summary>
	protected static decimal[] ReadCumulativeDecimals(List<CharStringOperand> list)
	{
		decimal[] array = new decimal[list.Count];
		if (list.Count == 0)
		{
			return array;
		}
		array[0] = list[0].GetNumericValue();
		for (int i = 1; i < list.Count; i++)
		{
			decimal previous = array[i - 1];
			decimal delta = list[i].GetNumericValue();
			array[i] = previous + delta;
		}
		return array;
	}
}
