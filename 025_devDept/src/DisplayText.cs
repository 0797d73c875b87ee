/// <summary>
/// A text of the licence dialog (status, support, footer ...) that is shown or hidden.
/// </summary>
internal sealed class DisplayText
{
    private bool visible;

    public void Set(bool Visible)
    {
        visible = Visible;
    }
}
