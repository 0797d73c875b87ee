/// <summary>
/// Hidden, enabled command descriptor whose handler turns four queued numbers into one curve
/// appended to the last item.
/// </summary>
internal static class LineDrawingCommands
{
    public static readonly byte Weight = 0x1F;
    public static readonly byte? OptionalWeight = null;
    static readonly bool isHidden = true;
    static readonly bool isEnabled = true;
    static readonly NamedHandler descriptor = new NamedHandler(ResourceStrings.GetString(984688450), DrawRectangleSegments);

    public static bool GetIsHidden()
    {
        return isHidden;
    }

    public static bool GetIsEnabled()
    {
        return isEnabled;
    }

    public static NamedHandler GetDescriptor()
    {
        return descriptor;
    }

    /// <summary>
    /// Expects at least four queued operands and at least one item. From current point (10, 20)
    /// with operands 1, 2, 3, 4, the control points are (11, 20) and (13, 23) and the end is (13,
    /// 27). That end becomes the new current point before the buffer is cleared.
    /// </summary>
    public static void DrawRectangleSegments(ItemIndex a)
    {
        double b, c, d, e, f, g;
        double i = a.GetPrimaryBuffer().Dequeue();
        double j = a.GetPrimaryBuffer().Dequeue();
        double l = a.GetPrimaryBuffer().Dequeue();
        double m = a.GetPrimaryBuffer().Dequeue();
        b = a.GetCurrentItem().GetX() + i;
        c = a.GetCurrentItem().GetY();
        d = b + j;
        e = c + l;
        f = d;
        g = e + m;
        a.GetItems()[a.GetItems().Count - 1].CurveTo(b, c, d, e, f, g);
        a.SetCurrentItem(new Point2D2(f, g));
        a.GetPrimaryBuffer().Clear();
    }
}
