/// <summary>
/// Looks up a font file by name.
/// </summary>
internal interface IResourceLocator
{
	FontFile Lookup(string name);
}
