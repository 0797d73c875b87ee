/// <summary>
/// Plain holder for a category, title, version, location and byte code.
/// </summary>
internal sealed class ImportedSourceInfo {
	public FormatVersion Category;
	public string Title;
	public string Version;
	public string Location;
	public byte Code;

	public ImportedSourceInfo() {
	}
}
