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

internal sealed class DicomXmlReader
{
    internal static string GetString(XDocument document, uint tag)
    {
        return GetString(document, DicomDictionary.oax(tag));
    }

    internal static string GetString(XDocument document, string key)
    {
        if (document == null)
        {
            return StringResolver.Lookup(966230613);
        }

        if (key == null)
        {
            return StringResolver.Lookup(966230613);
        }

        var enumerable = from elem in document.Descendants(StringResolver.Lookup(966237569))
            where elem.Attribute(StringResolver.Lookup(966181732)).Value.Equals(key)
            select elem;
        // When several elements match, the last one in document order wins.
        if (enumerable.Count<XElement>() > 0)
        {
            return enumerable.Last<XElement>().Attribute(StringResolver.Lookup(966154271)).Value.Trim();
        }

        return StringResolver.Lookup(966230613);
    }

    internal static bool HasValue(XDocument document, uint tag)
    {
        return HasValue(document, DicomDictionary.oax(tag));
    }

    internal static bool HasValue(XDocument document, string key)
    {
        if (document == null)
        {
            return false;
        }

        if (key == null)
        {
            return false;
        }

        return (from elem in document.Descendants(StringResolver.Lookup(966237569))
            where elem.Attribute(StringResolver.Lookup(966181732)).Value.Equals(key)
            select elem).Count<XElement>() > 0;
    }

    internal static int GetInt32(XDocument document, uint tag, int defaultValue)
    {
        return GetInt32(document, DicomDictionary.oax(tag), defaultValue);
    }

    internal static int GetInt32(XDocument document, string key, int defaultValue)
    {
        string[] array;
        if (TryGetValues(document, key, out array))
        {
            // Parses with the invariant culture, so a malformed value throws rather than returning
            // the default.
            return Convert.ToInt32(array[array.Length - 1], CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    internal static double GetDouble(XDocument document, uint tag, double defaultValue)
    {
        return GetDouble(document, DicomDictionary.oax(tag), defaultValue);
    }

    internal static double GetDouble(XDocument document, string key, double defaultValue)
    {
        string[] array;
        if (TryGetValues(document, key, out array))
        {
            return Convert.ToDouble(array[array.Length - 1], CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    internal static float GetFloat(XDocument document, uint tag, float defaultValue)
    {
        return GetFloat(document, DicomDictionary.oax(tag), defaultValue);
    }

    internal static float GetFloat(XDocument document, string key, float defaultValue)
    {
        string[] array;
        if (TryGetValues(document, key, out array))
        {
            return Convert.ToSingle(array[array.Length - 1], CultureInfo.InvariantCulture);
        }

        return defaultValue;
    }

    internal static bool TryGetValues(XDocument document, string key, out string[] values)
    {
        values = null;
        if (document == null)
        {
            return false;
        }

        if (key == null)
        {
            return false;
        }

        var enumerable = from elem in document.Descendants(StringResolver.Lookup(966237569))
            where elem.Attribute(StringResolver.Lookup(966181732)).Value.Equals(key)
            select elem;
        if (enumerable.Count<XElement>() > 0)
        {
            string text = enumerable.Last<XElement>().Attribute(StringResolver.Lookup(966154271)).Value.Trim();
            // Multi-valued entries are backslash-separated. The typed getters use the last value.
            values = text.Split('\\');
            return true;
        }

        return false;
    }
}
