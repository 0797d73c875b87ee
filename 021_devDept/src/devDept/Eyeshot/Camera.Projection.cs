using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public partial class Camera
	{
		/// <summary>
		/// Projects a world point with a column-major model-view-projection matrix on the view frame
		/// (x, y, width, height): sx and sy in pixels, sz the depth from 0 (near) to 1 (far). Reads
		/// only its arguments, so threads may call it at once.
		/// </summary>
		internal static void ProjectMultiThreadSafe(RenderContextBase renderContext, double[] modelViewProj, int[] viewFrame, double x, double y, double z, out double sx, out double sy, out double sz)
		{
			double[] m = modelViewProj;
			double cw = m[3] * x + m[7] * y + m[11] * z + m[15];
			double cx = (m[0] * x + m[4] * y + m[8] * z + m[12]) / cw;
			double cy = (m[1] * x + m[5] * y + m[9] * z + m[13]) / cw;
			double cz = (m[2] * x + m[6] * y + m[10] * z + m[14]) / cw;

			sx = viewFrame[0] + (cx + 1) / 2 * viewFrame[2];
			sy = viewFrame[1] + (cy + 1) / 2 * viewFrame[3];
			sz = (cz + 1) / 2;
		}

		/// <summary>
		/// The screen X and Y of a world point (see ProjectMultiThreadSafe).
		/// </summary>
		internal static void ProjectOnWCSMultiThreadSafe(double[] modelViewProj, int[] viewFrame, double x, double y, double z, out double px, out double py)
		{
			ProjectMultiThreadSafe(null, modelViewProj, viewFrame, x, y, z, out px, out py, out double _);
		}

		/// <summary>
		/// Tells whether a point is on the inner side (or on) every plane of a frustum whose plane
		/// normals point inward.
		/// </summary>
		internal static bool IsInFrustum(double x, double y, double z, PlaneEquation[] frustum)
		{
			foreach (PlaneEquation plane in frustum)
			{
				if (plane.X * x + plane.Y * y + plane.Z * z + plane.D < 0)
					return false;
			}
			return true;
		}

		internal static bool IsInFrustum(Point3D point, PlaneEquation[] frustum)
		{
			return IsInFrustum(point.X, point.Y, point.Z, frustum);
		}

		internal static bool IsInFrustum(Point3D point, Plane[] frustum)
		{
			foreach (Plane plane in frustum)
			{
				if (plane.DistanceTo(point) < 0)
					return false;
			}
			return true;
		}
	}
}
