/// <summary>
/// Mutable record linking a Source and a Target ShaderParams under a string Label.
/// </summary>
internal sealed class LinkRecord3
{
	public ShaderParams Source;
	public string Label;
	public ShaderParams Target;
}
