/// <summary>
/// Extension that maps an interned string's text to a render mode. The text is compared in turn
/// with eight string-table entries, and the first match wins.
/// </summary>
internal static class StatusMapper
{
    public static RenderMode ToStatus(this InternedString value)
    {
        string text = value.GetValue();
        if (text == null)
        {
            // Null text and text matching none of the entries both give Unknown.
            return RenderMode.Unknown;
        }

        // String equality here is ordinal and case-sensitive, so text differing only in case falls
        // through to Unknown.
        if (text == StringTable.GetString(873970591))
        {
            return RenderMode.Primary;
        }

        if (text == StringTable.GetString(873970672))
        {
            return RenderMode.Extended;
        }

        if (text == StringTable.GetString(873970661))
        {
            return RenderMode.Standard;
        }

        if (text == StringTable.GetString(873970645))
        {
            return RenderMode.Simple;
        }

        if (text == StringTable.GetString(873970630))
        {
            return RenderMode.Composite;
        }

        if (text == StringTable.GetString(873969717))
        {
            return RenderMode.Basic;
        }

        if (text == StringTable.GetString(873969700))
        {
            return RenderMode.ExtendedOverlay;
        }

        if (text == StringTable.GetString(873969688))
        {
            return RenderMode.PrimaryOverlay;
        }

        return RenderMode.Unknown;
    }
}
