/// <summary>
/// Fetches three integer counts and one KeySchedule by calling EventLogger.GetInstance().Invoke
/// with a fixed number and string for each member. Each result is cast to the return type, so a
/// null or differently typed result throws at the cast.
/// </summary>
internal static class RuntimeLookups
{
    public static int LookupFirstCount()
    {
        return (int)EventLogger.GetInstance().Invoke(-735270092, "aZr3[779XQ", null);
    }

    public static int LookupSecondCount()
    {
        return (int)EventLogger.GetInstance().Invoke(-735270093, "N^,ru779XQ", null);
    }

    public static int LookupThirdCount()
    {
        return (int)EventLogger.GetInstance().Invoke(-735270099, ":I%96779XN", null);
    }

    public static KeySchedule LookupHandle()
    {
        return (KeySchedule)EventLogger.GetInstance().Invoke(-735270100, "RQs5,779XO", null);
    }
}
