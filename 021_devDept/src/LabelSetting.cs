/// <summary>
/// Holds a string and a boolean, both given to the constructor, each readable and replaceable
/// through its own get and set pair.
/// </summary>
internal sealed class LabelSetting
{
	private string label;

	private bool enabled;

	public LabelSetting(string Attribute, bool ExcludeFromLegendScreenCapture)
	{
		this.SetLabel(Attribute);
		this.SetEnabled(ExcludeFromLegendScreenCapture);
	}

	public string GetLabel()
	{
		return this.label;
	}

	public void SetLabel(string value)
	{
		this.label = value;
	}

	public bool GetEnabled()
	{
		return this.enabled;
	}

	public void SetEnabled(bool value)
	{
		this.enabled = value;
	}
}
