/// <summary>
/// Holds seven colour settings on top of LayerProperties, named front, right, back, left, top, text
/// and edge. Each property only stores and returns its string field, with no parsing or validation,
/// so any string, including null, is accepted as given.
/// </summary>
internal sealed class ViewCubeSettings : LayerProperties
{
	private string frontColor;
	private string rightColor;
	private string backColor;
	private string leftColor;
	private string topColor;
	private string textColor;
	private string edgeColor;

	public ViewCubeSettings() : base()
	{
	}
	
	public string FrontColor
	{
		get { return this.frontColor; }
		set { this.frontColor = value; }
	}

	public string RightColor
	{
		get { return this.rightColor; }
		set { this.rightColor = value; }
	}

	public string BackColor
	{
		get { return this.backColor; }
		set { this.backColor = value; }
	}

	public string LeftColor
	{
		get { return this.leftColor; }
		set { this.leftColor = value; }
	}

	public string TopColor
	{
		get { return this.topColor; }
		set { this.topColor = value; }
	}

	public string TextColor
	{
		get { return this.textColor; }
		set { this.textColor = value; }
	}

	public string EdgeColor
	{
		get { return this.edgeColor; }
		set { this.edgeColor = value; }
	}
}
