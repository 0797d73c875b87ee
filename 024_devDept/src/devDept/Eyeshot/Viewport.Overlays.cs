using devDept.Eyeshot.Control;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The viewport's histogram and scale bar and its label switches.
    /// </summary>
    public partial class Viewport
    {
        private ScaleBar _scaleBar;

        public Histogram Histogram { get; set; }

        /// <summary>
        /// Gets or sets the scale bar drawn on the viewport, null for none.
        /// </summary>
        public ScaleBar ScaleBar
        {
            get { return _scaleBar; }
            set
            {
                _scaleBar = value;
                if (value != null)
                    value.Owner = this;
            }
        }

        /// <summary>
        /// Gets or sets whether the labels are shown.
        /// </summary>
        public bool ShowLabels { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the labels are sorted by depth before they are drawn.
        /// </summary>
        public bool SortLabels { get; set; }

        /// <summary>
        /// Gets the world length one pixel of the viewport spans at the camera target, across
        /// the screen.
        /// </summary>
        internal double GetWorldSizeOfPixel()
        {
            double[] m = GetModelViewProjection();
            Point3D target = Camera.Target;
            double cz = m[2] * target.X + m[6] * target.Y + m[10] * target.Z + m[14];
            double cw = m[3] * target.X + m[7] * target.Y + m[11] * target.Z + m[15];
            double[] inverse = Invert(m);
            Point3D left = Unproject(inverse, -1, 0, cz / cw);
            Point3D right = Unproject(inverse, 1, 0, cz / cw);

            return Size.Width > 0 ? left.DistanceTo(right) / Size.Width : 0;
        }
    }
}
