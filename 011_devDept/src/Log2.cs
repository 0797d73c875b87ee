/*
 * Holds process-wide settings as public static fields that any code can read or change. These are
 * 46 boolean flags that all start true, integer and seed settings, a prefix, six StreamWriter
 * slots that start null, and label strings loaded from StringResources when the type is first
 * used. Several labels are built by joining a shared prefix resource to an earlier label.
 */
using System;
using System.IO;
internal static class Log2 {
    public static bool FeatureFlag01 = true;
    public static bool FeatureFlag02 = true;
    public static bool FeatureFlag03 = true;
    public static bool FeatureFlag04 = true;
    public static bool FeatureFlag05 = true;
    public static bool FeatureFlag06 = true;
    public static bool FeatureFlag07 = true;
    public static bool FeatureFlag08 = true;
    public static bool FeatureFlag09 = true;
    public static bool FeatureFlag10 = true;
    public static bool FeatureFlag11 = true;
    public static bool FeatureFlag12 = true;
    public static bool FeatureFlag13 = true;
    public static bool FeatureFlag14 = true;
    public static bool FeatureFlag15 = true;
    public static bool FeatureFlag16 = true;
    public static bool FeatureFlag17 = true;
    public static bool FeatureFlag18 = true;
    public static bool FeatureFlag19 = true;
    public static bool FeatureFlag20 = true;
    public static bool FeatureFlag21 = true;
    public static bool FeatureFlag22 = true;
    public static bool FeatureFlag23 = true;
    public static bool FeatureFlag24 = true;
    public static bool FeatureFlag25 = true;
    public static bool FeatureFlag26 = true;
    public static bool FeatureFlag27 = true;
    public static bool FeatureFlag28 = true;
    public static bool FeatureFlag29 = true;
    public static bool FeatureFlag30 = true;
    public static bool FeatureFlag31 = true;
    public static bool FeatureFlag32 = true;
    public static bool FeatureFlag33 = true;
    public static bool FeatureFlag34 = true;
    public static bool FeatureFlag35 = true;
    public static bool FeatureFlag36 = true;
    public static bool FeatureFlag37 = true;
    public static bool FeatureFlag38 = true;
    public static bool FeatureFlag39 = true;
    public static bool FeatureFlag40 = true;
    public static bool FeatureFlag41 = true;
    public static bool FeatureFlag42 = true;
    public static bool FeatureFlag43 = true;
    public static bool FeatureFlag44 = true;
    public static bool FeatureFlag45 = true;
    public static bool FeatureFlag46 = true;
    /// <summary>
    /// Each GetString call in these initializers runs during type initialization, so a failure
    /// there surfaces as TypeInitializationException on the first access to any Log2 member, and
    /// the type stays unusable afterwards.
    /// </summary>
    public static System.String LabelText00 = StringResources.GetString(922927753);
    /// <summary>
    /// The depth settings are plain ints, and nothing here keeps MinDepth below DefaultDepth.
    /// </summary>
    public static int DefaultDepth = 8;
    public static int MinDepth = 2;
    public static int StepSize = 1;
    public static int Scale = 1;
    /// <summary>
    /// SeedValue is a ulong, unlike the other numeric settings, which are int.
    /// </summary>
    public static ulong SeedValue = 200809;
    public static int TimeoutMs = 700;
    public static string Prefix = string.Empty;
    /// <summary>
    /// No writer is opened here; code that writes through these must first assign one and must
    /// handle null until then.
    /// </summary>
    public static System.IO.StreamWriter LogWriter1 = null;
    public static System.IO.StreamWriter LogWriter2 = null;
    public static System.IO.StreamWriter LogWriter3 = null;
    public static System.IO.StreamWriter LogWriter4 = null;
    public static System.IO.StreamWriter LogWriter5 = null;
    public static System.IO.StreamWriter LogWriter6 = null;
    public static System.String LabelText01 = StringResources.GetString(922927436);
    public static System.String LabelText02 = StringResources.GetString(922927426);
    public static System.String LabelText03 = StringResources.GetString(922927417);
    public static System.String LabelText04 = StringResources.GetString(922927409);
    public static System.String LabelText05 = StringResources.GetString(922927399);
    public static System.String LabelText06 = StringResources.GetString(922927389);
    public static System.String LabelText07 = StringResources.GetString(923259284);
    public static System.String LabelText08 = StringResources.GetString(922927380);

    public static System.String LabelText09 = StringResources.GetString(922927370);
    public static System.String LabelText10 = StringResources.GetString(922927360);
    public static System.String LabelText11 = StringResources.GetString(923153331);
    public static System.String LabelText12 = StringResources.GetString(922927351);

    /// <summary>
    /// Static initializers run in the order written, so LabelText02 is already set here. If a
    /// composed label were moved above the label it uses, it would read null, and string plus null
    /// yields just the prefix with no error.
    /// </summary>
    public static System.String LabelText13 = StringResources.GetString(923200562) + LabelText02;

    public static System.String LabelText14 = StringResources.GetString(922927341);

    public static System.String LabelText15 = StringResources.GetString(923200562) + LabelText06;

    public static System.String LabelText16 = StringResources.GetString(923200562) + LabelText03;
    /// <summary>
    /// This uses the same prefix and label as LabelText16, so both hold equal strings; LabelText18
    /// likewise equals LabelText13.
    /// </summary>
    public static System.String LabelText17 = StringResources.GetString(923200562) + LabelText03;
    public static System.String LabelText18 = StringResources.GetString(923200562) + LabelText02;

    public static System.String LabelText19 = StringResources.GetString(923200562) + LabelText07;
    public static System.String LabelText20 = StringResources.GetString(923200562) + LabelText11;

    /// <summary>
    /// LabelText21 and LabelText22 use different prefix resources from the one shared above.
    /// </summary>
    public static System.String LabelText21 = StringResources.GetString(922927332) + LabelText12;

    public static System.String LabelText22 = StringResources.GetString(922909987) + LabelText10;

    /// <summary>
    /// LabelText23 to LabelText25 are loaded alone, without a prefix.
    /// </summary>
    public static System.String LabelText23 = StringResources.GetString(922927322);
    public static System.String LabelText24 = StringResources.GetString(922927312);
    public static System.String LabelText25 = StringResources.GetString(922927300);
}
