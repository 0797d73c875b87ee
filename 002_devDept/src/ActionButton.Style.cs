using System.Drawing;

internal partial class ActionButton
{
	private ImageStyle subStyle;

	/// <summary>
	/// Theme style whose colour fills a primary button; null goes back to the system highlight.
	/// </summary>
	public ImageStyle SubStyle
	{
		get { return subStyle; }
		set
		{
			subStyle = value;
			accentColor = value != null ? value.Color : SystemColors.Highlight;
			Invalidate();
		}
	}
}
