/// <summary>
/// Pairs a command node's name with its first string, as title and description.
/// </summary>
internal sealed class MetadataEntry
{
	public string title;

	public string description;

	public MetadataEntry(CommandNode node)
	{
		title = node.Name;
		description = node.GetString(0);
	}
}
