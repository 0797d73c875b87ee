/*
 * Parses a dictionary value from a byte stream into a PropertyMap of name keys to expressions.
 * ReadDictionary checks the opening bytes and collects non-keyword tokens from an ObjectTokenizer
 * in dictionary mode. BuildDictionary then pairs those tokens into keys and values, turning a
 * number, a number and a reference marker into a KeyWrapper around a PageKey. When parsing fails
 * with a ParseException and required keys were given, TryReadValue seeks back and parses again in
 * a mode that returns as soon as every required key has a non-null value.
 */
#nullable enable annotations
#nullable disable warnings

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

internal sealed class DictionaryParser2 : IValueReader
{
    #region Fields

    /// <summary>
    /// When null, a ParseException propagates instead of triggering the retry.
    /// </summary>
    private readonly IReadOnlyList<InternedString>? requiredKeys;
    private readonly bool isAtEnd;

    #endregion

    public DictionaryParser2(IReadOnlyList<InternedString>? requiredKeys = null)
    {
        this.requiredKeys = requiredKeys;
    }

    public bool IsAtEnd()
    {
        return isAtEnd;
    }

    public bool TryReadValue(byte firstByte, IByteStream2 stream, out Expression2? result)
    {
        // This value, taken before the first attempt, is the position the retry seeks to.
        long num = stream.GetLength();

        try
        {
            return ReadDictionary(firstByte, stream, false, out result);
        }
        catch (ParseException)
        {
            if (requiredKeys == null)
            {
                throw;
            }
        }

        // Resets position to read starting position as data were partially consumed in previous try
        stream.SetPosition(num);
        return ReadDictionary(firstByte, stream, true, out result);
    }

    private bool ReadDictionary(byte firstByte, IByteStream2 stream, bool stopWhenComplete, [NotNullWhen(true)] out Expression2? rssResult)
    {
        rssResult = null;

        // Byte 60 must open the value; otherwise nothing is read and false is returned.
        if (firstByte != 60)
        {
            return false;
        }

        bool flag = false;
        // Each pass reads one byte and stops with success if it is 60; otherwise it reads another
        // byte and ends the scan unless that one is whitespace. Running out of data also fails.
        while (stream.CanRead())
        {
            if (stream.ReadByte() == (byte)60)
            {
                flag = true;
                break;
            }

            if (!CharClass.IsWhitespace(stream.ReadByte()))
            {
                break;
            }
        }

        if (!flag)
        {
            return false;
        }

        ObjectTokenizer tokenizer = new ObjectTokenizer(stream, ReadMode.Dictionary, null);
        var list = new List<Expression2>();
        while (tokenizer.MoveNext())
        {
            if (!(tokenizer.GetCurrent() is PdfKeyword))
            {
                list.Add(tokenizer.GetCurrent());
                // Checked only once the list could hold every required key with a value, e.g. from
                // the fourth token with two required keys, and never right after a number, which
                // might start a reference.
                if (stopWhenComplete && list.Count >= requiredKeys!.Count * 2 && !(tokenizer.GetCurrent() is NumericObject))
                {
                    // The map is rebuilt from the whole list at each check; a malformed pair makes
                    // BuildDictionary throw even in this mode.
                    Dictionary<InternedString, Expression2> dictionary = BuildDictionary(list);
                    bool flag2 = true;
                    foreach (InternedString key in requiredKeys!)
                    {
                        if (!dictionary.TryGetValue(key, out Expression2? value) || value == null)
                        {
                            flag2 = false;
                            break;
                        }
                    }

                    if (flag2)
                    {
                        rssResult = new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)dictionary);
                        return true;
                    }
                }
            }
        }

        // When the tokens run out, whatever was collected is returned, even if required keys are
        // missing.
        Dictionary<InternedString, Expression2> dictionary2 = BuildDictionary(list);
        rssResult = new PropertyMap((IReadOnlyDictionary<InternedString, Expression2>)dictionary2);
        return true;
    }

    private static Dictionary<InternedString, Expression2> BuildDictionary(List<Expression2> items)
    {
        var dictionary = new Dictionary<InternedString, Expression2>();
        InternedString key = null;
        for (int i = 0; i < items.Count; i++)
        {
            Expression2 item = items[i];
            // A value is accepted only after a name; any other item in key position throws
            // ParseException.
            if (key == null)
            {
                if (item is InternedString name)
                {
                    key = name;
                    continue;
                }

                throw new ParseException(StringTable.GetString(873966564) + item);
            }

            if (item is NumericObject number && PeekNext(items, i) is NumericObject generation)
            {
                // The items 5, 0 and the reference marker after a key become a single PageKey(5,
                // 0) entry, and the two extra items are skipped.
                if (PeekNext(items, i + 1) == EndMarker.Reference)
                {
                    dictionary[key] = new KeyWrapper(new PageKey(number.GetInt64(), generation.GetInt32()));
                    i += 2;
                }
            }
            else
            {
                // A repeated key keeps the later value.
                dictionary[key] = item;
            }

            // A separator marker after a value is skipped.
            if (PeekNext(items, i) == EndMarker.Separator)
            {
                i++;
            }

            key = null;
        }

        return dictionary;
    }

    [return: MaybeNull]
    private static Expression2 PeekNext(IReadOnlyList<Expression2> items, int i)
    {
        // Past the last item null is returned, e.g. with three items and i = 2.
        if (items.Count - 1 < i + 1)
        {
            return null;
        }

        return items[i + 1];
    }
}
