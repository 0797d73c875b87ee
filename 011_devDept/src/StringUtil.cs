
/// <summary>
/// Offers small string helpers and a binary tree node. `StringUtil` replaces one character, tests
/// characters, and takes suffixes starting at a marker. Its `NextToken` tokenizer keeps its source
/// and position in static fields between calls: a call with non-null text starts a new pass, and
/// calls with null continue it, so interleaved passes disturb each other. `PriorityItem` holds an
/// integer key, a rank, two child links and its own `TransformState`.
/// </summary>
internal static class StringUtil
{
    private static string tokenSource;
    private static int tokenPosition;
    public static string ReplaceCharAt(string text, int index, char replacement)
    {
        // Rebuilds the string around the index, e.g. "abc", 1, 'x' gives "a" + "x" + "c" = "axc";
        // at the first or last index that side is empty.
        return string.Concat((index > 0) ? text.Substring(0, index) : string.Empty, replacement.ToString(), (index < text.Length - 1) ? text.Substring(index + 1) : string.Empty);
    }
    public static bool IsNumericChar(char value)
    {
        if (char.IsDigit(value))
        {
            return true;
        }
        // Besides digits, any character in this resource string also counts as numeric.
        if (StringResources.GetString(923156361).IndexOf(value) > -1)
        {
            return true;
        }
        return false;
    }
    public static string SubstringFromChar(string text, char marker)
    {
        // The result starts at the marker and includes it; null when the marker is absent.
        int position = text.IndexOf(marker);
        if (position > -1)
        {
            return text.Substring(position);
        }
        return null;
    }
    public static string SubstringFromLastChar(string text, char marker)
    {
        int position = text.LastIndexOf(marker);
        if (position > -1)
        {
            return text.Substring(position);
        }
        return null;
    }

    public static string SubstringFromString(string text, string marker)
    {
        int position = text.IndexOf(marker);
        if (position > -1)
        {
            return text.Substring(position);
        }
        return null;
    }

    public static string NextToken(string text, string delimiters)
    {
        if (text != null)
        {
            tokenSource = text;
            tokenPosition = -1;
        }
        if (tokenSource == null)
        {
            return null;
        }
        // After the last token the position sits at the end, so later calls return null.
        if (tokenPosition == tokenSource.Length)
        {
            return null;
        }
        // The position rests on the delimiter that ended the previous token, or -1, so stepping
        // once moves past it.
        tokenPosition++;
        while (tokenPosition < tokenSource.Length && delimiters.IndexOf(tokenSource[tokenPosition]) > -1)
        {
            tokenPosition++;
        }
        if (tokenPosition == tokenSource.Length)
        {
            return null;
        }
        int tokenStart = tokenPosition;
        do
        {
            tokenPosition++;
        }
        while (tokenPosition < tokenSource.Length && delimiters.IndexOf(tokenSource[tokenPosition]) == -1);
        // Trace "a,,b" with ",": first call gives "a" and stops at 1; next skips to 3 and gives
        // "b".
        return tokenSource.Substring(tokenStart, tokenPosition - tokenStart);
    }
}

internal sealed class PriorityItem
{
    private int key;
    private PriorityItem left;
    private PriorityItem right;
    private TransformState items;
    private int rank;
    public PriorityItem()
    {
        // Each node owns one `TransformState`, and `GetItems` hands out that same instance.
        items = new TransformState();
        key = 0;
        rank = 0;
    }
    public bool IsLessThan(PriorityItem other)
    {
        // Strict comparison: equal keys are not less.
        if (key < other.GetKey())
        {
            return true;
        }
        return false;
    }

    public int GetKey()
    {
        return key;
    }

    public void SetKey(int value)
    {
        key = value;
    }
    public void SetLeft(PriorityItem item)
    {
        left = item;
    }
    public PriorityItem GetLeft()
    {
        return left;
    }
    public void SetRight(PriorityItem item)
    {
        right = item;
    }
    public PriorityItem GetRight()
    {
        return right;
    }
    public bool IsLeaf()
    {
        return left == null && right == null;
    }
    public TransformState GetItems()
    {
        return items;
    }

    public void SetRank(int value)
    {
        rank = value;
    }

    public int GetRank()
    {
        return rank;
    }
}




