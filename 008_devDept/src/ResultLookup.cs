internal static class ResultLookup
{
    /// <summary>
    /// Tries the type itself first. Only if that fails is the record held by state looked up and
    /// its GetName() value tried. Returns false when the record is missing.
    /// </summary>
    public static bool TryResolveTarget(ComponentTypes type, ClipState state, out ColorSpaceKind colorSpace)
    {
        if (ResultHelper.fvn(type, out colorSpace))
            return true;

        if (!state.TryGetColorSpace(type, out ComponentRecord record))
            return false;

        if (ResultHelper.fvn(record.GetName(), out colorSpace))
            return true;

        return false;
    }
}
