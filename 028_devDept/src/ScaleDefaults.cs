/// <summary>
/// Holds static defaults: a slot value of 12 in plain and nullable form, two flags that are false,
/// and a named Command whose callback is ApplyScale.
/// </summary>
internal static class ScaleDefaults
{
    public static readonly byte DefaultSlot = 12;

    public static readonly System.Nullable<byte> NullableSlot = 12;

    private static readonly bool legacyFlag = false;
    private static readonly bool compatFlag = false;

    private static readonly Command scaleOperation = new Command(StringResolver.GetString(-436586239), ApplyScale);

    public static bool GetLegacyFlag()
    {
        return legacyFlag;
    }

    public static bool GetCompatFlag()
    {
        return compatFlag;
    }

    public static Command GetScaleOperation()
    {
        return scaleOperation;
    }

    public static void ApplyScale(DragContext context)
    {
        double oldValue = context.iwd().wpv();
        double newValue = context.iwd().wpv() / oldValue;
        context.iwd().wpx(newValue);
    }
}
