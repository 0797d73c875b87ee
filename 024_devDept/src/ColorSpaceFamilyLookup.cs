/*
 * Extension methods that translate between ColorSpaceKind values, their family grouping and
 * interned name keys. GetColorSpaceFamily and ToPdfName switch over the eleven kinds and throw
 * ArgumentException for any other value. TryGetColorSpace goes the other way, testing the name
 * against each kind's key in a fixed order. Passing ToPdfName's result back into TryGetColorSpace
 * gives the same kind, provided no earlier test in the chain matches the same text.
 */
using System;

internal static class ColorSpaceFamilyLookup
{
    public static ColorSpaceFamily GetColorSpaceFamily(this ColorSpaceKind kind)
    {
        // DeviceGray, DeviceRGB and DeviceCMYK form Device; CalGray, CalRGB, Lab and ICCBased form
        // CieBased; Indexed, Pattern, Separation and DeviceN form Special.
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

            // Reached only by values outside the eleven named members, such as an integer cast to
            // ColorSpaceKind; the message is a table string formatted with that value.
            default:
                throw new ArgumentException(string.Format(StringTable.GetString(873887521), kind));
        }
    }

    public static bool TryGetColorSpace(this InternedString name, out ColorSpaceKind kind)
    {
        // The out value is preset so it is always assigned, which means a false return still
        // leaves DeviceGray in it; callers must check the result rather than the kind.
        kind = ColorSpaceKind.DeviceGray;

        // DeviceGray, DeviceRGB, DeviceCMYK and Indexed each accept a second string from
        // StringTable besides their interned key; the other seven kinds accept only the key.
        if (name.GetValue() == InternedString.Key132.GetValue() || name.GetValue() == StringTable.GetString(873913532))
            kind = ColorSpaceKind.DeviceGray;
        else if (name.GetValue() == InternedString.Key134.GetValue() || name.GetValue() == StringTable.GetString(873887493))
            kind = ColorSpaceKind.DeviceRGB;
        else if (name.GetValue() == InternedString.Key131.GetValue() || name.GetValue() == StringTable.GetString(873887603))
            kind = ColorSpaceKind.DeviceCMYK;
        else if (name.GetValue() == InternedString.Key62.GetValue())
            kind = ColorSpaceKind.CalGray;
        else if (name.GetValue() == InternedString.Key63.GetValue())
            kind = ColorSpaceKind.CalRGB;
        else if (name.GetValue() == InternedString.Key277.GetValue())
            kind = ColorSpaceKind.Lab;
        else if (name.GetValue() == InternedString.Key245.GetValue())
            kind = ColorSpaceKind.ICCBased;
        else if (name.GetValue() == InternedString.Key259.GetValue() || name.GetValue() == StringTable.GetString(873913508))
            kind = ColorSpaceKind.Indexed;
        else if (name.GetValue() == InternedString.Key377.GetValue())
            kind = ColorSpaceKind.Pattern;
        else if (name.GetValue() == InternedString.Key428.GetValue())
            kind = ColorSpaceKind.Separation;
        else if (name.GetValue() == InternedString.Key133.GetValue())
            kind = ColorSpaceKind.DeviceN;
        else
            return false;

        // Every branch that matched falls through to here after setting kind.
        return true;
    }

    public static InternedString ToPdfName(this ColorSpaceKind kind)
    {
        // Each kind maps to exactly one key, the same key TryGetColorSpace tests first in that
        // kind's branch.
        switch (kind)
        {
            case ColorSpaceKind.DeviceGray:
                return InternedString.Key132;
            case ColorSpaceKind.DeviceRGB:
                return InternedString.Key134;
            case ColorSpaceKind.DeviceCMYK:
                return InternedString.Key131;
            case ColorSpaceKind.CalGray:
                return InternedString.Key62;
            case ColorSpaceKind.CalRGB:
                return InternedString.Key63;
            case ColorSpaceKind.Lab:
                return InternedString.Key277;
            case ColorSpaceKind.ICCBased:
                return InternedString.Key245;
            case ColorSpaceKind.Indexed:
                return InternedString.Key259;
            case ColorSpaceKind.Pattern:
                return InternedString.Key377;
            case ColorSpaceKind.Separation:
                return InternedString.Key428;
            case ColorSpaceKind.DeviceN:
                return InternedString.Key133;
            default:
                throw new ArgumentException(string.Format(StringTable.GetString(873887521), kind));
        }
    }
}
