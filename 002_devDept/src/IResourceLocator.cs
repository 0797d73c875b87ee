/// <summary>
/// Resolves a name to a TrueTypeFont, so fonts can be found by name.
/// </summary>
internal interface IResourceLocator
{
	TrueTypeFont Lookup(string name);
}
