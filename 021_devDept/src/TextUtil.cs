/*
 * Text helpers cover character replacement, suffix extraction and a tokenizer that keeps its
 * position in static fields between calls. StringTriplet holds three strings behind getters and
 * setters, and Placeholder declares no members. EnvironmentElement is an abstract base that stores
 * wire attributes, a parent BlockPathKey and a priority. The parent is set only through the
 * constructor, while the priority can be changed later from inside the assembly.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

#endregion

#pragma warning disable

internal static class TextUtil
{
    /// <summary>
    /// Static tokenizer state shared with position: every caller of NextToken works on the same
    /// string and cursor.
    /// </summary>
    private static string instance;

    private static int position;

    /// <summary>
    /// Joins the part before index, the replacement and the part after index, so "abc" at index 1
    /// with 'x' becomes "axc". Index 0 drops the prefix and the last index drops the suffix.
    /// </summary>
    public static string ReplaceCharAt(string text, int index, char replacement)
    {
        return ((index > 0) ? text.Substring(0, index) : "") +
                        replacement.ToString() +
                        ((index < text.Length - 1) ? text.Substring(index + 1) : "");
    }

    public static bool IsDigitOrListed(char value)
    {
        if (char.IsDigit(value)) return true;
        return StringResolver.Lookup(966220532).IndexOf(value) > -1;
    }

    /// <summary>
    /// The result includes the found character, so "a.b.c" with '.' gives ".b.c". It returns null
    /// when the character is absent.
    /// </summary>
    public static string SubstringFromChar(string text, char value)
    {
        int num = text.IndexOf(value);
        return ((num > -1) ? text.Substring(num) : null);
    }

    /// <summary>
    /// For "a.b.c" with '.', this gives ".c".
    /// </summary>
    public static string SubstringFromLastChar(string text, char value)
    {
        int num = text.LastIndexOf(value);
        return ((num > -1) ? text.Substring(num) : null);
    }

    public static string SubstringFromString(string text, string value)
    {
        int num = text.IndexOf(value);
        return ((num > -1) ? text.Substring(num) : null);
    }

    /// <summary>
    /// A non-null text restarts tokenizing, and null continues the previous string. For "a,,b" with
    /// ",", the calls return "a", then "b", then null.
    /// </summary>
    public static string NextToken(string text, string delimiters)
    {
        if (text != null)
        {
            instance = text;
            position = -1;
        }

        if (instance == null)
        {
            return null;
        }

        if (position == instance.Length)
        {
            return null;
        }

        // Steps past the delimiter that ended the last token, or from -1 to 0 on a fresh start.
        position++;
        while (position < instance.Length && delimiters.IndexOf(instance[position]) > -1)
        {
            position++;
        }

        // Only delimiters remained, so there is no further token.
        if (position == instance.Length)
        {
            return null;
        }

        int num = position;
        do
        {
            position++;
        } while (position < instance.Length && delimiters.IndexOf(instance[position]) == -1);

        return instance.Substring(num, position - num);
    }
}



internal sealed class StringTriplet
{
    private string first;

    private string second;

    private string third;

    public StringTriplet(string firstValue, string secondValue, string thirdValue)
    {
        this.SetFirst(firstValue);
        this.SetSecond(secondValue);
        SetThird(thirdValue);
    }

    public string GetFirst()
    {
        return first;
    }

    public void SetFirst(string value)
    {
        first = value;
    }

    public string GetSecond()
    {
        return second;
    }

    public void SetSecond(string value)
    {
        second = value;
    }

    public string GetThird()
    {
        return third;
    }

    public void SetThird(string value)
    {
        third = value;
    }
}

internal sealed class Placeholder
{
}






internal abstract class EnvironmentElement
{
    protected GfxAttributesWire Attributes;

    private int priority;

    private BlockPathKey parent;

    internal EnvironmentElement()
    {
    }

    internal EnvironmentElement(GfxAttributesWire attributes, BlockPathKey parentKey, int priorityValue)
    {
        Attributes = attributes;
        SetPriority(priorityValue);
        SetParent(parentKey);
    }

    public int GetPriority()
    {
        return priority;
    }

    internal void SetPriority(int value)
    {
        priority = value;
    }

    internal BlockPathKey GetParent()
    {
        return parent;
    }

    private void SetParent(BlockPathKey value)
    {
        parent = value;
    }

    public GfxAttributesWire GetAttributes()
    {
        return Attributes;
    }
}
