/// <summary>
/// Static descriptor for one action: fixed weight 0xC, optional weight 0, visible and enabled, with
/// a NamedHandler that pairs a resource-string name with ApplyDescriptor.
/// </summary>
internal static class ActionDescriptors
{
    public static readonly byte Weight = 0xC;
    public static readonly byte? OptionalWeight = 0;
    static readonly bool isHidden = false;
    static readonly bool isEnabled = true;
    static readonly NamedHandler descriptor = new NamedHandler(ResourceStrings.GetString(984707434), ApplyDescriptor);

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
    /// Its only effect is to empty the item index's primary buffer, discarding any queued operands.
    /// </summary>
    public static void ApplyDescriptor(ItemIndex a)
    {
        a.GetPrimaryBuffer().Clear();
    }
}
