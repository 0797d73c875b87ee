using System.Collections.Generic;
using System.Globalization;

internal static class CombiningMarkText
{
    private static readonly HashSet<string> Keywords = new HashSet<string>
    {
        ResourceStrings.GetString(984677674),
        ResourceStrings.GetString(984677666),
        ResourceStrings.GetString(984677850),
        ResourceStrings.GetString(984677837),
        ResourceStrings.GetString(984677829),
        ResourceStrings.GetString(984677885),
        ResourceStrings.GetString(984677876),
        ResourceStrings.GetString(984677868),
        ResourceStrings.GetString(984677860),
        ResourceStrings.GetString(984677791),
        ResourceStrings.GetString(984677782),
    };

    public static bool ContainsKeyword(string text)
    {
        // This is an exact, case-sensitive match against the fixed set.
        return Keywords.Contains(text);
    }

    /// <summary>
    /// Determines whether the text is a single character from the combining diacritical marks block.
    /// </summary>
    public static bool IsCombiningMark(string text)
    {
        // Only a single UTF-16 code unit is tested. A longer string returns false even if it holds
        // only marks.
        if (text.Length != 1)
        {
            return false;
        }

        int code = text[0];
        return code >= 0x0300 && code <= 0x036F;
    }

    /// <summary>
    /// Appends the mark to the base text and reports whether the mark combined with it,
    /// i.e. the number of text elements did not change.
    /// </summary>
    public static bool TryMergeCombiningMark(string mark, string baseText, out string merged)
    {
        merged = null;
        // A null base returns false with merged set to null. A null mark concatenates as empty, so
        // the counts match and true is returned.
        if (baseText == null)
        {
            return false;
        }

        merged = baseText + mark;
        int baseCount = CountTextElements(baseText);
        int mergedCount = CountTextElements(merged);
        // Equal counts mean the mark joined the last element. For example, "e" plus U+0301 stays
        // one element, while a mark that starts a new element raises the count.
        return baseCount == mergedCount;
    }

    private static int CountTextElements(string text)
    {
        int count = 0;
        TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(text);
        while (enumerator.MoveNext())
        {
            count++;
        }

        return count;
    }
}
