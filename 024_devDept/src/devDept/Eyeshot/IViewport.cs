using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A view of a workspace as callers outside the control see it: its camera, size, display mode
    /// and the mapping between screen and viewport pixels.
    /// </summary>
    public interface IViewport
    {
        Camera Camera { get; set; }

        Size Size { get; set; }

        displayType DisplayMode { get; set; }

        /// <summary>x, y, width and height of the viewport in pixels.</summary>
        int[] GetViewFrame();

        Point ScreenToViewport(Point screenPoint);

        Point ViewportToScreen(Point viewportPoint);

        void AdjustNearAndFarPlanes();
    }
}
