using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The magnifying glass: its size in pixels, the magnification, whether line weights are
    /// magnified too and its offset from the mouse.
    /// </summary>
    public class MagnifyingGlassSettings
    {
        public MagnifyingGlassSettings()
            : this(new Size(200, 200), 2, false, new Point(0, 0))
        {
        }

        public MagnifyingGlassSettings(Size size, double factor, bool scaleLineWeight, Point offset)
        {
            Size = size;
            Factor = factor;
            ScaleLineWeight = scaleLineWeight;
            Offset = offset;
        }

        public Size Size { get; set; }

        public double Factor { get; set; }

        public bool ScaleLineWeight { get; set; }

        public Point Offset { get; set; }


        /// <summary>
        /// Gets whether the glass is hidden, as while the mouse is over a toolbar or another overlay.
        /// </summary>
        internal bool Hidden { get; private set; }

        /// <summary>
        /// Gets the mouse position, in control pixels, the glass is centered on (before <see cref="Offset"/>).
        /// </summary>
        internal Point MouseLocation { get; private set; }

        internal void SetHidden(bool hidden)
        {
            Hidden = hidden;
        }

        /// <summary>
        /// Moves the glass to the mouse position; returns whether it moved, so the scene needs a repaint.
        /// </summary>
        internal bool MoveTo(System.Windows.Forms.Control control, Point mouseLocation)
        {
            if (MouseLocation == mouseLocation)
                return false;

            MouseLocation = mouseLocation;
            return true;
        }
    }
}
