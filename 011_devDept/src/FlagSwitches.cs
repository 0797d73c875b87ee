/*
 * Maps six static switches onto FeatureFlags groups. ApplyFlags sets each three-flag group whose
 * switch is on, and ClearFlags clears each group whose switch is off; both always return true.
 */
#nullable disable
internal sealed class FlagSwitches
{
    public static bool OptionOne;
    public static bool EnableFirstFlags;
    public static bool EnableSecondFlags;
    public static bool OptionFour;
    public static bool OptionFive;
    public static bool EnableThirdFlags;

    public static bool ApplyFlags()
    {
        // The first and third switches touch the same three flags, and ufz is in every group. So
        // after ApplyFlags, ufz is true if any of the three switches is on.
        if (FlagSwitches.EnableFirstFlags)
        {
            FeatureFlags.ugb = FeatureFlags.uga = FeatureFlags.ufz = true;
        }
        if (FlagSwitches.EnableSecondFlags)
        {
            FeatureFlags.ufx = FeatureFlags.ugc = FeatureFlags.ufz = true;
        }
        if (FlagSwitches.EnableThirdFlags)
        {
            FeatureFlags.ugb = FeatureFlags.uga = FeatureFlags.ufz = true;
        }
        return true;
    }

    public static bool ClearFlags()
    {
        if (!FlagSwitches.EnableFirstFlags)
        {
            FeatureFlags.ugb = FeatureFlags.uga = FeatureFlags.ufz = false;
        }
        if (!FlagSwitches.EnableSecondFlags)
        {
            FeatureFlags.ufx = FeatureFlags.ugc = FeatureFlags.ufz = false;
        }
        if (!FlagSwitches.EnableThirdFlags)
        {
            FeatureFlags.ugb = FeatureFlags.uga = FeatureFlags.ufz = false;
        }
        return true;
    }
}
