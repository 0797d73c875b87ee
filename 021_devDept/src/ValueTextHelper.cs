/*
 * Formats int and double lists into delimited text, parses such text back piece by piece, and
 * substitutes values from a lookup table. The Append methods build text from an opener, item
 * formats, a separator and a closer, all fetched through StringResolver. Most Split and Extract
 * methods cut one piece off the front of a ref buffer and hand it back through a second ref
 * argument. ApplyMapping uses pairs built once from mappingIds during type initialization, and
 * records in the shared Substituted flag whether it replaced a value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Globalization;

internal sealed class ValueTextHelper
{
    #region Fields ------------------

    public static string Separator = StringResolver.Lookup(966162395);
    public static string DefaultText = StringResolver.Lookup(966177502);

    public static double Tolerance = 1e-08;
    public static bool Substituted = false;

    /// <summary>
    /// Each row holds two StringResolver ids: column 0 resolves to a key, column 1 to its
    /// replacement. Rows with equal ids map a string to itself. This array must stay declared above
    /// mappings, because static initializers run in textual order and BuildMappings reads it.
    /// </summary>
    private static readonly int[,] mappingIds =
    {
        { 966221098, 966208701 }, { 966221093, 966201897 }, { 966221105, 966201387 }, { 966221069, 966201407 },
        { 966221082, 966202083 }, { 966221079, 966202138 }, { 966221028, 966202161 }, { 966207423, 966207458 },
        { 966207384, 966202035 }, { 966205571, 966205688 }, { 966205599, 966202003 }, { 966221041, 966208424 },
        { 966206475, 966201514 }, { 966206488, 966201534 }, { 966221005, 966208624 }, { 966221018, 966202332 },
        { 966221014, 966202227 }, { 966220963, 966220990 }, { 966202057, 966202057 }, { 966220905, 966209534 },
        { 966220902, 966207902 }, { 966220915, 966207791 }, { 966220864, 966208774 }, { 966220893, 966209418 },
        { 966220840, 966208001 }, { 966220837, 966202272 }, { 966207305, 966207305 }, { 966220848, 966208481 },
        { 966220813, 966208828 }, { 966220826, 966201446 }, { 966220823, 966207618 }, { 966221796, 966208731 },
        { 966221809, 966206957 }, { 966221774, 966202201 }, { 966221786, 966201973 }, { 966221783, 966201877 },
        { 966221731, 966202054 }, { 966221759, 966201917 }, { 966221707, 966201870 }, { 966221720, 966208964 },
        { 966221716, 966208909 }, { 966221664, 966208912 }, { 966221691, 966202217 }, { 966221640, 966206875 },
        { 966205547, 966205647 }, { 966221637, 966207882 }, { 966221649, 966208445 }, { 966221613, 966207844 },
        { 966221625, 966208177 }, { 966221618, 966208107 }, { 966221581, 966207660 }, { 966221594, 966209394 },
        { 966221591, 966208034 }, { 966221538, 966208209 }, { 966202150, 966202150 }, { 966221567, 966202264 },
        { 966221515, 966208662 }, { 966221528, 966208546 }, { 966221523, 966207542 }, { 966221472, 966213613 },
        { 966221501, 966208373 }, { 966221450, 966209245 }, { 966221445, 966208983 }, { 966221458, 966209473 },
        { 966221423, 966201432 }, { 966221436, 966208582 }, { 966221385, 966208840 }, { 966221382, 966208461 },
        { 966221395, 966202068 }, { 966207669, 966207669 }, { 966201419, 966201419 }, { 966221358, 966201349 },
        { 966208800, 966208800 }, { 966221369, 966206928 }, { 966221365, 966206921 }, { 966221314, 966221314 },
        { 966221342, 966209012 }, { 966220266, 966208997 }, { 966220262, 966207932 }, { 966220274, 966209268 },
        { 966220239, 966209147 }, { 966220252, 966209202 }, { 966220201, 966209290 }, { 966220198, 966209080 },
        { 966220210, 966209118 }, { 966220175, 966207979 }, { 966207356, 966207757 }, { 966205555, 966207767 },
        { 966207380, 966207479 }, { 966205560, 966205603 }, { 966220188, 966207940 }, { 966220137, 966208338 },
        { 966207343, 966207445 }, { 966220134, 966220147 }, { 966220074, 966207512 }, { 966206485, 966201476 },
        { 966220070, 966215148 }, { 966220081, 966208956 }, { 966220045, 966202360 }, { 966220058, 966207913 },
        { 966220055, 966209364 }, { 966220004, 966209257 }, { 966220017, 966209490 }, { 966219982, 966208542 },
        { 966219993, 966208163 }, { 966219988, 966206900 }, { 966219937, 966208748 }, { 966207371, 966207704 },
        { 966219966, 966207588 }, { 966219959, 966207558 }, { 966219908, 966208756 }, { 966219921, 966207522 },
        { 966219886, 966208078 }, { 966202153, 966202153 }, { 966219897, 966219897 }, { 966219894, 966201926 },
        { 966219843, 966219856 }, { 966219825, 966219788 }, { 966220771, 966220784 }, { 966220742, 966220755 },
        { 966220681, 966220678 }, { 966220641, 966206759 }, { 966220668, 966206533 }, { 966220663, 966208253 },
        { 966220612, 966206579 }, { 966220625, 966206623 }, { 966220590, 966206645 }, { 966220603, 966206636 },
        { 966220552, 966206670 }, { 966220547, 966206712 }, { 966220560, 966206747 }, { 966220523, 966206834 },
        { 966220536, 966208319 }
    };

    private static Hashtable mappings = BuildMappings();

    #endregion
    #region Methods ------------------
    /// <summary>
    /// Appends an opener, each value in an invariant-culture number format, and a closer. Every
    /// value but the last also goes through a wrapping format. An empty list appends only the
    /// opener and closer.
    /// </summary>
    internal static void AppendDoubleList(List<Double> doubleList, ref string listOfIndicesInString)
    {
        listOfIndicesInString = listOfIndicesInString + StringResolver.Lookup(966134208);
        for (int i = 0; i < doubleList.Count; i++)
        {
            string toAdd = string.Empty;
            if (doubleList.Count == 1 || i == doubleList.Count - 1)
            {
                toAdd = doubleList[i].ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat);
            }
            else
            {
                toAdd = string.Format(StringResolver.Lookup(966221174), doubleList[i].ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat));
            }
            listOfIndicesInString = listOfIndicesInString + toAdd;
        }
        listOfIndicesInString = listOfIndicesInString + StringResolver.Lookup(966134232);
    }


    /// <summary>
    /// Same layout as AppendDoubleList, but the last item uses plain int ToString and the others
    /// use the wrapping format, both under the current culture.
    /// </summary>
    internal static void AppendIntList(List<int> intList, ref string listOfIndicesInString)
    {
        listOfIndicesInString = listOfIndicesInString + StringResolver.Lookup(966134208);
        for (int i = 0; i < intList.Count; i++)
        {
            string toAdd = string.Empty;
            if (intList.Count == 1 || i == intList.Count - 1)
            {
                toAdd = intList[i].ToString();
            }
            else
            {
                toAdd = string.Format(StringResolver.Lookup(966221174), intList[i]);
            }
            listOfIndicesInString = listOfIndicesInString + toAdd;
        }
        listOfIndicesInString = listOfIndicesInString + StringResolver.Lookup(966134232);
    }

    /// <summary>
    /// Uses one format string for the last item and another for the rest, and accepts any
    /// IList&lt;int&gt;.
    /// </summary>
    internal static void AppendIntIndexList(IList<int> intList, ref string listOfIndicesInString)
    {
        listOfIndicesInString = listOfIndicesInString + StringResolver.Lookup(966134208);
        for (int i = 0; i < intList.Count; i++)
        {
            string toAdd = string.Empty;
            if (intList.Count == 1 || i == intList.Count - 1)
            {
                toAdd = string.Format(StringResolver.Lookup(966206038), intList[i]);
            }
            else
            {
                toAdd = string.Format(StringResolver.Lookup(966221121), intList[i]);
            }
            listOfIndicesInString = listOfIndicesInString + toAdd;
        }
        listOfIndicesInString = listOfIndicesInString + StringResolver.Lookup(966134232);
    }


    /// <summary>
    /// Unlike the other Append methods, this overwrites listOfIndicesInString instead of extending
    /// it, and ends with a literal ')'. The first, last and middle items of each inner list use
    /// three different formats. A comma follows every inner list except the last.
    /// </summary>
    internal static void AppendNestedIntList(List<List<int>> intArray, ref string listOfIndicesInString)
    {
        StringBuilder sb = new StringBuilder(StringResolver.Lookup(966134208));
        for (int i = 0; i < intArray.Count; i++)
        {
            for (int j = 0; j < intArray[i].Count; j++)
            {
                string toAdd = string.Empty;
                // Checked first, so an inner list with one item gets only the first-item format.
                if (j == 0)
                {
                    toAdd = string.Format(StringResolver.Lookup(966221149), intArray[i][j]);
                }
                else if (j == intArray[i].Count - 1)
                {
                    toAdd = string.Format(StringResolver.Lookup(966205964), intArray[i][j]);
                }
                else
                {
                    toAdd = string.Format(StringResolver.Lookup(966221121), intArray[i][j]);
                }
                sb.Append(toAdd);
                if (j == intArray[i].Count - 1 && i != intArray.Count - 1)
                {
                    sb.Append(',');
                }
            }
        }
        sb.Append(')');
        listOfIndicesInString = sb.ToString();
    }


    /// <summary>
    /// Also replaces listOfIndices rather than extending it. Each item is a prefix string plus the
    /// number, and all but the last are followed by the same string as Separator.
    /// </summary>
    internal static void AppendPrefixedIntList(List<int> iList, ref string listOfIndices)
    {
        listOfIndices = StringResolver.Lookup(966134208);
        for (int i = 0; i < iList.Count; i++)
        {
            string toAdd = string.Empty;
            if (iList.Count == 1 || i == iList.Count - 1)
            {
                toAdd = StringResolver.Lookup(966140020) + Convert.ToString(iList[i]);
            }
            else
            {
                toAdd = StringResolver.Lookup(966140020) + Convert.ToString(iList[i]) + StringResolver.Lookup(966162395);
            }
            listOfIndices = listOfIndices + toAdd;
        }
        listOfIndices = listOfIndices + StringResolver.Lookup(966134232);
    }


    /// <summary>
    /// Puts the text before the first comma outside apostrophes into fname and leaves the text
    /// after that comma in fExpr. Example: "a,'b,c'" gives fname "a" and fExpr "'b,c'". A second
    /// call finds that comma quoted, reaches the last character, moves all of "'b,c'" into fname
    /// and empties fExpr. An empty fExpr leaves fname untouched.
    /// </summary>
    internal static void SplitTopLevelComma(ref string fExpr, ref string fname)
    {
        int separator = 0;
        bool insideApex = false;
        for (int i = 0; i < fExpr.Length; i++)
        {
            if (fExpr[i] == '\'')
            {
                insideApex = !insideApex;
            }
            // Tested before the comma test, so a comma in the last position stays part of fname.
            if (i == fExpr.Length - 1)
            {
                fname = fExpr.Substring(separator);
                fExpr = string.Empty;
                break;
            }
            else if (fExpr[i] == ',' && insideApex == false)
            {
                fname = fExpr.Substring(separator, i);
                fExpr = fExpr.Substring(i + 1, fExpr.Length - 1 - i);
                break;
            }
        }
    }


    /// <summary>
    /// Example: "ab'cd" gives stackList "ab" and buffer "cd", and the apostrophe is dropped.
    /// Without an apostrophe the whole buffer moves to stackList.
    /// </summary>
    internal static void SplitAtQuote(ref string buffer, ref string stackList)
    {
        int separator = buffer.IndexOf('\'');

        if (separator > -1)
        {
            stackList = buffer.Substring(0, separator);
            buffer = buffer.Remove(0, separator + 1);
        }
        else
        {
            stackList = buffer;
            buffer = string.Empty;
        }
    }


    /// <summary>
    /// Appends one token from the trimmed buffer to numberString, and a null or empty buffer
    /// changes nothing. The first character is never copied. After an apostrophe, spaces are
    /// skipped and a comma ends the token, removing that apostrophe. Trace for "'12',x": '1', '2'
    /// and the apostrophe are copied, then the comma removes the apostrophe and stops with i = 4,
    /// giving "12" and buffer ",x". Without such a comma every character is consumed.
    /// </summary>
    internal static void ExtractToken(ref string buffer, ref string numberString)
    {
        if (buffer != null && buffer.Length > 0)
        {
            buffer = buffer.Trim();
            int i = 0;
            char previous = '\0'; // null char
            foreach (char c in buffer)
            {
                if (i != 0 && !((previous == '\'') && (c == ' ')) && !((previous == '\'') && (c == ',')))
                {
                    numberString += c.ToString();
                    previous = c;
                }
                else if (i != 0 && (previous == '\'') && (c == ','))
                {
                    numberString = numberString.Remove(numberString.Length - 1);
                    break;
                }
                i++;
            }

            // This equality test runs before the replacement loop, so only a token that already
            // equals that string is emptied.
            if (numberString.Trim() == StringResolver.Lookup(966135370))
            {
                numberString = string.Empty;
            }

            while (numberString.Contains(StringResolver.Lookup(966203132)))
            {
                numberString = numberString.Replace(StringResolver.Lookup(966203132), StringResolver.Lookup(966135370));
            }

            buffer = buffer.Remove(0, i);
            buffer = buffer.TrimStart();
            numberString = numberString.Trim();
        }
    }


    /// <summary>
    /// A leading '$' yields an empty value and is dropped; otherwise ExtractToken reads the value.
    /// Then one character is removed where the Separator string first occurs. from must therefore
    /// be non-empty and still hold the separator, or the indexing or Remove(-1, 1) throws.
    /// </summary>
    internal static void ExtractNextValue(ref string from, ref string num)
    {
        if (from[0] == '$')
        {
            num = string.Empty;
            from = from.Remove(0, 1);
        }
        else
        {
            ExtractToken(ref from, ref num);
        }

        from = from.Trim();
        int pos = from.IndexOf(StringResolver.Lookup(966162395));
        from = from.Remove(pos, 1);
    }


    /// <summary>
    /// Returns the text between the first '(' and the last ')' after it; for example, "f(a(b))x"
    /// gives "a(b)". Without '(' nothing is cut from the front, and a missing ')' makes Remove(-1)
    /// throw.
    /// </summary>
    internal static string ExtractParenthesized(string listString)
    {
        int pos = listString.IndexOf('(');

        listString = listString.Remove(0, pos + 1);

        int lastpos = listString.LastIndexOf(')');

        return listString.Remove(lastpos);
    }


    /// <summary>
    /// Same split as SplitAtQuote, at the first '(' instead of an apostrophe.
    /// </summary>
    internal static void SplitAtOpenParen(ref string from, ref string intList)
    {
        int separator = from.IndexOf('(');

        if (separator > -1)
        {
            intList = from.Substring(0, separator);
            from = from.Remove(0, separator + 1);
        }
        else
        {
            intList = from;
            from = string.Empty;
        }
    }


    /// <summary>
    /// Same split, at the first ')'.
    /// </summary>
    internal static void SplitAtCloseParen(ref string from, ref string intList)
    {
        int separator = from.IndexOf(')');

        if (separator > -1)
        {
            intList = from.Substring(0, separator);
            from = from.Remove(0, separator + 1);
        }
        else
        {
            intList = from;
            from = string.Empty;
        }
    }


    private static Hashtable BuildMappings()
    {
        // Assigns the static field directly as well as returning it. Hashtable.Add throws on a
        // repeated key, so two rows that resolve to the same key would make type initialization
        // fail.
        mappings = new Hashtable();
        for (int i = 0; i < mappingIds.GetLength(0); i++)
        {
            mappings.Add(StringResolver.Lookup(mappingIds[i, 0]), StringResolver.Lookup(mappingIds[i, 1]));
        }

        return mappings;
    }


    /// <summary>
    /// A value that is already some row's replacement stays as it is and clears Substituted, so
    /// rows mapping a string to itself land here. A key is replaced by its replacement and sets
    /// Substituted. Any other string stays unchanged, and Substituted keeps its earlier value.
    /// </summary>
    public static void ApplyMapping(ref string value)
    {
        if (!mappings.ContainsValue(value))
        {
            if (mappings.ContainsKey(value))
            {
                value = mappings[value].ToString();
                Substituted = true;
            }
        }
        else
        {
            Substituted = false;
        }
    }
    #endregion
}
