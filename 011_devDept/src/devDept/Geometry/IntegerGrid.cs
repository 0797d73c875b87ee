using System;

namespace devDept.Geometry
{
    /// <summary>
    /// Square integer grid laid over the box min-max: the longer side of the box spans
    /// resolution cells and both axes share the scale, so coordinates snapped to the grid can be
    /// compared and intersected exactly.
    /// </summary>
    public class IntegerGrid
    {
        private readonly Point2D min;
        private readonly double scale;

        public IntegerGrid(int resolution, Point2D min, Point2D max)
        {
            this.min = new Point2D(min.X, min.Y);
            double side = Math.Max(max.X - min.X, max.Y - min.Y);
            // A box without extent still gets a usable scale: one world unit per cell.
            scale = side > 0 ? resolution / side : 1;
            GridMin = new System.Drawing.Point(0, 0);
            GridMax = new System.Drawing.Point((int)Math.Round((max.X - min.X) * scale), (int)Math.Round((max.Y - min.Y) * scale));
        }

        /// <summary>
        /// Grid cells per world unit.
        /// </summary>
        public double Scale => scale;

        /// <summary>
        /// Grid coordinates of the box minimum.
        /// </summary>
        public System.Drawing.Point GridMin { get; }

        /// <summary>
        /// Grid coordinates of the box maximum.
        /// </summary>
        public System.Drawing.Point GridMax { get; }

        /// <summary>
        /// The grid cell nearest to the world point.
        /// </summary>
        public void ScaleToGrid(double x, double y, out long gridX, out long gridY)
        {
            gridX = (long)Math.Round((x - min.X) * scale);
            gridY = (long)Math.Round((y - min.Y) * scale);
        }

        /// <summary>
        /// The grid cell nearest to the world point.
        /// </summary>
        public void ScaleToGrid(double x, double y, out int gridX, out int gridY)
        {
            ScaleToGrid(x, y, out long lx, out long ly);
            gridX = (int)lx;
            gridY = (int)ly;
        }

        /// <summary>
        /// The world point of the grid cell.
        /// </summary>
        public void ScaleToWorld(long gridX, long gridY, out double x, out double y)
        {
            x = min.X + gridX / scale;
            y = min.Y + gridY / scale;
        }
    }
}
