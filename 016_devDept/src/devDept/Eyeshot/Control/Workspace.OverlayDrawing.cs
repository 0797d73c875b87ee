using devDept.Geometry;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public partial class Workspace
    {
        /// <summary>
        /// Overlay drawing done by applications
        /// </summary>
        /// <param name="data">Overlay data params</param>
        protected virtual void DrawOverlay(DrawSceneParams data)
        {
        }

		/// <summary>
		/// Z is dropped: (1, 2, 3) becomes (1, 2).
		/// </summary>
		private Point2D ToPoint2D(Point3D point)
		{
			return new Point2D(point.X, point.Y);
		}
    }
}
