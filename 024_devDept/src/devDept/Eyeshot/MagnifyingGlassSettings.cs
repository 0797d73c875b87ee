using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The magnifying glass: its size in pixels, the magnification, whether line weights are
    /// magnified too and its offset from the mouse.
    /// </summary>
    public partial class MagnifyingGlassSettings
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
        /// Set while the mouse is over a toolbar or another overlay: the glass then stands still
        /// and the plain cursor is shown.
        /// </summary>
        internal bool Locked { get; set; }

        internal bool IsLocked()
        {
            return Locked;
        }

        /// <summary>
        /// True when any setting differs from <paramref name="defaults"/>.
        /// </summary>
        internal bool ShouldSerialize(MagnifyingGlassSettings defaults)
        {
            return Size != defaults.Size || Factor != defaults.Factor || ScaleLineWeight != defaults.ScaleLineWeight || Offset != defaults.Offset;
        }

        /// <summary>
        /// Releases what the glass holds for drawing; its settings hold no graphics resources of their own.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Whether the surface read back from the scene changed since the glass last took it.
        /// </summary>
        internal bool BufferChanged { get; private set; }

        /// <summary>
        /// The mouse position, in control coordinates, the glass is centered on.
        /// </summary>
        internal Point Location { get; private set; }

        internal void SetBufferChanged(bool changed)
        {
            BufferChanged = changed;
        }

        /// <summary>
        /// Moves the glass to the mouse position before the workspace draws it again.
        /// </summary>
        internal void PerformPreliminaryOperations(System.Windows.Forms.Control workspace, Point location)
        {
            Location = location;
            workspace.Invalidate();
        }

        internal void SetHidden(bool hidden)
        {
            Locked = hidden;
        }

        /// <summary>
        /// Moves the glass to the mouse position; returns whether it moved, so the scene needs a repaint.
        /// </summary>
        internal bool MoveTo(System.Windows.Forms.Control control, Point mouseLocation)
        {
            if (Location == mouseLocation)
                return false;

            Location = mouseLocation;
            return true;
        }
    }
}
