    /// <summary>
    /// Copies a Point3D and hides X and Y with readonly fields holding start and end widths
    /// (default 0); access through a Point3D reference still sees the base coordinates.
    /// </summary>
    internal sealed class WeightedPoint3D : devDept.Geometry.Point3D
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public new readonly double X;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public new readonly double Y;

        public WeightedPoint3D(devDept.Geometry.Point3D p, double startWidth = 0.0, double endWidth = 0.0)
            : base(p)
        {
            this.X = startWidth;
            this.Y = endWidth;
        }
    }
