using System.Windows.Forms;

internal sealed class BufferedListView : ListView
{
    public BufferedListView()
    {
        // Double buffering paints off-screen first, which avoids flicker when the list redraws.
        this.DoubleBuffered = true;
    }
}
