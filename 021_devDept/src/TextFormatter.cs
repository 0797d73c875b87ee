/*
 * Expands brace placeholders in a template string, cuts a marked section out of text, and hands
 * out a running counter kept in a validator's custom data. The three static methods share no
 * state, and the private constructor leaves the class usable only through them. FormatTemplate
 * translates text containing an underscore first, then walks it with a StringBuilder. It collapses
 * doubled braces and replaces each {name} that matches an Args entry, ignoring case, with the
 * value at the same index in DynArgs.
 */
using System;

internal sealed class TextFormatter
{
    private TextFormatter()
    {
    }

    /// <summary>
    /// Args and DynArgs are parallel arrays, so DynArgs must be at least as long as Args. Names
    /// with no match keep their braces.
    /// </summary>
    public static string FormatTemplate(string text, string[] Args, string[] DynArgs)
    {
        int num;
        string text2;
        int num2;
        int num3;

        if (text == null)
        {
            return null;
        }
        if (text.IndexOf('_') > -1)
        {
            text = Translator.Translate(text, new object[0]);
        }
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(text);
        text2 = stringBuilder.ToString();
        num = text2.IndexOf('{');
        while (num > -1)
        {
            // The first brace of "{{" is removed and the search resumes after the kept brace, so
            // "a{{b}" comes out as "a{b}".
            if (num < text2.Length - 1 && text2[num + 1] == '{')
            {
                stringBuilder.Remove(num, 1);
                text2 = stringBuilder.ToString();
                num = text2.IndexOf('{', num + 1);
            }
            else
            {
                num2 = text2.IndexOf('}', num);
                if (num2 == -1)
                {
                    break;
                }
                // One closing brace is removed per pass until only one is left, so "{x}}" becomes
                // "{x}" before substitution.
                while (num2 < text2.Length - 1 && text2[num2 + 1] == '}')
                {
                    stringBuilder.Remove(num2, 1);
                    text2 = stringBuilder.ToString();
                    num2 = text2.IndexOf('}', num2);
                }
                if (num2 == -1)
                {
                    break;
                }
                // An empty "{}" is not substituted, and scanning moves on from its closing brace.
                if (num2 > num + 1)
                {
                    string text3 = string.Empty;
                    bool flag = false;
                    if (Args != null && Args.Length != 0)
                    {
                        for (num3 = 0; num3 < Args.Length; num3++)
                        {
                            if (Args[num3] != null && Args[num3].Length == num2 - num - 1 && string.Compare(text2, num + 1, Args[num3], 0, num2 - num - 1, true) == 0)
                            {
                                flag = true;
                                text3 = DynArgs[num3];
                                // When there is no dynamic value, or it equals the name itself, a
                                // name starting with the looked-up prefix is translated instead.
                                if (text3 == null || text3 == Args[num3])
                                {
                                    if (Args[num3].StartsWith(StringResolver.Lookup(966173860)))
                                    {
                                        text3 = Translator.Translate(Args[num3], new object[0]);
                                    }
                                }
                                if (text3 != null)
                                {
                                    break;
                                }
                                // The name matched but yields no value, so the placeholder is
                                // replaced by nothing.
                                text3 = string.Empty;
                                break;
                            }
                        }
                    }
                    if (flag)
                    {
                        stringBuilder.Remove(num, num2 - num + 1);
                        stringBuilder.Insert(num, text3);
                        // The search resumes after the inserted text, so braces inside a
                        // substituted value are never expanded.
                        num2 = num + text3.Length;
                        text2 = stringBuilder.ToString();
                    }
                    else
                    {
                        // The next search starts just past this '{'.
                        num2 = num + 1;
                    }
                }
                if (num2 >= text2.Length)
                {
                    break;
                }
                num = text2.IndexOf('{', num2);
            }
        }
        return text2;
    }

    public static string RemoveSection(string text, string item)
    {
        if (text == null || item == null)
        {
            return text;
        }
        // If the start marker is missing, the text is returned unchanged. If there is no end
        // marker, everything from the start marker on is dropped. Otherwise the text from the
        // start marker through the end marker and one more character, clamped to the end, is cut
        // out.
        int num = text.IndexOf(string.Format(StringResolver.Lookup(966173886), item));
        if (num == -1)
        {
            return text;
        }
        string oldValue = string.Format(StringResolver.Lookup(966173831), item);
        int num2 = text.IndexOf(oldValue, num);
        if (num2 == -1)
        {
            return text.Substring(0, num);
        }
        return text.Substring(0, num) + text.Substring(Math.Min(num2 + oldValue.Length + 1, text.Length));
    }

    public static string NextSequence(LicenseValidator2 a)
    {
        if (a == null)
        {
            throw new ArgumentNullException(StringResolver.Lookup(966173806));
        }
        // Returns the stored count, or 1 when none is stored, and stores that count plus one, so
        // calls give "1", "2", "3". The cast throws if the stored value is not a boxed int.
        object obj = a.GetCustomData()[StringResolver.Lookup(966173817)];
        int num;
        if (obj == null)
        {
            obj = 1;
            num = 1;
        }
        else
        {
            num = (int)obj;
            obj = num + 1;
        }
        a.GetCustomData()[StringResolver.Lookup(966173817)] = obj;
        return num.ToString();
    }
}
