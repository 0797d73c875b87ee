/// <summary>
/// Holds a mutable title and description that start with fixed non-empty defaults; the setters
/// accept any value.
/// </summary>
internal abstract class NamedSettingsBase : IndexedItem
{
	private string title = "devDept";

	private string description = "www.devdept.com";

	public string GetTitle()
	{
		return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public string GetDescription()
	{
		return description;
	}

	public void SetDescription(string value)
	{
		description = value;
	}
}
