/*
 * A panel entry created with a null base argument that fills its parent and does nothing on
 * automatic invalidation.
 */
using System.Windows.Forms;

internal sealed class FillDockPanel : ConfigEntry
{
	public FillDockPanel() : base((dje_z7DJFA8JM6375MDG55RQGB4V7XYSA_ejd)null)
	{
		Dock = System.Windows.Forms.DockStyle.Fill;
	}

	protected internal override void OnAutomaticInvalidate()
	{
		// Empty override.
	}
}
