using System.Windows.Forms;

internal sealed class FillPanel : ThemedUserControl
{
    public FillPanel() : base((LicenseItem)null)
    {
        Dock = DockStyle.Fill;
    }

    protected internal override void OnNotSupported()
    {
    }
}
