using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Triangulation
{
    /// <summary>
    /// A vertex being triangulated: its point and its position on the integer screen grid that
    /// spans the triangulation's bounding square (brMin to brMin + brRange, gridSize cells a side).
    /// Grid positions decide duplicates and point-in-triangle tests; the point is what the mesh gets.
    /// </summary>
    internal class TriangulationVertex
    {
        public Point3D Position;
        public int ScreenX;
        public int ScreenY;
        public int SourceIndex;

        /// <summary>
        /// Points inserted along an edge that ends at this vertex when the edge was split; null until
        /// the first split.
        /// </summary>
        public LinkedList<Point3D> PointChain;

        /// <summary>
        /// A vertex at a point; its grid position is the point's place in the bounding square,
        /// rounded to the nearest cell.
        /// </summary>
        public TriangulationVertex(Point3D position, Point3D brMin, Size2D brRange, int gridSize)
        {
            Position = position;
            ScreenX = (int)System.Math.Round((position.X - brMin.X) / brRange.X * gridSize);
            ScreenY = (int)System.Math.Round((position.Y - brMin.Y) / brRange.Y * gridSize);
        }

        /// <summary>
        /// A vertex at a grid position (such as a corner of the bounding square); its point is the
        /// grid position taken back to model coordinates.
        /// </summary>
        public TriangulationVertex(int screenX, int screenY, Point3D brMin, Size2D brRange, int gridSize)
        {
            ScreenX = screenX;
            ScreenY = screenY;
            Position = new Point3D(brMin.X + (double)screenX / gridSize * brRange.X, brMin.Y + (double)screenY / gridSize * brRange.Y);
        }
    }
}
