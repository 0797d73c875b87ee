/// <summary>
/// Holds process-wide defaults as public static fields: 56 integer settings, all 1 except seven
/// zeros and the values 8 and 2, plus seven labels loaded from StringResources. None of the fields
/// is readonly, so an assignment anywhere changes the value for every later reader.
/// </summary>
internal sealed class DefaultSettings
{
	public static int DefaultSetting01 = 1;
	public static int DefaultSetting02 = 1;
	public static int DefaultSetting03 = 1;
	public static int DefaultSetting04 = 1;
	public static int DefaultSetting05 = 1;
	public static int DefaultSetting06 = 1;
	public static int DefaultSetting07 = 1;
	public static int DefaultSetting08 = 1;
	public static int DefaultSetting09 = 1;
	public static int DefaultSetting10 = 1;
	public static int DefaultSetting11 = 1;
	public static int DefaultSetting12 = 1;
	public static int DefaultSetting13 = 1;
	public static int DefaultSetting14 = 1;
	public static int DefaultSetting15 = 1;
	public static int DefaultSetting16 = 1;
	/// <summary>
	/// DefaultSetting17 is the first of the seven zero values; the others are 24, 25, 27, 28, 32
	/// and 48.
	/// </summary>
	public static int DefaultSetting17 = 0;
	public static int DefaultSetting18 = 1;
	public static int DefaultSetting19 = 1;
	public static int DefaultSetting20 = 1;
	public static int DefaultSetting21 = 1;
	public static int DefaultSetting22 = 1;
	public static int DefaultSetting23 = 1;
	public static int DefaultSetting24 = 0;
	public static int DefaultSetting25 = 0;
	public static int DefaultSetting26 = 1;
	/// <summary>
	/// Static initializers run in declaration order when the type is first used, so the string
	/// lookups happen then. An exception from a lookup surfaces as a TypeInitializationException on
	/// every access to this class.
	/// </summary>
	public static string DefaultLabel01 = StringResources.GetString(922927753);
	public static int DefaultSetting27 = 0;
	public static int DefaultSetting28 = 0;
	public static int DefaultSetting29 = 1;
	public static int DefaultSetting30 = 1;
	public static int DefaultSetting31 = 1;
	public static int DefaultSetting32 = 0;
	public static int DefaultSetting33 = 1;
	public static int DefaultSetting34 = 1;
	public static int DefaultSetting35 = 1;
	public static int DefaultSetting36 = 1;
	public static int DefaultSetting37 = 1;
	public static int DefaultSetting38 = 1;
	public static int DefaultSetting39 = 1;
	public static int DefaultSetting40 = 1;
	public static int DefaultSetting41 = 1;
	public static int DefaultSetting42 = 1;
	public static int DefaultSetting43 = 1;
	public static int DefaultSetting44 = 1;
	public static int DefaultSetting45 = 1;
	public static int DefaultSetting46 = 1;
	public static int DefaultSetting47 = 1;
	public static int DefaultSetting48 = 0;
	public static int DefaultSetting49 = 1;
	public static int DefaultSetting50 = 1;
	public static int DefaultSetting51 = 1;
	public static int DefaultSetting52 = 1;
	/// <summary>
	/// These six lookups run one after another in the same initialization, after every setting
	/// through DefaultSetting52 has been set.
	/// </summary>
	public static string DefaultLabel02 = StringResources.GetString(922927290);
	public static string DefaultLabel03 = StringResources.GetString(922927277);
	public static string DefaultLabel04 = StringResources.GetString(922927254);
	public static string DefaultLabel05 = StringResources.GetString(922927874);
	public static string DefaultLabel06 = StringResources.GetString(922927239);
	public static string DefaultLabel07 = StringResources.GetString(922927224);
	/// <summary>
	/// DefaultSetting53 and DefaultSetting54 are the only settings above 1.
	/// </summary>
	public static int DefaultSetting53 = 8;
	public static int DefaultSetting54 = 2;
	public static int DefaultSetting55 = 1;
	public static int DefaultSetting56 = 1;
}
