using System;

internal static class ColorSpaceFamilyLookup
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
        if (name.GetValue() == InternedString.ncb.GetValue() || name.GetValue() == StringTable.GetString(873913532))
            kind = ColorSpaceKind.DeviceGray;
        else if (name.GetValue() == InternedString.ncd.GetValue() || name.GetValue() == StringTable.GetString(873887493))
            kind = ColorSpaceKind.DeviceRGB;
        else if (name.GetValue() == InternedString.nca.GetValue() || name.GetValue() == StringTable.GetString(873887603))
            kind = ColorSpaceKind.DeviceCMYK;
        else if (name.GetValue() == InternedString.mzj.GetValue())
            kind = ColorSpaceKind.CalGray;
        else if (name.GetValue() == InternedString.mzk.GetValue())
            kind = ColorSpaceKind.CalRGB;
        else if (name.GetValue() == InternedString.nhq.GetValue())
            kind = ColorSpaceKind.Lab;
        else if (name.GetValue() == InternedString.ngk.GetValue())
            kind = ColorSpaceKind.ICCBased;
        else if (name.GetValue() == InternedString.ngy.GetValue() || name.GetValue() == StringTable.GetString(873913508))
            kind = ColorSpaceKind.Indexed;
        else if (name.GetValue() == InternedString.nlm.GetValue())
            kind = ColorSpaceKind.Pattern;
        else if (name.GetValue() == InternedString.nnl.GetValue())
            kind = ColorSpaceKind.Separation;
        else if (name.GetValue() == InternedString.ncc.GetValue())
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
