/*
 * Looks up DICOM attribute values in an XDocument. Elements with a StringTable-supplied name are
 * filtered by comparing one attribute with the tag string, and the value attribute of the last
 * match is used. TryGetValues trims that value and splits it at backslashes, the DICOM separator
 * for multiple values. The typed getters convert the last piece using the invariant culture. A
 * null document or tag gives false, the default, or the StringTable fallback string instead of
 * throwing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;

/// <summary>
/// The uint overloads convert the tag with DicomDictionary.FormatTag and pass it to the string
/// overloads.
/// </summary>
internal sealed class DicomXmlLookup
{
    internal static string FindAttributeValue(XDocument xmlDocument, uint dicomTag)
    {
        return FindAttributeValue(xmlDocument, DicomDictionary.FormatTag(dicomTag));
    }

    internal static string FindAttributeValue(XDocument xmlDocument, string dicomTag)
    {
        var tag = dicomTag;
        // A null document and a null tag both return the same fallback string used when no element
        // matches.
        if (xmlDocument == null) return StringTable.GetString(873980087);
        if (tag == null) return StringTable.GetString(873980087);

        // Get the value of the last instance of this tag
        var instances = from element in xmlDocument.Descendants(StringTable.GetString(873980163))
            where element.Attribute(StringTable.GetString(873979977)).Value.Equals(tag)
            select element;

        // The query runs here, once for Any() and again for Last(). An element of the searched
        // name that lacks the compared attribute makes Attribute return null, and reading Value
        // then throws.
        return instances.Any() ? instances.Last().Attribute(StringTable.GetString(873801395)).Value.Trim() : StringTable.GetString(873980087);
    }

    internal static bool ContainsTag(XDocument xmlDocument, uint dicomTag)
    {
        return ContainsTag(xmlDocument, DicomDictionary.FormatTag(dicomTag));
    }

    internal static bool ContainsTag(XDocument xmlDocument, string dicomTag)
    {
        var tag = dicomTag;
        if (xmlDocument == null) return false;
        if (tag == null) return false;

        var instances = from element in xmlDocument.Descendants(StringTable.GetString(873980163))
            where element.Attribute(StringTable.GetString(873979977)).Value.Equals(tag)
            select element;

        return instances.Count() > 0;
    }

    internal static int GetInt(XDocument xmlDocument, uint dicomTag, int defaultValue)
    {
        return GetInt(xmlDocument, DicomDictionary.FormatTag(dicomTag), defaultValue);
    }

    internal static int GetInt(XDocument xmlDocument, string dicomTag, int defaultValue)
    {
        if (TryGetValues(xmlDocument, dicomTag, out var parts))
        {
            // Only the last piece is converted, so "512\256" gives 256. A piece that does not
            // parse throws from Convert.ToInt32; defaultValue is returned only when no value was
            // found.
            return Convert.ToInt32(parts[parts.Length - 1], CultureInfo.InvariantCulture);
        }
        else
        {
            return defaultValue;
        }
    }

    internal static double GetDouble(XDocument xmlDocument, uint dicomTag, double defaultValue)
    {
        return GetDouble(xmlDocument, DicomDictionary.FormatTag(dicomTag), defaultValue);
    }

    internal static double GetDouble(XDocument xmlDocument, string dicomTag, double defaultValue)
    {
        if (TryGetValues(xmlDocument, dicomTag, out var parts))
        {
            // Same rule for doubles: "0.5\0.75" gives 0.75, read with '.' as the decimal separator
            // whatever the current culture.
            return Convert.ToDouble(parts[parts.Length - 1], CultureInfo.InvariantCulture);
        }
        else
        {
            return defaultValue;
        }
    }

    internal static float GetFloat(XDocument xmlDocument, uint dicomTag, float defaultValue)
    {
        return GetFloat(xmlDocument, DicomDictionary.FormatTag(dicomTag), defaultValue);
    }

    internal static float GetFloat(XDocument xmlDocument, string dicomTag, float defaultValue)
    {
        if (TryGetValues(xmlDocument, dicomTag, out var parts))
        {
            // Converts the last piece as a float with the invariant culture; a bad piece throws
            // rather than returning defaultValue.
            return Convert.ToSingle(parts[parts.Length - 1], CultureInfo.InvariantCulture);
        }
        else
        {
            return defaultValue;
        }
    }

    internal static bool TryGetValues(XDocument xmlDocument, string dicomTag, out string[]? strings)
    {
        var tag = dicomTag;
        // strings stays null whenever the method returns false.
        strings = null;
        if (xmlDocument == null) return false;
        if (tag == null) return false;

        // Every element of that name in the document is searched.
        var instances = from element in xmlDocument.Descendants(StringTable.GetString(873980163))
            where element.Attribute(StringTable.GetString(873979977)).Value.Equals(tag)
            select element;

        if (instances.Count() > 0)
        {
            var parts = instances.Last().Attribute(StringTable.GetString(873801395)).Value.Trim();
            // Split keeps empty pieces: after trimming, "1\2\" ends in an empty piece, and
            // converting that piece in a typed getter throws.
            strings = parts.Split('\\');
            return true;
        }
        else
        {
            return false;
        }
    }
}
