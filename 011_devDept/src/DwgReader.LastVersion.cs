/// <summary>
/// The last format version a version check was asked about, moved unchanged out of DwgReader.cs:
/// the checks of CodeTables and TextUtilities record it.
/// </summary>
internal sealed partial class DwgReader
{
	public static FormatVersion LastVersion = FormatVersion.R_INVALID;
}
