/// <summary>
/// Converts between ColorSpaceKind values, the PdfName constants that stand for them, and the three
/// ColorSpaceFamily groups. TryGetColorSpace and ToDeviceSpace use the same eleven name-kind pairs,
/// so a kind converted to a name and back comes out unchanged.
/// </summary>
internal static class ColorSpaceExtensions
{
    /// <summary>
    /// Groups the eleven kinds into Device, CieBased and Special. Any other enum value, such as one
    /// cast from an out-of-range integer, throws ArgumentException.
    /// </summary>
    public static ColorSpaceFamily ToColorSpaceFamily(this ColorSpaceKind kind)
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
                throw new System.ArgumentException(string.Format("Unsupported colorspace: {0}", kind));
        }
    }

    /// <summary>
    /// Matches the name by comparing its GetItem() value with that of each known PdfName constant
    /// in turn. On a miss it returns false and leaves kind at DeviceGray, so callers must check the
    /// result rather than the out value.
    /// </summary>
    public static bool TryGetColorSpace(this PdfName name, out ColorSpaceKind kind)
    {
        // An out parameter must be assigned before any return, so DeviceGray acts only as a
        // placeholder here.
        kind = ColorSpaceKind.DeviceGray;

        if (name.GetItem() == PdfName.rwm.GetItem())
        {
            kind = ColorSpaceKind.DeviceGray;
        }
        else if (name.GetItem() == PdfName.rwo.GetItem())
        {
            kind = ColorSpaceKind.DeviceRGB;
        }
        else if (name.GetItem() == PdfName.rwl.GetItem())
        {
            kind = ColorSpaceKind.DeviceCMYK;
        }
        else if (name.GetItem() == PdfName.rtu.GetItem())
        {
            kind = ColorSpaceKind.CalGray;
        }
        else if (name.GetItem() == PdfName.rtv.GetItem())
        {
            kind = ColorSpaceKind.CalRGB;
        }
        else if (name.GetItem() == PdfName.sby.GetItem())
        {
            kind = ColorSpaceKind.Lab;
        }
        else if (name.GetItem() == PdfName.sat.GetItem())
        {
            kind = ColorSpaceKind.ICCBased;
        }
        else if (name.GetItem() == PdfName.sbh.GetItem())
        {
            kind = ColorSpaceKind.Indexed;
        }
        else if (name.GetItem() == PdfName.sfw.GetItem())
        {
            kind = ColorSpaceKind.Pattern;
        }
        else if (name.GetItem() == PdfName.shv.GetItem())
        {
            kind = ColorSpaceKind.Separation;
        }
        else if (name.GetItem() == PdfName.rwn.GetItem())
        {
            kind = ColorSpaceKind.DeviceN;
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Inverse of TryGetColorSpace: returns the PdfName constant for every listed kind, not only
    /// the device ones, and throws ArgumentException for values outside the eleven.
    /// </summary>
    public static PdfName ToDeviceSpace(this ColorSpaceKind kind)
    {
        switch (kind)
        {
            case ColorSpaceKind.DeviceGray:
                return PdfName.rwm;
            case ColorSpaceKind.DeviceRGB:
                return PdfName.rwo;
            case ColorSpaceKind.DeviceCMYK:
                return PdfName.rwl;
            case ColorSpaceKind.CalGray:
                return PdfName.rtu;
            case ColorSpaceKind.CalRGB:
                return PdfName.rtv;
            case ColorSpaceKind.Lab:
                return PdfName.sby;
            case ColorSpaceKind.ICCBased:
                return PdfName.sat;
            case ColorSpaceKind.Indexed:
                return PdfName.sbh;
            case ColorSpaceKind.Pattern:
                return PdfName.sfw;
            case ColorSpaceKind.Separation:
                return PdfName.shv;
            case ColorSpaceKind.DeviceN:
                return PdfName.rwn;
            default:
                throw new System.ArgumentException(string.Format("Unsupported colorspace: {0}", kind));
        }
    }
}
