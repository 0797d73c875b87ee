/*
 * Reads typed values from a token list that indexes the byte buffer context.Data, using
 * topLevelIndex.Count as a shared cursor into Items. Each reader looks at the token under the
 * cursor and checks its kind. If the kind fits, it converts the token and moves the cursor on; if
 * not, it hands the token to SkipToken and returns a default such as null, 0 or NaN. Most field
 * readers act only when field equals key, so a caller can offer one name to many of them in turn.
 * Container readers step past the array or object token and then call ReadInt64 or ReadDouble once
 * per element, so calls must follow token order.
 */
using System;
using System.Linq;

internal sealed partial class ArgumentDecoder
{
	/// <summary>
	/// Whatever kind the token under the cursor has, it is passed to SkipToken and null is
	/// returned; item, name and depth are not read.
	/// </summary>
	private static object SkipValue(WriteContext context, ItemBatch topLevelIndex, object item, string name, uint depth)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind != TokenKind.Array)
        {
            SkipToken(context, topLevelIndex, token.Kind, 0U);
            TraceIndex(topLevelIndex);
            return null;
        }
        SkipToken(context, topLevelIndex, token.Kind, 0U);
        TraceIndex(topLevelIndex);
        return null;
    }

    /// <summary>
    /// Reads the array under the cursor as gapType elements ("uint", "ulong", "double" or "string")
    /// and returns them boxed in an object[]; the typed arrays are only working copies. An unknown
    /// gapType returns null before the cursor moves, and a non-array token is skipped. For example,
    /// an array token with ChildCount 3 and gapType "double" yields an object[3] of three boxed
    /// doubles.
    /// </summary>
    private static object ReadArrayValues(WriteContext context, ItemBatch topLevelIndex, string name, string gapType, uint depth)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        int count = token.ChildCount;
        int dwordCount;
        uint[] uintValues = null;
        long[] longValues = null;
        double[] doubleValues = null;
        string[] stringValues = null;
        object arrContainer;
        if (token.Kind != TokenKind.Array)
        {
            SkipToken(context, topLevelIndex, token.Kind, 0U);
            TraceIndex(topLevelIndex);
            return null;
        }
        if (TextUtilities.MatchesExactly(gapType, "uint"))
        {
            dwordCount = count;
            uintValues = ((count != 0) ? new uint[dwordCount] : null);
            arrContainer = ((count != 0) ? new object[dwordCount] : null);
        }
        else if (TextUtilities.MatchesExactly(gapType, "ulong"))
        {
            dwordCount = count;
            longValues = ((count != 0) ? new long[dwordCount] : null);
            arrContainer = ((count != 0) ? new object[dwordCount] : null);
        }
        else if (TextUtilities.MatchesExactly(gapType, "double"))
        {
            dwordCount = count;
            doubleValues = ((count != 0) ? new double[dwordCount] : null);
            arrContainer = ((count != 0) ? new object[dwordCount] : null);
        }
        else
        {
            if (!TextUtilities.MatchesExactly(gapType, "string"))
                return null;
            dwordCount = count;
            stringValues = ((count != 0) ? new string[dwordCount] : null);
            arrContainer = ((count != 0) ? new object[dwordCount] : null);
        }
        // An empty array leaves every buffer null, so after this log line the cursor still steps
        // past the array token, the loop does not run and null is returned.
        if (count == 0)
            Log2.LogWriter3.Write("        Loading {0} = {1} [{2}]", (object)name, (object)count, (object)gapType);
        // Moves from the array token to its first element; ReadInt64 and ReadDouble each advance
        // one more per element.
        topLevelIndex.Count++;
        for (int i = 0; i < count; i++)
        {
            TraceIndex(topLevelIndex);
            token = topLevelIndex.Items[(int)topLevelIndex.Count];
            // If an element is not of the expected kind, that element is skipped and reading stops. Any
            // later elements stay unread.
            if (token.Kind != (TextUtilities.MatchesExactly(gapType, "string") ? TokenKind.String : TokenKind.Primitive))
            {
                SkipToken(context, topLevelIndex, token.Kind, 0U);
                return arrContainer;
            }
            if (TextUtilities.MatchesExactly(gapType, "string"))
            {
                stringValues[i] = ReadName(context, topLevelIndex);
                ((object[])arrContainer)[i] = stringValues[i];
                TraceIndex(topLevelIndex);
                Log2.LogWriter3.Write("        Loading gs.{0}[{1}] = {2} [{3}]", new object[4]
                {
          name,
          i,
          stringValues[i],
          gapType
                });
                continue;
            }
            if (TextUtilities.MatchesExactly(gapType, "double"))
            {
                doubleValues[i] = ReadDouble(context, topLevelIndex);
                ((object[])arrContainer)[i] = doubleValues[i];
                Log2.LogWriter3.Write("        Loading gs.{0}[{1}] = {2} [{3}]", new object[4]
                {
          name,
          i,
          doubleValues[i],
          gapType
                });
                continue;
            }
            if (TextUtilities.MatchesExactly(gapType, "ulong"))
            {
                longValues[i] = ReadInt64(context, topLevelIndex);
                ((object[])arrContainer)[i] = longValues[i];
                Log2.LogWriter3.Write("        Loading gs.{0}[{1}] = {2} [{3}]", new object[4]
                {
          name,
          i,
          longValues[i],
          gapType
                });
                continue;
            }
            if (TextUtilities.MatchesExactly(gapType, "uint"))
            {
                // In an unchecked context this cast keeps the low 32 bits of the parsed long, so
                // -1 becomes 4294967295.
                uintValues[i] = (uint)ReadInt64(context, topLevelIndex);
                ((object[])arrContainer)[i] = uintValues[i];
                Log2.LogWriter3.Write("        Loading gs.{0}[{1}] = {2} [{3}]", new object[4]
                {
          name,
          i,
          uintValues[i],
          gapType
                });
            }
        }
        return arrContainer;
    }

    /// <summary>
    /// Parses the Primitive token under the cursor as a long from its start offset in context.Data
    /// and moves the cursor one token on. Any other kind goes to SkipToken and yields 0, so a 0
    /// result does not show whether a number was there.
    /// </summary>
    private static long ReadInt64(WriteContext context, ItemBatch topLevelIndex)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind != TokenKind.Primitive)
        {
            SkipToken(context, topLevelIndex, token.Kind, 0U);
            TraceNumber(topLevelIndex);
            return 0L;
        }
        TraceNumber(topLevelIndex);
        topLevelIndex.Count++;
        return Convert.ToInt64(TextUtilities.ExtractNumber(context.Data, token.Start, 13));
    }

    /// <summary>
    /// Same pattern as ReadInt64 for decimal values, except that a non-Primitive token yields
    /// double.NaN rather than 0.
    /// </summary>
    private static double ReadDouble(WriteContext context, ItemBatch topLevelIndex)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind != TokenKind.Primitive)
        {
            SkipToken(context, topLevelIndex, token.Kind, 0U);
            TraceNumber(topLevelIndex, CodeTables.NaNSingle);
            return double.NaN;
        }
        TraceNumber(topLevelIndex, CodeTables.NaNSingle);
        topLevelIndex.Count++;
        return Convert.ToDouble(TextUtilities.ExtractDecimal(context.Data, token.Start));
    }

    /// <summary>
    /// Writes a zero byte at the token's end into the shared data buffer, which alters context.Data
    /// in place. The token's bytes are then decoded and cut at the first null character.
    /// </summary>
    private static char[] ReadAsciiChars(WriteContext context, ItemBatch topLevelIndex)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind != TokenKind.String)
        {
            SkipToken(context, topLevelIndex, token.Kind, 0U);
            // A non-String token gives null, so callers must check the kind before encoding the
            // result.
            return null;
        }
        topLevelIndex.Count++;
        TraceIndex(topLevelIndex);
        // token.End must be a valid index into context.Data. The decode then takes End - Start
        // bytes, so Start 4 and End 9 give five chars before the cut at a null.
        context.Data[token.End] = 0;
        return PrimitiveReader.TruncateAtNull(System.Text.Encoding.ASCII.GetString(context.Data, token.Start, token.End - token.Start).ToCharArray());
    }

    /// <summary>
    /// Copies a String token's bytes into buffer and resizes it to exactly the token length, so new
    /// string(buffer) holds just that text. buffer must be non-null with at least one element,
    /// because index 0 is cleared first. That '\0' is all that changes when the token is not a
    /// String or is 80 bytes or longer, since buffer then keeps its old length and other contents.
    /// Example: Start 10 and End 13 give len 3 and a three-char buffer.
    /// </summary>
    private static void ReadCharBuffer(ref char[] buffer, WriteContext context, ItemBatch topLevelIndex)
    {
        SizedRecord token = new SizedRecord();
        TraceEntry(topLevelIndex);
        token = topLevelIndex.Items[(int)topLevelIndex.Count];
        int len = token.End - token.Start;
        buffer[0] = Convert.ToChar(0);
        if (token.Kind != TokenKind.String)
        {
            SkipToken(context, topLevelIndex, token.Kind, 0U);
            TraceEntry(topLevelIndex);
        }
        else if (len >= 80)
        {
            topLevelIndex.Count++;
            TraceEntry(topLevelIndex);
        }
        else
        {
            // For a zero-length string, this advances the cursor and returns without copying.
            if (len <= 0)
            {
                topLevelIndex.Count++;
                return;
            }
            // Array.Resize both grows and shrinks, so buffer ends up exactly len chars whatever
            // size it had before.
            Array.Resize<char>(ref buffer, len);
            TextUtilities.CopyCharsFromBytes(ref buffer, 0, context.Data, token.Start, len);
            topLevelIndex.Count++;
            TraceEntry(topLevelIndex);
        }
    }

    /// <summary>
    /// The ReadCharField and ReadUIntField overloads pick a WriteScalarField overload by the ref
    /// type and pass the tag that overload tests for; index is not passed on.
    /// </summary>
    private static void ReadCharField(string field, WriteContext context, ItemBatch topLevelIndex, ref char value, string key, int index)
    {
        WriteScalarField(field, context, topLevelIndex, ref value, key, "char");
    }

    private static void ReadCharField(string field, WriteContext context, ItemBatch topLevelIndex, ref ushort value, string key, int index)
    {
        WriteScalarField(field, context, topLevelIndex, ref value, key, "ushort");
    }

    private static void ReadUIntField(string field, WriteContext context, ItemBatch topLevelIndex, ref uint value, string key, int index)
    {
        WriteScalarField(field, context, topLevelIndex, ref value, key, "uint");
    }

    private static void ReadUIntField(string field, WriteContext context, ItemBatch topLevelIndex, ref ushort value, string key, int index)
    {
        WriteScalarField(field, context, topLevelIndex, ref value, key, "ushort");
    }

    private static void ReadUIntField(string field, WriteContext context, ItemBatch topLevelIndex, ref char value, string key, int index)
    {
        WriteScalarField(field, context, topLevelIndex, ref value, key, "char");
    }

    /// <summary>
    /// The int overload of WriteScalarField reads only on the "uint" tag and clamps values above
    /// int.MaxValue.
    /// </summary>
    private static void ReadUIntField(string field, WriteContext context, ItemBatch topLevelIndex, ref int value, string key, int index)
    {
        WriteScalarField(field, context, topLevelIndex, ref value, key, "uint");
    }

    /// <summary>
    /// Copies at most maxLength chars of the read string into the front of the existing ptmChars,
    /// which must already be long enough. A null or empty string leaves ptmChars untouched.
    /// Example: maxLength 4 with "abcdef" copies "abcd".
    /// </summary>
    private static void ReadStringToChars(string field, WriteContext context, ItemBatch topLevelIndex, ref char[] ptmChars, string key, int maxLength, int index)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        string str = ReadName(context, topLevelIndex);
        if (string.IsNullOrEmpty(str))
            return;
        int length = TextUtilities.GetLength(str);
        TextUtilities.CopyCharRange(ref ptmChars, 0, str.ToCharArray(), 0, Math.Min(maxLength, length));
        Log2.LogWriter3.Write("        Loading ptmchars = {0} []", (object)new string(ptmChars));
    }

    /// <summary>
    /// Decodes the bytes from ReadBytes as ASCII and takes as many as size holds after the call;
    /// size starts at 0 and is passed by ref so ReadBytes can set it.
    /// </summary>
    public static void ReadStringField(string field, WriteContext context, ItemBatch topLevelIndex, ref string value, string key, int maxlen, int index)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        ulong size = 0;
        value = System.Text.Encoding.ASCII.GetString(ReadBytes(context, topLevelIndex, value, ref size), 0, (int)size);
        TraceValue(topLevelIndex);
    }

    /// <summary>
    /// record must be the array token under the cursor, because the cursor is stepped past it and
    /// its elements are then read in turn. values is replaced by a new array of record.ChildCount
    /// zeros, and elements are parsed only when type is "uint".
    /// </summary>
    public static void ReadUIntArray(string field, WriteContext context, SizedRecord record, ItemBatch topLevelIndex, ref uint[] values, string key, string type, int maxlen, int index)
    {
        if (!TextUtilities.MatchesExactly(field, key) || record.Kind != TokenKind.Array)
            return;
        values = new uint[record.ChildCount];
        ++topLevelIndex.Count;
        TraceValue(topLevelIndex);
        for (int index1 = 0; index1 < record.ChildCount; ++index1)
        {
            if (type == "uint")
                values[index1] = (uint)ReadInt64(context, topLevelIndex);
            TraceValue(topLevelIndex);
            Log2.LogWriter3.Write(key + "[" + type + "]     {0} = {1}   [{2}]", (object)index1, (object)values[index1], (object)index);
        }
    }

    /// <summary>
    /// record should describe the token under the cursor. A String is read through ReadName; any
    /// other kind sets value to null and goes to SkipToken.
    /// </summary>
    private static void ReadStringValue(string field, WriteContext context, SizedRecord record, ItemBatch topLevelIndex, ref string value, string key, int index)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        if (record.Kind == TokenKind.String)
            value = ReadName(context, topLevelIndex);
        else
        {
            value = null;
            SkipToken(context, topLevelIndex, record.Kind, 0U);
        }
        TraceValue(topLevelIndex);
    }

    /// <summary>
    /// These overloads forward to ReadNumberField with a type tag, and index is dropped.
    /// ReadULongValue differs from ReadULongField only in the tag it passes.
    /// </summary>
    private static void ReadIntField(WriteContext context, SizedRecord record, ItemBatch topLevelIndex, string field, ref int value, string key, int index)
    {
        ReadNumberField(context, record, topLevelIndex, field, ref value, key, "uint");
    }

    private static void ReadIntField(WriteContext context, SizedRecord record, ItemBatch topLevelIndex, string field, ref uint value, string key, int index)
    {
        ReadNumberField(context, record, topLevelIndex, field, ref value, key, "uint");
    }

    private static void ReadULongField(WriteContext context, SizedRecord record, ItemBatch topLevelIndex, string field, ref ulong value, string key, int index)
    {
        ReadNumberField(context, record, topLevelIndex, field, ref value, key, "ulong");
    }

    private static void ReadULongValue(WriteContext context, SizedRecord record, ItemBatch topLevelIndex, string field, ref ulong value, string key, int index)
    {
        ReadNumberField(context, record, topLevelIndex, field, ref value, key, "uint");
    }

    /// <summary>
    /// A String token is decoded by ReadAsciiChars, which also writes a zero byte into context.Data
    /// at the token's end, and the result is then UTF-8 encoded. Because ASCII decoding gives chars
    /// below 128, the result has one byte per char up to the first null. Other kinds set bytes to
    /// null and go to SkipToken.
    /// </summary>
    public static void ReadByteArray(WriteContext context, SizedRecord record, ItemBatch topLevelIndex, string field, ref byte[] bytes, string key, int index)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        if (record.Kind == TokenKind.String)
            bytes = System.Text.Encoding.UTF8.GetBytes(ReadAsciiChars(context, topLevelIndex));
        else
        {
            bytes = null;
            SkipToken(context, topLevelIndex, record.Kind, 0U);
        }
        TraceValue(topLevelIndex);
    }

    /// <summary>
    /// Copies size bytes from ReadBytes over the start of value's chars through CopyCharsFromBytes,
    /// then rebuilds value. value must be non-null, since its chars are taken first.
    /// </summary>
    public static void ReadStringBytes(WriteContext context, ItemBatch topLevelIndex, string field, ref string value, string key, int maxlen, int index)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        ulong size = 0;
        byte[] numArray = ReadBytes(context, topLevelIndex, value, ref size);
        char[] chArray = value.ToCharArray();
        TextUtilities.CopyCharsFromBytes(ref chArray, 0, numArray, 0, (int) size);
        value = new string(chArray);
    }

    private static void ReadUShortField(string field, WriteContext context, ItemBatch topLevelIndex, ref ushort value, string key, int index)
    {
        WriteScalarField(field, context, topLevelIndex, ref value, key, "ushort");
    }

    /// <summary>
    /// Each WriteScalarField overload acts only when field equals key, and reads only when type
    /// names its own target type; with any other tag, value keeps its old content but is still
    /// logged. Convert.ToChar throws OverflowException for a long below 0 or above 65535.
    /// </summary>
    private static void WriteScalarField(string field, WriteContext context, ItemBatch topLevelIndex, ref char value, string key, string type)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        if (type == "char")
            value = Convert.ToChar(ReadInt64(context, topLevelIndex));
        Log2.LogWriter3.Write("        Loading ptmchar = {0}", (object)value);
    }

    private static void WriteScalarField(string field, WriteContext context, ItemBatch topLevelIndex, ref uint value, string key, string type)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        // Convert.ToUInt32 throws OverflowException for negative values or values above
        // uint.MaxValue, so nothing wraps here.
        if (type == "uint")
            value = Convert.ToUInt32(ReadInt64(context, topLevelIndex));
        Log2.LogWriter3.Write("        Loading ptmchar = {0}", (object)value);
    }

    private static void WriteScalarField(string field, WriteContext context, ItemBatch topLevelIndex, ref ushort value, string key, string type)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535.
        if (type == "ushort")
            value = Convert.ToUInt16(ReadInt64(context, topLevelIndex));
        Log2.LogWriter3.Write("        Loading ptmchar = {0}", (object)value);
    }

    private static void WriteScalarField(string field, WriteContext context, ItemBatch topLevelIndex, ref int value, string key, string type)
    {
        if (!TextUtilities.MatchesExactly(field, key))
            return;
        if (type == "uint")
        {
            long num = ReadInt64(context, topLevelIndex);
            // Values above int.MaxValue are clamped, so 3000000000 becomes 2147483647. Values
            // below int.MinValue still reach Convert.ToInt32, which throws OverflowException.
            value = num <= int.MaxValue ? Convert.ToInt32(num) : int.MaxValue;
        }
        Log2.LogWriter3.Write("        Loading ptmchar = {0}", (object)value);
    }

    /// <summary>
    /// Reads a three-element array of numbers into array3d. Any other kind or child count returns
    /// at once and leaves array3d and the cursor as they were; an element that is not a Primitive
    /// becomes NaN through ReadDouble.
    /// </summary>
    private static void ReadVector3Record(WriteContext context, ItemBatch topLevelIndex, string bytecode, string chararray, ref Vector33 array3d)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind != TokenKind.Array || token.ChildCount != 3)
            return;
        ++topLevelIndex.Count;
        TraceEntry(topLevelIndex);
        array3d.X = ReadDouble(context, topLevelIndex);
        array3d.Y = ReadDouble(context, topLevelIndex);
        array3d.Z = ReadDouble(context, topLevelIndex);
        Log2.LogWriter3.Write("        Loading ptmrm {0}.{1} = {2:N5} {3:N5} {4:N5} [{5}]", (object)bytecode, (object)array3d.X, (object)array3d.Y, (object)array3d.Z, (object)chararray);
    }

    /// <summary>
    /// Two-element form of the vector reader for Vector2d, with the same early return when the
    /// token is not a two-child array.
    /// </summary>
    private static void ReadVector2Record(WriteContext context, ItemBatch topLevelIndex, string bytecode, string chararray, ref Vector2d array2d)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind != TokenKind.Array || token.ChildCount != 2)
            return;
        TraceEntry(topLevelIndex);
        ++topLevelIndex.Count;
        array2d.X = ReadDouble(context, topLevelIndex);
        array2d.Y = ReadDouble(context, topLevelIndex);
        Log2.LogWriter3.Write("        Loading ptmrm{0}.{1} = {2:N5} {3:N5} [{4}]", (object)bytecode, (object)array2d.X, (object)array2d.Y, (object)chararray);
    }

    /// <summary>
    /// Same as the Vector2d overload, but fills a Point2D3.
    /// </summary>
    private static void ReadVector2Record(WriteContext context, ItemBatch topLevelIndex, string bytecode, string chararray, ref Point2D3 arrayS2d)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind != TokenKind.Array || token.ChildCount != 2)
            return;
        TraceEntry(topLevelIndex);
        ++topLevelIndex.Count;
        arrayS2d.X = ReadDouble(context, topLevelIndex);
        arrayS2d.Y = ReadDouble(context, topLevelIndex);
        Log2.LogWriter3.Write("        Loading ptmrm{0}.{1} = {2:N5} {3:N5} [{4}]", (object)bytecode, (object)arrayS2d.X, (object)arrayS2d.Y, (object)chararray);
    }

    /// <summary>
    /// Accepts two encodings. A two-element array gives Minimum and Maximum, with Scale = Minimum +
    /// 86400 * Maximum, so [3, 10] gives 864003. Any other token is read as one number: Scale keeps
    /// it, Minimum takes its integer part, and Maximum is 86400 times the fraction.
    /// </summary>
    private static void ReadTimeStamp(WriteContext context, ItemBatch topLevelIndex, string id, ref ScaledSample ptmTimevars)
    {
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        if (token.Kind == TokenKind.Array && token.ChildCount == 2)
        {
            ++topLevelIndex.Count;
            TraceEntry(topLevelIndex);
            ptmTimevars.Minimum = Convert.ToUInt32(ReadInt64(context, topLevelIndex));
            TraceEntry(topLevelIndex);
            ptmTimevars.Maximum = Convert.ToUInt32(ReadInt64(context, topLevelIndex));
            TraceEntry(topLevelIndex);
            ptmTimevars.Scale = (double)ptmTimevars.Minimum + 86400.0 * (double)ptmTimevars.Maximum;
        }
        else
        {
            double num1 = ReadDouble(context, topLevelIndex);
            TraceEntry(topLevelIndex);
            ptmTimevars.Scale = num1;
            ptmTimevars.Minimum = (uint)Math.Truncate(num1);
            // Convert.ToUInt32 rounds to nearest, so 2.5 gives Minimum 2 and Maximum 43200. A NaN
            // from ReadDouble makes it throw OverflowException.
            uint num2 = Convert.ToUInt32(86400.0 * (ptmTimevars.Scale - (double)ptmTimevars.Minimum));
            ptmTimevars.Maximum = num2;
        }
        Log2.LogWriter3.Write("        Loading ptmTimevars = {0:f3} {1} {2} [{3}]", (object)id, (object)ptmTimevars.Scale, (object)ptmTimevars.Minimum, (object)ptmTimevars.Maximum);
    }

    /// <summary>
    /// Reads an array of 2 to 5 numbers into a Frame2 built by ObjectFactory.CreateFrame; any other
    /// token returns null without moving the cursor. The first number, num2, goes to CreateFrame
    /// together with num4, cast to ulong. Whether dirs is passed depends on num2, with a rule that
    /// differs by branch.
    /// </summary>
    public static Frame2 ReadCompositeRecord(WriteContext context, FontFile fontFile, ItemBatch topLevelIndex, string id, ObjectRecord dirs, int append)
    {
        Frame2 dateString;
        SizedRecord result = topLevelIndex.Items[(int)topLevelIndex.Count];
        dateString = new Frame2();
        if (result.Kind != TokenKind.Array || result.ChildCount < 2 || result.ChildCount > 5)
            return null;
        TraceIndex(topLevelIndex);
        ++topLevelIndex.Count;
        long num2 = Convert.ToInt64(ReadInt64(context, topLevelIndex));
        // With four or more children, the next three numbers are num1, num3 and num4. dirs is
        // passed when num2 is 0 or less or 6 or more, so 7 passes dirs and 3 passes null.
        if (result.ChildCount >= 4)
        {
            long num1 = Convert.ToInt64(ReadInt64(context, topLevelIndex));
            long num3 = Convert.ToInt64(ReadInt64(context, topLevelIndex));
            long num4 = Convert.ToInt64(ReadInt64(context, topLevelIndex));
            dateString = ObjectFactory.CreateFrame(fontFile, num2, (ulong)num4, num2 <= 0L || num2 >= 6L ? dirs : (ObjectRecord)null);
            // If num1 or num3 differs from the new frame's Buffer values, Buffer and Ticks are
            // overwritten from the array. Convert.ToChar throws OverflowException if num1 is
            // outside 0 to 65535.
            if (num1 != dateString.Buffer.Sequence || num3 != dateString.Buffer.Scale)
            {
                dateString.Buffer.Sequence = Convert.ToChar(num1);
                dateString.Buffer.Scale = num3;
                dateString.Ticks = num4;
            }
        }
        else if ((int)context.Version >= 21)
        {
            // From context.Version 21 on, a three-child array has a middle value that is read and
            // dropped, so num4 comes from the last child. Here dirs is passed only when num2 is 0
            // or 6 or more, so a negative num2 passes null.
            if (result.ChildCount == 3)
            {
                long num3 = ReadInt64(context, topLevelIndex);
            }
            long num4 = Convert.ToInt64(ReadInt64(context, topLevelIndex));
            dateString = ObjectFactory.CreateFrame(fontFile, num2, (ulong)num4, num2 == 0L || num2 >= 6L ? dirs : (ObjectRecord)null);
        }
        else
        {
            // Below version 21, the second child is num4, and dirs follows the same rule as the
            // branch above.
            long num4 = Convert.ToInt64(ReadInt64(context, topLevelIndex));
            ObjectRecord ptmActualUnit = num2 == 0L || num2 >= 6L ? dirs : (ObjectRecord)null;
            dateString = ObjectFactory.CreateFrame(fontFile, num2, (ulong)num4, ptmActualUnit);
        }
        // A negative append logs the frame as "id: ...", and any other value logs it as
        // "id[append]: ...".
        if (append < 0)
            Log2.LogWriter3.Write(id + ": " + ObjectFactory.DescribeTolerance() + ", actual = {0} {1}, tol = {2} {3}-{4}", ObjectFactory.GetToleranceValues(dateString));
        else
            Log2.LogWriter3.Write(id + "[" + append.ToString() + "]: " + ObjectFactory.DescribeTolerance() + ", actual = {0} {1}, tol = {2} {3}-{4}", ObjectFactory.GetToleranceValues(dateString));
        return dateString;
    }

    /// <summary>
    /// Always replaces ptmcheckuesettings with a new TextStyle2, even when the token is neither an
    /// Object nor a Primitive and the method returns without moving the cursor. An Object is read
    /// as ChildCount name/value pairs: ReadCharBuffer loads the name, and the branch for that name
    /// reads the value. A lone Primitive is taken as the mUnitAngleFormat value.
    /// </summary>
    public static void ReadRecordEntries(WriteContext context, FontFile ptmsystem, ItemBatch topLevelIndex, string id, ref TextStyle2 ptmcheckuesettings)
    {
        string entryName = string.Empty;
        // Reused for every entry; ReadCharBuffer resizes it to each name's length, so new
        // string(chArray1) gives exactly that name.
        char[] chArray1 = new char[80];
        SizedRecord token = topLevelIndex.Items[(int)topLevelIndex.Count];
        ptmcheckuesettings = new TextStyle2();
        if (token.Kind == TokenKind.Object)
        {
            ++topLevelIndex.Count;
            for (int index = 0; (long)index < (long)token.ChildCount; ++index)
            {
                TraceEntry(topLevelIndex);
                ReadCharBuffer(ref chArray1, context, topLevelIndex);
                entryName = new string(chArray1);
                if (TextUtilities.MatchesExactly(entryName, "mUnitAngleFormat"))
                {
                    long num1 = Convert.ToInt64(ReadInt64(context, topLevelIndex));
                    TraceEntry(topLevelIndex);
                    Log2.LogWriter3.Write("Loading {0}.mUnitAngleFormat = {1} ", (object)id, (object)num1);
                    // Convert.ToInt16 throws OverflowException outside -32768 to 32767.
                    ptmcheckuesettings.Size = Convert.ToInt16(num1);
                }
                else if (TextUtilities.MatchesExactly(entryName, "ColoringSave"))
                {
                    char[] chArray2 = new char[80];
                    ReadCharBuffer(ref chArray2, context, topLevelIndex);
                    TraceEntry(topLevelIndex);
                    // The text is parsed as hexadecimal and Kerning takes its top byte, so
                    // "FF0000FF" gives Color 0xFF0000FF and Kerning 255. Text that is not hex
                    // makes Convert.ToUInt32 throw FormatException.
                    ptmcheckuesettings.Color = Convert.ToUInt32(new string(chArray2), 16);
                    ptmcheckuesettings.Kerning = Convert.ToInt32(ptmcheckuesettings.Color >> 24);
                    Log2.LogWriter3.Write("Loading {0}.ColoringSave = {1} ", (object)id, (object)new string(chArray2));
                }
                else if (TextUtilities.MatchesExactly(entryName, "mDeviationLabelFormat"))
                {
                    long num2 = ReadInt64(context, topLevelIndex);
                    TraceEntry(topLevelIndex);
                    Log2.LogWriter3.Write("Loading {0}.mDeviationLabelFormat = {1} ", (object)id, (object)num2);
                    // This replaces all of Leading, including bits 1 and 2 set by the file-name
                    // entries, so those bits remain only if this entry comes before them.
                    ptmcheckuesettings.Leading = Convert.ToUInt16(num2);
                }
                else if (TextUtilities.MatchesExactly(entryName, "mDecimalSign"))
                {
                    long num1 = ReadInt64(context, topLevelIndex);
                    TraceEntry(topLevelIndex);
                    Log2.LogWriter3.Write("Loading {0}.mDecimalSign = {1} ", (object)id, (object)num1);
                    ptmcheckuesettings.Strikethrough = Convert.ToChar(num1);
                    // Underline is set to the fixed value 3 whenever this entry is present.
                    ptmcheckuesettings.Underline = Convert.ToChar(3);
                }
                else if (TextUtilities.MatchesExactly(entryName, "mLocal_Settings"))
                {
                    // append -1 selects the "id: ..." log form, and a null dirs means CreateFrame
                    // never receives one from this call.
                    ptmcheckuesettings.Font = ReadCompositeRecord(context, ptmsystem, topLevelIndex, id, null, -1);
                    TraceEntry(topLevelIndex);
                }
                else if (TextUtilities.MatchesExactly(entryName, "mColorSpaceFileName"))
                {
                    string str = ReadName(context, topLevelIndex);
                    TraceEntry(topLevelIndex);
                    Log2.LogWriter3.Write("        Loading {0}.mColorSpaceFileName = {1} ", (object)id, (object)str);
                    ptmcheckuesettings.FontName = str;
                    // Leading gets bit 1 together with FontName; bit 2 below goes together with
                    // FontFamily.
                    ptmcheckuesettings.Leading |= (ushort)1;
                }
                else if (TextUtilities.MatchesExactly(entryName, "mCurvatureColorSpacePathFileName"))
                {
                    string str = ReadName(context, topLevelIndex);
                    TraceEntry(topLevelIndex);
                    Log2.LogWriter3.Write("        Loading {0}.mCurvatureColorSpacePathFileName = {1} ", (object)id, (object)str);
                    ptmcheckuesettings.FontFamily = str;
                    ptmcheckuesettings.Leading |= (ushort)2;
                }
                else
                {
                    // An unknown name moves the cursor one token, past a single primitive or
                    // string value, without reading it.
                    ++topLevelIndex.Count;
                    TraceEntry(topLevelIndex);
                }
                entryName = string.Empty;
            }
        }
        else
        {
            if (token.Kind != TokenKind.Primitive)
                return;
            // A bare number is stored in Size as if it were the mUnitAngleFormat entry.
            long num = ReadInt64(context, topLevelIndex);
            Log2.LogWriter3.Write("Loading {0}.mUnitAngleFormat = {1} ", (object)id, (object)num);
            ptmcheckuesettings.Size = Convert.ToInt16(num);
            TraceEntry(topLevelIndex);
        }
    }
}
