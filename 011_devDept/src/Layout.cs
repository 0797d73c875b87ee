/// <summary>
/// Groups a VersionInfo and a CharBuffer; neither field is initialised here.
/// </summary>
internal sealed class Layout
{
	public VersionInfo Info;

	public CharBuffer Cache;
}
