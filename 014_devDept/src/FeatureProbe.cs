/*
 * Works out once, at type initialization, whether the type named by a StringTable entry can be
 * resolved, treating any exception as not available; IsAvailable returns that cached result.
 */
using System;

internal static class FeatureProbe
{
    private static readonly bool available = DetectType();

    private static bool DetectType()
    {
        try
        {
            return Type.GetType(StringTable.GetString(1542153172)) != null;
        }
        catch
        {
            return false;
        }
    }

    public static bool IsAvailable()
    {
        return available;
    }
}
