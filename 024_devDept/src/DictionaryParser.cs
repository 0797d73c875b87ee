/*
 * Base parser for dictionaries made of numeric operands followed by an operator. ParseDictionary
 * collects numbers as DictOperand values until an operator byte (0–21, where 12 takes a second
 * byte) arrives. It then passes the operator and the collected operands to the subclass's
 * ApplyOperator and starts a fresh operand list. The protected static helpers turn an operand list
 * into a string, box, array or integer. One operands list is shared by every call on an instance,
 * so an instance must not parse two dictionaries at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;


internal abstract class DictionaryParser<T0, T1>
{
    /// <summary>
    /// Operator code; subCode is set only for the two-byte escape form whose first byte is 12.
    /// </summary>
    protected struct DictOperator
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly byte code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly byte? subCode;

        public DictOperator(byte code)
        {
            this.code = code;
            subCode = null;
        }

        public DictOperator(byte code, byte subCode)
        {
            this.code = code;
            this.subCode = subCode;
        }

        public readonly byte GetCode()
        {
            return code;
        }

        public readonly byte? GetSubCode()
        {
            return subCode;
        }
    }

    /// <summary>
    /// A number read from the dictionary. intValue is set only for integer encodings, while
    /// decimalValue always holds the number, so a real operand reports no integer.
    /// </summary>
    protected struct DictOperand
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int? intValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly decimal decimalValue;

        public DictOperand(int value)
        {
            intValue = value;
            decimalValue = value;
        }

        public DictOperand(decimal value)
        {
            intValue = null;
            decimalValue = value;
        }

        public readonly int? GetIntValue()
        {
            return intValue;
        }

        public readonly decimal GetDecimalValue()
        {
            return decimalValue;
        }
    }

    public abstract T0 Parse(ByteReader2 reader, IReadOnlyList<string> strings);

    protected abstract void ApplyOperator(T1 target, List<DictionaryParser<T0, T1>.DictOperand> operands, DictionaryParser<T0, T1>.DictOperator op, IReadOnlyList<string> strings);

    /// <summary>
    /// Reused for every entry and cleared before each one; ApplyOperator receives this same list,
    /// so it must not keep a reference past the call.
    /// </summary>
    private readonly List<DictionaryParser<T0, T1>.DictOperand> operands = new List<DictionaryParser<T0, T1>.DictOperand>();

    protected T1 ParseDictionary(T1 target, ByteReader2 reader, IReadOnlyList<string> strings)
    {
        // Each pass of the outer loop reads one entry: any number of operands followed by exactly
        // one operator.
        while (reader.HasMore())
        {
            operands.Clear();
            int count = 0;
            while (true)
            {
                count++;
                // Counts tokens, operands and operator alike, so an entry holds at most 255
                // operands before its operator; a 257th token throws, which stops input that never
                // reaches an operator.
                if (count > 256)
                {
                    throw new InvalidOperationException(StringTable.GetString(873869377));
                }
                byte code = reader.ReadNextByte();
                if (code <= 21)
                {
                    // Code 12 is an escape: the following byte becomes the subcode, so bytes 12 7
                    // give operator (12, 7).
                    DictionaryParser<T0, T1>.DictOperator op = code == 12 ? new DictionaryParser<T0, T1>.DictOperator(code, reader.ReadNextByte()) : new DictionaryParser<T0, T1>.DictOperator(code);
                    ApplyOperator(target, operands, op, strings);
                    break;
                }
                if (code == 28)
                {
                    // Two big-endian bytes combined as a signed 16-bit value, giving -32768..32767.
                    int shortValue = (short)(reader.ReadNextByte() << 8 | reader.ReadNextByte());
                    operands.Add(new DictionaryParser<T0, T1>.DictOperand(shortValue));
                }
                else if (code == 29)
                {
                    // Four big-endian bytes form a 32-bit int: 00 01 86 A0 gives 100000, and a
                    // leading byte of 0x80 or more yields a negative value.
                    int longValue = reader.ReadNextByte() << 24 | reader.ReadNextByte() << 16 | reader.ReadNextByte() << 8 | reader.ReadNextByte();
                    operands.Add(new DictionaryParser<T0, T1>.DictOperand(longValue));
                }
                else if (code == 30)
                {
                    decimal realValue = DictionaryParser<T0, T1>.ReadRealNumber(reader);
                    operands.Add(new DictionaryParser<T0, T1>.DictOperand(realValue));
                }
                else if (code >= 32 && code <= 246)
                {
                    // One-byte integers: codes 32..246 map to -107..107, so 139 gives 0 and 246
                    // gives 107.
                    int smallValue = code - 139;
                    operands.Add(new DictionaryParser<T0, T1>.DictOperand(smallValue));
                }
                else if (code >= 247 && code <= 250)
                {
                    // Two-byte positives from 108 to 1131: 247 then 0 gives 108, and 250 then 255
                    // gives 3*256+255+108 = 1131.
                    int positiveValue = (code - 247) * 256 + reader.ReadNextByte() + 108;
                    operands.Add(new DictionaryParser<T0, T1>.DictOperand(positiveValue));
                }
                else if (code >= 251 && code <= 254)
                {
                    // Mirror of the positive form, covering -108 to -1131: 251 then 0 gives -108.
                    int negativeValue = -(code - 251) * 256 - reader.ReadNextByte() - 108;
                    operands.Add(new DictionaryParser<T0, T1>.DictOperand(negativeValue));
                }
                else
                {
                    // Codes 22–27, 31 and 255 have no meaning here and abort the parse.
                    throw new InvalidOperationException(string.Format(StringTable.GetString(873869451), code));
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Decodes a packed real two nibbles per byte, high nibble first, into text for decimal.Parse.
    /// Digits 0–9 append themselves, 10 a decimal point, 11 and 12 start an exponent, 14 a minus
    /// sign; 13 is skipped. 15 ends the number, but only after the same byte's other nibble is also
    /// handled. Bytes 0x2A 0x5F give "2.5", which is 2.5.
    /// </summary>
    private static decimal ReadRealNumber(ByteReader2 reader)
    {
        StringBuilder text = new StringBuilder();
        bool done = false;
        // Marks an exponent marker not yet followed by a digit; a '0' is appended at the end so
        // such text still parses, e.g. "1E" becomes "1E0".
        bool needsDigit = false;
        bool hasExponent = false;
        while (!done)
        {
            byte value = reader.ReadNextByte();
            int high = value / 16;
            int low = value % 16;
            for (int i = 0; i < 2; i++)
            {
                int nibble = ((i == 0) ? high : low);
                switch (nibble)
                {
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
                        text.Append(nibble);
                        needsDigit = false;
                        break;
                    case 10:
                        text.Append('.');
                        break;
                    case 11:
                        // Only the first exponent marker is kept; later 11 or 12 nibbles are
                        // ignored.
                        if (!hasExponent)
                        {
                            text.Append('E');
                            needsDigit = true;
                            hasExponent = true;
                        }
                        break;
                    case 12:
                        if (!hasExponent)
                        {
                            text.Append(StringTable.GetString(873869619));
                            needsDigit = true;
                            hasExponent = true;
                        }
                        break;
                    case 14:
                        text.Append('-');
                        break;
                    case 15:
                        done = true;
                        break;
                    default:
                        throw new InvalidOperationException(string.Format(StringTable.GetString(873869624), nibble));
                }
            }
        }
        if (needsDigit)
        {
            text.Append('0');
        }
        // A number made only of skipped nibbles and the end marker yields zero.
        if (text.Length == 0)
        {
            return decimal.Zero;
        }
        // Text without an exponent parses under the default style; exponent text needs
        // NumberStyles.Float.
        if (!hasExponent)
        {
            return decimal.Parse(text.ToString(), CultureInfo.InvariantCulture);
        }
        return decimal.Parse(text.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Treats the first operand as a string id. Ids 0–390 come from StandardStrings, and 391 and up
    /// index the supplied list, so 391 is strings[0]. An id outside both ranges gives formatted
    /// placeholder text rather than an exception. An empty list or a real-valued first operand
    /// throws.
    /// </summary>
    protected static string ResolveStringOperand(List<DictionaryParser<T0, T1>.DictOperand> operands, IReadOnlyList<string> strings)
    {
        if (operands.Count == 0)
        {
            throw new InvalidOperationException(StringTable.GetString(873869568));
        }
        DictionaryParser<T0, T1>.DictOperand operand = operands[0];
        int? intValue = operand.GetIntValue();
        if (!intValue.HasValue)
        {
            string format = StringTable.GetString(873869657);
            operand = operands[0];
            throw new InvalidOperationException(string.Format(format, operand.GetDecimalValue()));
        }
        operand = operands[0];
        intValue = operand.GetIntValue();
        int stringId = intValue.Value;
        if (stringId >= 0 && stringId <= 390)
        {
            return StandardStrings.uva(stringId);
        }
        int index = stringId - 391;
        if (index >= 0 && index < strings.Count)
        {
            return strings[index];
        }
        return string.Format(StringTable.GetString(873869703), stringId);
    }

    /// <summary>
    /// Needs exactly four operands; any other count yields a default RotatedRectangle instead of
    /// failing.
    /// </summary>
    protected static RotatedRectangle ReadBoundingBox(List<DictionaryParser<T0, T1>.DictOperand> operands)
    {
        if (operands.Count != 4)
        {
            return default(RotatedRectangle);
        }
        return new RotatedRectangle((double)operands[0].GetDecimalValue(), (double)operands[1].GetDecimalValue(), (double)operands[2].GetDecimalValue(), (double)operands[3].GetDecimalValue());
    }

    /// <summary>
    /// Copies every operand's decimal value in order; integer operands keep their exact value.
    /// </summary>
    protected static decimal[] ReadDecimalArray(List<DictionaryParser<T0, T1>.DictOperand> operands)
    {
        decimal[] array = new decimal[operands.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = operands[i].GetDecimalValue();
        }
        return array;
    }

    /// <summary>
    /// Returns defaultValue when there are no operands or the first one is real; extra operands are
    /// ignored.
    /// </summary>
    protected static int ReadIntOrDefault(List<DictionaryParser<T0, T1>.DictOperand> operands, int defaultValue)
    {
        if (operands.Count == 0)
        {
            return defaultValue;
        }
        DictionaryParser<T0, T1>.DictOperand operand = operands[0];
        if (operand.GetIntValue().HasValue)
        {
            return operand.GetIntValue().Value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Operands after the first are deltas from the previous result, so 10, 5, -3 gives 10, 15, 12.
    /// Each sum is truncated to int, so a fractional part is dropped at every step rather than
    /// accumulating.
    /// </summary>
    protected static int[] ReadDeltaIntArray(List<DictionaryParser<T0, T1>.DictOperand> operands)
    {
        int[] array = new int[operands.Count];
        if (operands.Count == 0)
        {
            return array;
        }
        array[0] = (int)operands[0].GetDecimalValue();
        for (int i = 1; i < operands.Count; i++)
        {
            int previous = array[i - 1];
            decimal delta = operands[i].GetDecimalValue();
            array[i] = (int)((decimal)previous + delta);
        }
        return array;
    }

    /// <summary>
    /// Same running sum as ReadDeltaIntArray but kept in decimal, so 0.5, 0.25 gives 0.5, 0.75 with
    /// no truncation.
    /// </summary>
    protected static decimal[] ReadDeltaDecimalArray(List<DictionaryParser<T0, T1>.DictOperand> operands)
    {
        decimal[] array = new decimal[operands.Count];
        if (operands.Count == 0)
        {
            return array;
        }
        array[0] = operands[0].GetDecimalValue();
        for (int i = 1; i < operands.Count; i++)
        {
            decimal previous = array[i - 1];
            decimal delta = operands[i].GetDecimalValue();
            array[i] = previous + delta;
        }
        return array;
    }
}
