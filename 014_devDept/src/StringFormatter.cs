using System.Collections.Generic;
using System.Globalization;
using System;


/// <summary>
/// String helpers for the resource texts.
/// </summary>
internal sealed class StringFormatter
{
    private StringFormatter()
    {
    }

    /// <summary>
    /// Replaces "{token}" placeholders by the matching values. "{{" becomes "{" and "}}" becomes "}".
    /// </summary>
    /// <param name="format">Format string containing tokens like "{entity1}" that will be replaced by corresponding values.</param>
    /// <param name="tokens">Array of token keys to be replaced.</param>
    /// <param name="values">Array of values to replace the token keys.</param>
    /// <returns>Formatted string where the known token keys were replaced by actual values</returns>
    public static string FormatPlaceholders(string format, string[] tokens, string[] values)
    {
        // Null gives null. A format containing '_' is translated before the placeholders are
        // replaced.
        if (format == null)
            return null;
        if (format.IndexOf('_') > -1)
            format = MessageFormatter.Translate(format);

        int open;
        System.Text.StringBuilder builder = new System.Text.StringBuilder(format);
        string str = builder.ToString();
        open = str.IndexOf('{');
        while (open > -1)
        {
            // "{{" collapses to "{" and the search resumes past it, so the brace is never read as
            // a token start.
            if (open < str.Length - 1 && str[open + 1] == '{')
            {            // {{ becomes {
                builder.Remove(open, 1);
                str = builder.ToString();
                open = str.IndexOf('{', open + 1);
                continue;
            }
            int close = str.IndexOf('}', open);
            if (close == -1)
                break;
            // Every extra '}' right after the closing brace is collapsed.
            while (close < str.Length - 1 && str[close + 1] == '}')
            {            // }} becomes }
                builder.Remove(close, 1);
                str = builder.ToString();
                close = str.IndexOf('}', close);
            }
            if (close == -1)
                break;

            // Tokens match case-insensitively and only on exact length. Unknown tokens stay in the
            // text as they are. For example, "Hi {name}" with tokens {"NAME"} and values {"Bo"}
            // gives "Hi Bo".
            if (close > open + 1)
            {    // Need more than "{}"
                string replacement = "";
                bool tokenFound = false;
                if (tokens != null && tokens.Length > 0)
                {
                    for (int i = 0; i < tokens.Length; i++)
                    {
                        if (tokens[i] != null && tokens[i].Length == close - open - 1 && string.Compare(str, open + 1, tokens[i], 0, close - open - 1, true) == 0)
                        {
                            tokenFound = true;
                            replacement = values[i];
                            // A null value, or one equal to its token, is translated when the
                            // token starts with '_'. If it is still null, it becomes empty.
                            if (replacement == null || replacement == tokens[i])
                            {      // Allow passing of additional resource strings in tokens
                                if (tokens[i].StartsWith("_"))
                                {
                                    replacement = MessageFormatter.Translate(tokens[i]);
                                }
                            }
                            if (replacement != null)
                                break;
                            replacement = "";
                            break;
                        }
                    }
                }
                if (tokenFound)
                {       // Remove the token and surrounding braces and replace with the value
                    builder.Remove(open, (close - open) + 1);
                    builder.Insert(open, replacement);
                    // Scanning resumes after the inserted value, so braces inside values are never
                    // expanded.
                    close = open + replacement.Length;
                    str = builder.ToString();
                }
                else
                {
                    close = open + 1;
                }
            }
            if (close >= str.Length)
                break;

            open = str.IndexOf('{', close);
        }
        return str;
    }

    /// <summary>
    /// Removes everything from "&lt;tag" through "&lt;/tag&gt;" plus one following character. For
    /// example, "a&lt;b&gt;x&lt;/b&gt;\nc" with tag "b" gives "ac". Null text or tag, or no opening
    /// tag, returns text unchanged.
    /// </summary>
    public static string RemoveSection(string text, string tag)
    {
        if (text == null || tag == null)
            return text;

        int openTag = text.IndexOf(string.Format(CultureInfo.InvariantCulture, "<{0}", tag));
        if (openTag == -1)
            return text;

        string endTag = string.Format(CultureInfo.InvariantCulture, "</{0}>", tag);
        int closeTag = text.IndexOf(endTag, openTag);
        if (closeTag == -1)
            return text.Substring(0, openTag);             // Incomplete tag pair, so remove rest of string anyway
        int rest = closeTag + endTag.Length + 1;
        if (rest > text.Length)
            rest = text.Length;
        return text.Substring(0, openTag) + text.Substring(rest);
    }

    /// <summary>
    /// Returns the counter stored under "_Namefragment" and stores the next value, so the first
    /// call returns "1" and the second "2".
    /// </summary>
    public static string NextCounterValue(ValidationContext key)
    {
        if (key == null)
            throw new ArgumentNullException("key");

        object value = key.GetValues()["_Namefragment"];
        int nameFragment;
        if (value == null)
        {
            value = 2;
            nameFragment = 1;
        }
        else
        {
            nameFragment = (int)value;
            value = nameFragment + 1;
        }
        key.GetValues()["_Namefragment"] = value;
        return nameFragment.ToString();
    }
}
