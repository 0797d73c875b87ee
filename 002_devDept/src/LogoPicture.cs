using System.Windows.Forms;

/// <summary>
/// A picture box that, while it shows the hand cursor, lets native code handle some messages.
/// </summary>
internal sealed class LogoPicture : System.Windows.Forms.PictureBox
{
    public LogoPicture()
    {
    }

    /// <summary>
    /// Overrides <see cref="M:System.Windows.Forms.Control.WndProc(System.Windows.Forms.Message@)"/>.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        // Messages go to NativeMethods.hgq only while the hand cursor is shown; when it returns
        // true, base handling is skipped.
        if (this.Cursor == Cursors.Hand && NativeMethods.hgq(ref m)) {
            return;
        }
        base.WndProc(ref m);
    }
}
