/// <summary>
/// Maps a ComponentTypes value's string to a unit type by exact, case-sensitive comparison against
/// eight resource strings, checked in order from user unit to US inch. A null string or any
/// unmatched text returns biz.Undefined.
/// </summary>
internal static class UnitNameExtensions
{
    public static biz ToUnitType(this ComponentTypes a)
    {
        string b = a.GetValue();
        if (b == null)
            return biz.Undefined;
        if (b == ResourceStrings.GetString(984648586))
            return biz.User;
        if (b == ResourceStrings.GetString(984648625))
            return biz.Foot;
        if (b == ResourceStrings.GetString(984648796))
            return biz.FootUs;
        if (b == ResourceStrings.GetString(984648780))
            return biz.Meter;
        if (b == ResourceStrings.GetString(984648771))
            return biz.Millimeter;
        if (b == ResourceStrings.GetString(984648812))
            return biz.Centimeter;
        if (b == ResourceStrings.GetString(984648733))
            return biz.Inch;
        if (b == ResourceStrings.GetString(984648713))
            return biz.InchUs;
        return biz.Undefined;
    }
}
