using devDept.Eyeshot;
using System.Drawing;

internal sealed class RenderSizeParams : RenderParams {
    /// <summary>
    /// Size to render at
    /// </summary>
    private Size size;
    public RenderSizeParams(devDept.Eyeshot.Environment environment, Viewport viewport) : base(environment, viewport) {
    }

    /// <summary>
    /// Gets the size to render at
    /// </summary>
    public Size GetRenderSize() {
        // Size is a struct, so callers get a copy; it stays 0 by 0 until SetRenderSize is called.
        return size;
    }

    /// <summary>
    /// Sets the size to render at
    /// </summary>
    public void SetRenderSize(Size to) {
        size = to;
    }
}
