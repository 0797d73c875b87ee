using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The content panel of the licence UI's sidebar pages (ImagePanel.contentPanel): a
/// double-buffered panel with a see-through background, so the page painted under it shows
/// through; ImagePanel's ParentContentPanel paints the page content itself.
/// </summary>
internal class HiddenPanel : Panel
{
	public HiddenPanel()
	{
		SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		BackColor = Color.Transparent;
	}
}
