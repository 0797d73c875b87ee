using System;

internal static class GlyphLookup
{
    /// <summary>
    /// Sorts every kind into Device, CIE-based or Special. Any value not listed throws, so a new
    /// ColorSpaceKind needs a case here and in ToPdfName.
    /// </summary>
    public static ColorSpaceFamily GetColorSpaceFamily(this ColorSpaceKind kind)
    {
        switch (kind)
        {
            case ColorSpaceKind.DeviceGray:
            case ColorSpaceKind.DeviceRGB:
            case ColorSpaceKind.DeviceCMYK:
                return ColorSpaceFamily.Device;

            case ColorSpaceKind.CalGray:
            case ColorSpaceKind.CalRGB:
            case ColorSpaceKind.Lab:
            case ColorSpaceKind.ICCBased:
                return ColorSpaceFamily.CieBased;

            case ColorSpaceKind.Indexed:
            case ColorSpaceKind.Pattern:
            case ColorSpaceKind.Separation:
            case ColorSpaceKind.DeviceN:
                return ColorSpaceFamily.Special;

            default:
                throw new ArgumentException(string.Format(StringTable.GetString(873887521), kind));
        }
    }

    public static bool TryGetColorSpace(this InternedString name, out ColorSpaceKind kind)
    {
        // Preset so the out value is defined on every path. A false return also leaves DeviceGray,
        // so callers must test the result.
        kind = ColorSpaceKind.DeviceGray;

        // The first match wins. Gray, RGB, CMYK and Indexed also accept a second spelling from the
        // string table; the other kinds match only their interned name.
        if (name.__n35b49398c8deed77254ffb79() == InternedString.ncb.__n35b49398c8deed77254ffb79() || name.__n35b49398c8deed77254ffb79() == StringTable.GetString(873913532))
            kind = ColorSpaceKind.DeviceGray;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.ncd.__n35b49398c8deed77254ffb79() || name.__n35b49398c8deed77254ffb79() == StringTable.GetString(873887493))
            kind = ColorSpaceKind.DeviceRGB;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.nca.__n35b49398c8deed77254ffb79() || name.__n35b49398c8deed77254ffb79() == StringTable.GetString(873887603))
            kind = ColorSpaceKind.DeviceCMYK;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.mzj.__n35b49398c8deed77254ffb79())
            kind = ColorSpaceKind.CalGray;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.mzk.__n35b49398c8deed77254ffb79())
            kind = ColorSpaceKind.CalRGB;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.nhq.__n35b49398c8deed77254ffb79())
            kind = ColorSpaceKind.Lab;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.ngk.__n35b49398c8deed77254ffb79())
            kind = ColorSpaceKind.ICCBased;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.ngy.__n35b49398c8deed77254ffb79() || name.__n35b49398c8deed77254ffb79() == StringTable.GetString(873913508))
            kind = ColorSpaceKind.Indexed;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.nlm.__n35b49398c8deed77254ffb79())
            kind = ColorSpaceKind.Pattern;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.nnl.__n35b49398c8deed77254ffb79())
            kind = ColorSpaceKind.Separation;
        else if (name.__n35b49398c8deed77254ffb79() == InternedString.ncc.__n35b49398c8deed77254ffb79())
            kind = ColorSpaceKind.DeviceN;
        else
            return false;

        return true;
    }

    /// <summary>
    /// Returns only the primary interned name. Round-tripping through TryGetColorSpace gives back
    /// the same kind, but the second spellings are never produced.
    /// </summary>
    public static InternedString ToPdfName(this ColorSpaceKind kind)
    {
        switch (kind)
        {
            case ColorSpaceKind.DeviceGray:
                return InternedString.ncb;
            case ColorSpaceKind.DeviceRGB:
                return InternedString.ncd;
            case ColorSpaceKind.DeviceCMYK:
                return InternedString.nca;
            case ColorSpaceKind.CalGray:
                return InternedString.mzj;
            case ColorSpaceKind.CalRGB:
                return InternedString.mzk;
            case ColorSpaceKind.Lab:
                return InternedString.nhq;
            case ColorSpaceKind.ICCBased:
                return InternedString.ngk;
            case ColorSpaceKind.Indexed:
                return InternedString.ngy;
            case ColorSpaceKind.Pattern:
                return InternedString.nlm;
            case ColorSpaceKind.Separation:
                return InternedString.nnl;
            case ColorSpaceKind.DeviceN:
                return InternedString.ncc;
            default:
                throw new ArgumentException(string.Format(StringTable.GetString(873887521), kind));
        }
    }
}
