/*
 * Parses text lines made of an identifier, then colon-separated fields, then one final terminating
 * character, and turns those fields into typed values. GetFunctionId returns the identifier. Each
 * public GetValues overload checks the input, calls the private GetValues helper to strip the last
 * character, split on ':' and drop the identifier segment, and then converts the first N fields in
 * order through BetterChangeType. The twenty public overloads differ only in arity, from one to
 * twenty fields, and ignore any fields past N. BetterChangeType adds "0" and "1" for bool on top
 * of Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevex.LibCDT;
/// <summary>
/// Only static extension methods with no fields, so calls never affect one another.
/// </summary>
public static class LineExtensions
{
    /// <summary>
    /// Returns the fields after the identifier. For "M:3:;" it removes the last character, splits
    /// "M:3:" into ["M", "3", ""], keeping the empty field, and skips "M", giving ["3", ""]. Text
    /// with no ':' gives an empty array. Empty input must be rejected before this call, since
    /// Remove at index -1 throws.
    /// </summary>
    static string[] GetValues(string input)
    {
        // The last character is removed before splitting so the terminator never sticks to the
        // final field: "A:5;" yields ["5"] rather than ["5;"].
        return input.Remove(input.Length - 1, 1).Split(':', StringSplitOptions.None).Skip(1).ToArray();
    }
    /// <summary>
    /// Converts a value to a specific type, with special handling for bool conversions from string values "0" and "1",
    /// which the default converter does not accept.
    /// </summary>
    public static T BetterChangeType<T>(object val)
    {
        // Only a string headed for bool takes the special path. A null val throws on GetType
        // before any conversion is tried.
        if(val.GetType() == typeof(string) && typeof(T) == typeof(bool))
        {
            // The match is exact and ordinal, so " 1" or "01" skip this branch and go to
            // Convert.ChangeType, which rejects them for bool.
            if(val.Equals("0"))
            {
                // The double cast through object is how a known bool becomes T, and it is valid
                // because T is bool on this path.
                return (T)(object)false;
            }
            else if(val.Equals("1"))
            {
                return (T)(object)true;
            }
        }
        // Every other case goes here, including "true" or "False" for bool, which
        // Convert.ChangeType accepts in any letter case. Numbers are parsed with the current
        // culture. A FormatException or InvalidCastException is thrown when the text does not fit
        // T.
        return (T)Convert.ChangeType(val, typeof(T));
    }
    /// <summary>
    /// Returns the text before the first separator, so "M:3:4;" gives "M" and a line with no fields
    /// such as "N;" gives "N".
    /// </summary>
    public static string GetFunctionId(this string input)
    {
        // IndexOfAny finds whichever of ':' or ';' comes first, so "A;B:C" gives "A".
        var index = input.IndexOfAny([':', ';']);
        // If the line holds neither separator, index is -1 and Substring throws
        // ArgumentOutOfRangeException.
        return input.Substring(0, index);
    }

    #region GetValues overloads

    /// <summary>
    /// Single-field form: "K:42;".GetValues&lt;int&gt;() gives 42. Unlike the wider overloads it
    /// has no field-count check, so a line with no ':' fails at values[0] with
    /// IndexOutOfRangeException.
    /// </summary>
    public static T1 GetValues< T1>(this string input)
        where T1 : IConvertible
    {
        // A null input is caught here too, as an ArgumentException, rather than failing inside the
        // helper.
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        // Only the first field is read, so "K:42:7;" also gives 42.
        return BetterChangeType<T1>(values[0]);
    }

    /// <summary>
    /// Two-field form: "S:5:1;".GetValues&lt;double, bool&gt;() gives (5.0, true), with "1" going
    /// through the bool rule in BetterChangeType.
    /// </summary>
    public static (T1, T2) GetValues<T1, T2>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        // The count check turns a short line into an ArgumentException before any indexing. "S:5;"
        // has one field and fails here.
        if (values.Length < 2) throw new ArgumentException("input");
        // Tuple elements are evaluated left to right, so a bad first field throws before the
        // second is converted.
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]));
    }

    /// <summary>
    /// Three fields: "P:1:2.5:0;" read as &lt;int, double, bool&gt; gives (1, 2.5, false) when the
    /// current culture uses '.' as its decimal mark.
    /// </summary>
    public static (T1, T2, T3) GetValues<T1, T2, T3>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        // An empty middle field, as in "P:1::0;", still counts toward the three. It converts to ""
        // for string but throws FormatException for numeric types.
        if (values.Length < 3) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]));
    }

    /// <summary>
    /// Four fields. Each overload from here on repeats the same empty check, split, count check and
    /// positional conversion, with only a larger N.
    /// </summary>
    public static (T1, T2, T3, T4) GetValues<T1, T2, T3, T4>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 4) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]));
    }

    /// <summary>
    /// Five fields: with &lt;string, int, int, int, int&gt;, "R:a:1:2:3:4;" gives ("a", 1, 2, 3,
    /// 4). A sixth field would be ignored.
    /// </summary>
    public static (T1, T2, T3, T4, T5) GetValues<T1, T2, T3, T4, T5>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 5) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]));
    }

    /// <summary>
    /// Six fields. The N-th type argument always reads values[N-1], so reordering the type
    /// arguments changes which text each one is parsed from.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6) GetValues<T1, T2, T3, T4, T5, T6>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 6) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]));
    }

    /// <summary>
    /// Seven fields, the widest result that fits in a single ValueTuple without nesting.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7) GetValues<T1, T2, T3, T4, T5, T6, T7>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 7) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]));
    }

    /// <summary>
    /// Eight fields. From here on the result is a ValueTuple whose eighth slot nests the remaining
    /// items, but C# still exposes them as Item8 and onward, as if the tuple were flat.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8) GetValues<T1, T2, T3, T4, T5, T6, T7, T8>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 8) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]));
    }

    /// <summary>
    /// Nine fields. A ten-field line passes the count check here, and its last field is dropped.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 9) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]));
    }

    /// <summary>
    /// Ten fields. A line with nine or fewer throws ArgumentException.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 10) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]));
    }

    /// <summary>
    /// Eleven fields. Any failing conversion aborts the whole call, and no partial tuple is
    /// returned.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 11) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]));
    }

    /// <summary>
    /// Twelve fields. An int field written as "3.0" throws FormatException instead of being
    /// truncated, because Convert.ChangeType parses the string as an integer.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 12) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]));
    }

    /// <summary>
    /// Thirteen fields. A bool field accepts "0", "1", "true" or "false" in any letter case, and
    /// rejects other digits such as "2".
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 13) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]));
    }

    /// <summary>
    /// Fourteen fields. A ';' inside the text stays part of its field, because only ':' splits.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
        where T14 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 14) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]), BetterChangeType<T14>(values[13]));
    }

    /// <summary>
    /// Fifteen fields. The last character is removed whatever it is, so a line with no terminator
    /// loses the end of its final field: a final field of "12" reads as "1".
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
        where T14 : IConvertible
        where T15 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 15) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]), BetterChangeType<T14>(values[13]), BetterChangeType<T15>(values[14]));
    }

    /// <summary>
    /// Sixteen fields. A double field in exponent form such as "1e3" converts to 1000.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
        where T14 : IConvertible
        where T15 : IConvertible
        where T16 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 16) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]), BetterChangeType<T14>(values[13]), BetterChangeType<T15>(values[14]), BetterChangeType<T16>(values[15]));
    }

    /// <summary>
    /// Seventeen fields. The identifier before the first ':' is never converted or checked,
    /// whatever it holds.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
        where T14 : IConvertible
        where T15 : IConvertible
        where T16 : IConvertible
        where T17 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 17) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]), BetterChangeType<T14>(values[13]), BetterChangeType<T15>(values[14]), BetterChangeType<T16>(values[15]), BetterChangeType<T17>(values[16]));
    }

    /// <summary>
    /// Eighteen fields. A char field needs text exactly one character long, since
    /// Convert.ChangeType to char rejects longer strings.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
        where T14 : IConvertible
        where T15 : IConvertible
        where T16 : IConvertible
        where T17 : IConvertible
        where T18 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 18) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]), BetterChangeType<T14>(values[13]), BetterChangeType<T15>(values[14]), BetterChangeType<T16>(values[15]), BetterChangeType<T17>(values[16]), BetterChangeType<T18>(values[17]));
    }

    /// <summary>
    /// Nineteen fields. A line with exactly nineteen fields and one with thirty give the same
    /// result, because only the first nineteen are read.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
        where T14 : IConvertible
        where T15 : IConvertible
        where T16 : IConvertible
        where T17 : IConvertible
        where T18 : IConvertible
        where T19 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 19) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]), BetterChangeType<T14>(values[13]), BetterChangeType<T15>(values[14]), BetterChangeType<T16>(values[15]), BetterChangeType<T17>(values[16]), BetterChangeType<T18>(values[17]), BetterChangeType<T19>(values[18]));
    }

    /// <summary>
    /// Twenty fields, the widest overload here. Longer lines can still be read through it, but
    /// their extra fields are dropped.
    /// </summary>
    public static (T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20) GetValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20>(this string input)
        where T1 : IConvertible
        where T2 : IConvertible
        where T3 : IConvertible
        where T4 : IConvertible
        where T5 : IConvertible
        where T6 : IConvertible
        where T7 : IConvertible
        where T8 : IConvertible
        where T9 : IConvertible
        where T10 : IConvertible
        where T11 : IConvertible
        where T12 : IConvertible
        where T13 : IConvertible
        where T14 : IConvertible
        where T15 : IConvertible
        where T16 : IConvertible
        where T17 : IConvertible
        where T18 : IConvertible
        where T19 : IConvertible
        where T20 : IConvertible
    {
        if (String.IsNullOrEmpty(input)) throw new ArgumentException("input");
        var values = GetValues(input);
        if (values.Length < 20) throw new ArgumentException("input");
        return (BetterChangeType<T1>(values[0]), BetterChangeType<T2>(values[1]), BetterChangeType<T3>(values[2]), BetterChangeType<T4>(values[3]), BetterChangeType<T5>(values[4]), BetterChangeType<T6>(values[5]), BetterChangeType<T7>(values[6]), BetterChangeType<T8>(values[7]), BetterChangeType<T9>(values[8]), BetterChangeType<T10>(values[9]), BetterChangeType<T11>(values[10]), BetterChangeType<T12>(values[11]), BetterChangeType<T13>(values[12]), BetterChangeType<T14>(values[13]), BetterChangeType<T15>(values[14]), BetterChangeType<T16>(values[15]), BetterChangeType<T17>(values[16]), BetterChangeType<T18>(values[17]), BetterChangeType<T19>(values[18]), BetterChangeType<T20>(values[19]));
    }
    #endregion
}
